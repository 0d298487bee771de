/*
 * Reads NMEA lines from a serial port through a StreamReader over the port's base stream. Connect
 * opens the port under the inherited syncObj, wraps its stream and sets isOpen from whether a
 * stream was obtained. Disconnect clears isOpen and disposes that stream. ReadGPSRawData retries
 * short gaps and timeouts before giving up, and returns the '<empty>' marker when nothing arrives.
 */
using System;
using System.IO;

using GlobalTypesWM;

namespace GPSWM.Devices.Serial
{
	/// <summary>
	/// Summary description for SerialDevice.
	/// </summary>
	public class SerialDevice : Device
	{
		private static TimeSpan defaultReadTimeout = TimeSpan.FromSeconds(3);
		private static TimeSpan defaultWriteTimeout = TimeSpan.FromSeconds(3);
		private SerialPort Port {get; set;}
		private StreamReader reader;

		internal const int IdealNmeaBufferSize = 128;
		
		#region "Constructors"

		/// <summary>
		/// Initializes a new instance of the SerialDevice class using the specified port name.
		/// </summary>
		/// <param name="portName">The port to use (for example, COM1).</param>
		public SerialDevice(string portName) : this(portName, 4800)
		{
		}

		/// <summary>
		/// Initializes a new instance of the SerialDevice class using the specified port name and baud rate.
		/// </summary>
		/// <param name="portName">The port to use (for example, COM1).</param>
		/// <param name="baudRate">The baud rate.</param>
		public SerialDevice(string portName, int baudRate)
		{
			// Only the port object is created here; it is opened on Connect.
			this.Port = new SerialPort(portName, baudRate);
            
		}

        #endregion // "Constructors"

        #region "Public methods"

        public override void Connect()
        {
            lock (syncObj)
            {
                // Connecting a device that is already open does nothing.
                if (this.IsOpen)
                {
                    return;
                }

                try
                {
                    // OpenStream opens the port only if it is closed, and returns its base stream
                    // for reading.
                    this.baseStream = this.OpenStream(FileAccess.Read, FileShare.Read);
                    GC.ReRegisterForFinalize(this);

                    this.dateConnected = System.DateTime.Now;
                    if (this.baseStream == null)
                    {
                        throw new ArgumentNullException("stream", "The base stream of an NMEA stream cannot be null.");
                    }

                    // The reader is replaced on each successful connect; ReadGPSRawData reads
                    // through it, so a read before the first Connect fails on a null reader.
                    this.reader = new System.IO.StreamReader(this.baseStream);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // isOpen follows only whether a stream was obtained, even when a later step
                    // throws, so IsOpen matches the state of baseStream.
                    if (this.baseStream != null)
                    {
                        this.isOpen = true;
                    }
                    else
                    {
                        this.isOpen = false;
                    }
                }

            }
        }

        /// <summary>
        /// The default read and write timeouts are both three seconds.
        /// </summary>
        public static TimeSpan DefaultReadTimeout
        {
            get
            {
                return defaultReadTimeout;
            }
        }

        public static TimeSpan DefaultWriteTimeout
        {
            get
            {
                return SerialDevice.defaultWriteTimeout;
            }
        }

        protected System.IO.Stream OpenStream(FileAccess access, FileShare sharing)
        {
            if (!this.Port.IsOpen)
            {
                this.Port.Open(access, sharing);
            }

            return this.Port.BaseStream;
        }

        public override void Disconnect()
        {
            lock (this.syncObj)
            {
                // isOpen is cleared first, so a repeated Disconnect returns at once even if
                // disposing the stream fails.
                if (!this.isOpen)
                {
                    return;
                }

                this.isOpen = false;

                try
                {
                    // Only the base stream is disposed; the two handled exception types are logged
                    // and swallowed, and baseStream is set to null in every case.
                    this.baseStream.Dispose();
                }
                catch(ObjectDisposedException odex)
                {
                    ExceptionUtils.Process("Остановка устройства SerialDevice", odex);
                }
                catch(NullReferenceException nrex)
                {
                    ExceptionUtils.Process("Остановка устройства SerialDevice", nrex);
                }                
                finally
                {
                    this.baseStream = null;
                }
            }
        }

        /// <summary>
        /// Тупо читает строку с устройства (типа read).
        /// </summary>
        /// <returns></returns>
        public override string ReadGPSRawData()
        {
            string line = null;
            
            try
            {
                line = null;
                // Up to five ReadLine calls 100 ms apart. ReadLine returns null at end of stream,
                // so a quiet stream costs about 500 ms before the '<empty>' marker is returned.
                for (int i = 0; i < 5; i++)
                {
                    line = this.reader.ReadLine();
                    if (line != null)
                    {
                        return line;
                    }

                    System.Threading.Thread.Sleep(100);
                }

                // '<empty>' is not empty, so DeviceManager passes it to the factory, which returns
                // null because it has no comma; IsGPSString rejects it for the same reason.
                return "<empty>";
            }
            catch(TimeoutException localExp)
            {
                // After a TimeoutException up to five more reads are tried, and the first line
                // read is returned. If all five time out, the original exception is rethrown;
                // other exceptions from these reads propagate.
                for (int i = 0; i < 5; i++ )
                {
                    try
                    {
                        return this.reader.ReadLine();        
                    }
                    catch (TimeoutException)
                    {

                    }

                }

                string excpMessage = localExp.Message;

                throw;
            }            
        }
        
        public override string ToString()
        {
            // Used in DeviceManager's log messages and probe messages.
            return string.Format("COM-порт \"{0}\", BoudRate = {1}", this.Port.PortName, this.Port.BaudRate);
        }

        #endregion "Public methods"

    }
}
