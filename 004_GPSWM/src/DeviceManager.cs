/*
 * Runs one GPS device at a time on a background thread and turns its raw lines into packets and
 * location updates. StartDevice connects the device, resets GPSEnvironment, starts
 * DeviceThreadProc and waits for that thread to signal that it is running, then raises
 * OnDeviceStarted. The thread loop reads a line and passes it to the GPSPacketsFactory given to
 * the constructor. It raises OnRecivedGPSData for each packet and feeds location packets to
 * GPSEnvironment, ending when the device closes, currentDevice is cleared or Dispose begins.
 * StopCurrentDevice disconnects the device, which ends that loop, and then joins the thread;
 * syncObj serialises start, stop and Dispose. IsGPSDevice is a separate static probe that checks
 * whether a device yields GPS sentences.
 */
using System;

using System.IO.Ports;
using System.Threading;
using GlobalTypes.Diagnostics;
using GlobalTypes;
using GlobalTypesWM;
using GPSWM.Devices;

namespace GPSWM
{
    public class DeviceManager : IDisposable
    {
        public DeviceManager(GPSPacketsFactory gpsPacketsFactory)
        {
            // The factory is checked once here because DeviceThreadProc uses it on every non-empty
            // line without a null check of its own.
            TestParams.ArgNotNull(gpsPacketsFactory);
            this.GPSPacketsFactory = gpsPacketsFactory;
        }

        private GPSPacketsFactory GPSPacketsFactory { get; set; }

        #region "Events"
        /// <summary>
        /// Событие "После запуска GPS-устройства".
        /// </summary>
        public event GPSWM.OnDeviceDelegate OnDeviceStarted;
        /// <summary>
        /// Событие "После остановки GPS-устройства".
        /// </summary>
        public event GPSWM.OnDeviceDelegate OnDeviceStopped;
        #endregion //-"Events"

        public bool HasActiveDevice
        {

            get
            {
                // Read under syncObj so the answer agrees with a StartDevice or StopCurrentDevice
                // running on another thread; all three conditions must hold, so a thread left over
                // after its device closed reports false.
                lock (syncObj)
                {
                    return (deviceThread != null && currentDevice != null && currentDevice.IsOpen);
                }
            }
        }

        /// <summary>
        /// Запускает устройство. Возможен быстрый вызов после остановки устройства.
        /// </summary>
        /// <param name="gpsDevice">Устройство.</param>
        public void StartDevice(GPSWM.Devices.Device device)
        {
            // The lock is held for the whole start, including the wait for the new thread. A
            // concurrent StopCurrentDevice or Dispose therefore waits until the device thread is
            // running and OnDeviceStarted has returned.
            lock (syncObj)
            {
                TestParams.ArgNotNull(device);

                try
                {
                    // The event starts signalled; resetting it here makes the WaitOne below block
                    // until DeviceThreadProc calls Set as its first step.
                    startDeviceWaitEvent.Reset();

                    // An already open device is used as it is, so a device left connected by
                    // IsGPSDevice can be started without reconnecting.
                    if (!device.IsOpen)
                    {
                        device.Connect();
                    }

                    // Assigned before the thread starts, because the thread's loop ends at once if
                    // currentDevice is null or closed.
                    currentDevice = device;

                    /// сбрасываем при каждом повторном запуске SATELITES, LAT, LON
                    GPSEnvironment.Reset();

                    deviceThread = new Thread(DeviceThreadProc);
                    // As a background thread it does not keep the process alive if
                    // StopCurrentDevice is never called.
                    deviceThread.IsBackground = true;
                    deviceThread.Priority = ThreadPriority.Normal;
                    deviceThread.Name = "Device thread";
                    deviceThread.Start();

                    // Waits only for the thread to enter its procedure, not for any data;
                    // DeviceThreadProc itself never takes syncObj, so holding the lock here does
                    // not stop it from signalling.
                    startDeviceWaitEvent.WaitOne();
                    /// генерируем событие, только если устройство запустилось.
                    if (this.OnDeviceStarted != null)
                    {
                        this.OnDeviceStarted(currentDevice);
                    }
                }
                catch (System.IO.IOException exp)
                {
                    ExceptionUtils.Process(string.Format("Ошибка в/в при подключении GPS-устройства ({0})", device), exp);
                    // Both handlers log through ExceptionUtils and then rethrow, so the caller
                    // still sees the failure; the IOException branch differs only in its log text.
                    throw exp;
                }
                catch (Exception exp)
                {
                    ExceptionUtils.Process(string.Format("Ошибка при подключении GPS-устройства ({0})", device), exp);
                    throw exp;
                }
            }
        }
        
