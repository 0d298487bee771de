/*
 * Defines the contract each GPS source implements for DeviceManager: Connect and Disconnect open
 * and close the source, ReadGPSRawData returns one raw line, and IsOpen tells the reading loop
 * whether to go on. The protected fields and syncObj are state shared with subclasses;
 * SerialDevice locks syncObj around connecting and disconnecting.
 */
using System;

namespace GPSWM.Devices
{
    /// <summary>
    /// Абстрактное устройство для приёма информации.
    /// </summary>
    public abstract class Device
    {
        protected bool isOpen;
        protected System.IO.Stream baseStream;
        protected DateTime dateConnected;

        #region "Public methods"

        public abstract void Connect();

        public abstract void Disconnect();

        public abstract string ReadGPSRawData();

        /// <summary>
        /// Reports the isOpen field unless a subclass overrides it, as EmulationDevice and
        /// SerialDeviceInternal do.
        /// </summary>
        public virtual bool IsOpen 
        {
            get { return this.isOpen;}
        }

        protected object syncObj = new Object();

        #endregion "Public methods"

        #region "Events"

        public event EventHandler OnConnect;

        protected virtual void RaiseOnConnect()
        {
            if (OnConnect != null)
            {
                OnConnect(this, EventArgs.Empty);
            }
        }

        public event EventHandler OnDisconnect;

        protected virtual void RaiseOnDisconnect()
        {
            if (OnDisconnect != null)
            {
                OnDisconnect(this, EventArgs.Empty);
            }
        }

        #endregion "Events"
    }
}
