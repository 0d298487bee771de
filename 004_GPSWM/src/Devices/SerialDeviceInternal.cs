/*
 * Reads NMEA data from a System.IO.Ports serial port and regroups it into sentences, using the '$'
 * that starts each one. Connect opens a new port and retries once with the port name's trailing
 * colon toggled. ReadGPSRawData adds each line to a buffer and returns a sentence only once the
 * next one has begun.
 */
using System;
using System.Collections.Generic;

using System.IO.Ports;
using GlobalTypesWM;

namespace GPSWM.Devices
{
    public class SerialDeviceInternal : Device
    {
        /// <summary>
        /// Используемый СОМ-порт
        /// </summary>
        private string ComPort;
        /// <summary>
        /// Скорость обмена данными по COM-порту
        /// </summary>
        private int BoudRate;
        private SerialPort port;

        public SerialDeviceInternal(string comPort, int boudRate)
        {
            this.ComPort = comPort;
            this.BoudRate = boudRate;
        }

        private void OpenSerialPort()
        {
            port = new SerialPort();

            port.PortName = ComPort;
            port.BaudRate = BoudRate;

            port.Open();
        }

        public override void Connect()
        {
            try
            {
                OpenSerialPort();
            }
            catch (System.ArgumentException exp)
            {
                // On ArgumentException the name switches between the forms with and without a
                // trailing colon, for example 'COM1' becomes 'COM1:' and 'COM1:' becomes 'COM1',
                // and opening is tried once more. A second failure propagates. The changed name is
                // kept for later connects and for ToString.
                if (ComPort.EndsWith(":"))
                {
                    ComPort = ComPort.Remove(ComPort.Length - 1, 1);
                }
                else
                {
                    ComPort = string.Format("{0}:", ComPort);
                }

                ExceptionUtils.Process(string.Format("Ошибка при открытии COM-порта \"{0}\" (boudrate: {1})", ComPort, this.BoudRate), exp);

                OpenSerialPort();
            }
        }

        public override bool IsOpen
        {
            get
            {
                return port != null && port.IsOpen;
            }
        }

        public override void Disconnect()
        {
            // Does nothing when the port is not open; port is set to null, so IsOpen reports false
            // until the next Connect.
            if (IsOpen)
            {
                port.Close();
                port.Dispose();
                port = null;
            }
        }

        private List<string> recivedData = new List<string>();
        private string rawDataBuffer = string.Empty;
        
        public override string ReadGPSRawData()
        {
            if (IsOpen)
            {
                try
                {
                    string res = port.ReadLine();

                    // ReadLine drops the line terminator, so consecutive lines are joined with
                    // nothing between them.
                    rawDataBuffer += res;

                    // A sentence counts as complete only once a later '$' is present. Example:
                    // reading '$GPRMC,a' leaves one '$' and returns empty; reading '$GPGGA,b' next
                    // makes the buffer '$GPRMC,a$GPGGA,b', which returns '$GPRMC,a' and keeps
                    // '$GPGGA,b'.
                    if (!string.IsNullOrEmpty(rawDataBuffer) && rawDataBuffer.IndexOf("$") >= 0 && rawDataBuffer.IndexOf("$") < rawDataBuffer.LastIndexOf("$"))
                    {
                        // Returns everything from the first '$' up to the last one, so a buffer
                        // holding three sentences returns the first two joined; text before the
                        // first '$' is discarded.
                        res = rawDataBuffer.Substring(rawDataBuffer.IndexOf("$"), rawDataBuffer.LastIndexOf("$") - rawDataBuffer.IndexOf("$"));
                        rawDataBuffer = rawDataBuffer.Substring(rawDataBuffer.LastIndexOf("$"), rawDataBuffer.Length - rawDataBuffer.LastIndexOf("$"));
                        return res;
                    }

                    return string.Empty;
                }
                catch (TimeoutException exp)
                {
                    string strExp = exp.Message;
                    // A timeout is reported as an empty string, which DeviceManager skips, and not
                    // as an error.
                    return "";
                }
            }
            else
            {
                // Reading a closed port throws, and DeviceManager's loop counts that as a read
                // error.
                throw new Exception(string.Format("Попытка прочитать данные с устройства \"{0}\", которое отключено", this.ComPort));
            }
        }

        public override string ToString()
        {
            return string.Format("COM-порт \"{0}\", BoudRate = {1}", ComPort, BoudRate);
        }

    }
}