        /// <summary>
        /// Starts signalled; StartDevice resets it and DeviceThreadProc sets it, which forms the
        /// start handshake.
        /// </summary>
        private ManualResetEvent startDeviceWaitEvent = new ManualResetEvent(true);
        private object syncObj = new object();
        /// <summary>
        /// Its IsStopError decides when read errors have become frequent enough for
        /// DeviceThreadProc to give up.
        /// </summary>
        private LogErrorFrequencyAnilizator errAnalizer = new LogErrorFrequencyAnilizator();
        /// <summary>
        /// Set once by Dispose; the device loop checks it through IsDisposing on every pass.
        /// </summary>
        private bool isDisposing = false;
        /// <summary>
        /// Основной поток, отслеживающий события от GPS-устройства.
        /// </summary>
        private void DeviceThreadProc()
        {
            try
            {
                // Signals StartDevice before the first read, so the starting call returns even if
                // the device never delivers data.
                this.startDeviceWaitEvent.Set();
                // currentDevice is read without syncObj on every pass; StopCurrentDevice setting
                // it to null, or Disconnect closing the device, ends the loop at the next check.
                while (currentDevice != null && currentDevice.IsOpen && !IsDisposing)
                {
                    try
                    {
                        string rawData = currentDevice.ReadGPSRawData();

                        // Null or empty results, such as an emulated device between timed lines,
                        // are skipped. Other text, including SerialDevice's '<empty>' marker, goes
                        // to the factory, which returns null for text without a comma.
                        if (!string.IsNullOrEmpty(rawData))
                        {
                            GPSPacket packet = GPSPacketsFactory.GetGPSPacket(rawData);

                            if (packet != null)
                            {
                                RaiseRecivedGPSData(packet);
                            }

                            // Any packet implementing IGPSInfoLocation, such as GPSPacket_GPRMC,
                            // also updates GPSEnvironment after the OnRecivedGPSData handlers have
                            // run.
                            if (packet is IGPSInfoLocation)
                            {
                                /// обработка положения
                                GPSEnvironment.UpdateLocation(new Location(((IGPSInfoLocation)packet).Lat, ((IGPSInfoLocation)packet).Lon));
                            }
                        }
                        // The 100 ms pause is skipped when an exception is thrown, so failing
                        // reads are retried without delay until errAnalizer stops the loop.
                        System.Threading.Thread.Sleep(100);
                    }
                    catch (Exception exp)
                    {
                        ExceptionUtils.Process("Ошибка при чтении данных с GPS-устройства", exp);

                        // A single failure is only logged; throwing here leaves the loop and
                        // reaches the outer catch, which disconnects the device.
                        if (errAnalizer.IsStopError())
                        {
                            throw new Exception("Слишком часто возникает ошибка. Прекращаем чтение данных с GPS-устройства");
                        }
                    }


                } /// while

                // When the loop ends because StopCurrentDevice cleared currentDevice, the argument
                // is null, and StopCurrentDevice raises this event as well, so handlers can see a
                // null device and more than one call for one stop.
                if (this.OnDeviceStopped != null)
                {
                    this.OnDeviceStopped(currentDevice);
                }
            }
            catch (Exception exp)
            {
                try
                {
                    // After a successful Disconnect the field is null, so the event below then
                    // receives null.
                    if (currentDevice != null)
                    {
                        currentDevice.Disconnect();
                    }
                    currentDevice = null;
                }
                finally
                {
                    ExceptionUtils.Process("Ошибка при получении данных с устройства", exp);

                    if (this.OnDeviceStopped != null)
                    {
                        this.OnDeviceStopped(currentDevice);
                    }
                }
            }
        }

        /// <summary>
        /// останавливает текущее устройство (закрывает COM-порт), если таковое запущено.
        /// </summary>
        public void StopCurrentDevice()
        {
            lock (syncObj)
            {
                try
                {
                    // With no thread there is nothing to stop, and no event is raised.
                    if (deviceThread != null)
                    {
                        try
                        {
                            if (currentDevice != null)
                            {
                                // Disconnecting first makes the device report closed, which ends
                                // DeviceThreadProc's loop and lets the Join below succeed.
                                currentDevice.Disconnect();
                                currentDevice = null;
                            }

                            // Waits up to 5000 ms for the loop to finish its current read and 100
                            // ms pause; a thread still running after that is aborted.
                            if (!deviceThread.Join(5000))/// на 5 секунд
                            {
                                deviceThread.Abort();
                            }

                            deviceThread = null;
                        }
                        finally
                        {
                            // Raised even if Disconnect or Join throws; currentDevice is null here
                            // whenever Disconnect succeeded.
                            if (this.OnDeviceStopped != null)
                            {
                                this.OnDeviceStopped(currentDevice);
                            }
                        }
                    }
                }
                catch (Exception globalExp)
                {
                    /// в любом случае.
                    currentDevice = null;

                    // The device reference is dropped and the error is logged, then the same
                    // exception is rethrown to the caller.
                    ExceptionUtils.Process("Ошибка при остановке GPS-устройства", globalExp);

                    throw;
                }
            }
        }

        public event GPSWM.OnRecivedGPSDataDelegate OnRecivedGPSData;

        protected void RaiseRecivedGPSData(GPSPacket gpsPacket)
        {
            if (OnRecivedGPSData != null)
            {
                OnRecivedGPSData(gpsPacket);
            }
        }

        /// <summary>
        /// Состояние GPS.
        /// </summary>
        public GPSDeviceState DeviceState
        {
            get
            {
                // Read without syncObj. A missing or closed device gives Unknown; an open device
                // gives TurnedOn until GPSEnvironment.IsActiveGPS reports activity, and Active
                // after that.
                if (currentDevice == null || !currentDevice.IsOpen)
                {
                    return GPSDeviceState.Unknown;
                }
                else if (currentDevice.IsOpen && !GPSEnvironment.IsActiveGPS)
                {
                    return GPSDeviceState.TurnedOn;
                }
                else
                {
                    return GPSDeviceState.Active;
                }
            }
        }

        public bool IsDisposing
        {
            get
            {
                return isDisposing;
            }
        }

        /// <summary>
        /// Финализирует объект.
        /// </summary>
        public void Dispose()
        {
            lock (syncObj)
            {
                // A second Dispose returns at once; the flag is tested and set under the lock, so
                // two concurrent calls cannot both go on.
                if (this.isDisposing)
                {
                    return;
                }
                this.isDisposing = true;
            }

            // Handlers are detached before stopping, so the OnDeviceStopped raised during
            // StopCurrentDevice reaches no subscriber.
            OnDeviceStarted = null;
            OnDeviceStopped = null;
            OnRecivedGPSData = null;

            // isDisposing is already set, so the device loop ends at its next check even if
            // StopCurrentDevice finds no thread.
            StopCurrentDevice();
        }

        /// <summary>
        /// Текущее устройство.
        /// </summary>
        private GPSWM.Devices.Device currentDevice = null;
        /// <summary>
        /// Поток, отслеживающий события.
        /// </summary>
        private System.Threading.Thread deviceThread = null;

        /// <summary>
        /// Connects the device, then for up to 30 seconds reads lines and returns true at the first
        /// one IsGPSString accepts. checker may be null, in which case no progress messages are
        /// written. A null device, a failed Connect or a read that throws gives false. After a
        /// successful Connect the method returns without calling Disconnect, so the caller decides
        /// whether to close the device or pass it on to StartDevice.
        /// </summary>
        static public bool IsGPSDevice(GPSWM.Devices.Device device, IGPSDeviceChecker checker)
        {
            string lastGPSResult = string.Empty;

            if (checker != null)
            {
                checker.AddInfoMessage("Приступаем к проверке устройства " + ((device == null) ? "" : device.ToString()));
            }

            if (device == null)
            {
                if (checker != null) checker.AddInfoMessage("Устройство не задано");
                return false;
            }

            try
            {
                device.Connect();
            }
            catch (Exception exp)
            {
                string excpMessage = exp.Message;

                if (checker != null) checker.AddInfoMessage("К устройству подключиться не удалось: " + device.ToString());
                return false;
            }

            try
            {
                DateTime begDate = DateTime.UtcNow;
                int counter = 1;
                
                if (checker != null) checker.AddInfoMessage("Получаем данные с устройства: " + device.ToString());
                /// в течение 30 секунд пытаемся получить корректные данные
                while (Math.Abs((DateTime.UtcNow - begDate).TotalSeconds) < 30) 
                {
                    // counter numbers the attempts from 1. Each attempt costs the read time plus
                    // the 500 ms pause, so a device whose reads block for long gets fewer attempts
                    // within the 30 seconds.
                    if (checker != null) checker.AddInfoMessage(string.Format("{0}: попытка {1}", device.ToString(), counter++));
                    if (GPSWM.GPSPacketsFactory.IsGPSString(device.ReadGPSRawData()))
                    {
                        return true;
                    }

                    System.Threading.Thread.Sleep(500);
                }
            }
            catch
            {
                if (checker != null) checker.AddInfoMessage("Не удалось получить GPS-данных с устройства: " + device.ToString());
                return false;
            }

            return false;
        }
    }
}
