/*
 * Emulates a GPS receiver by replaying NMEA lines from a list or a text file, returning one line
 * per call once a timeout has passed and wrapping to the start after the last line. Connect loads
 * the lines, Disconnect drops them, and IsOpen is true only while lines are loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;

using GlobalTypes;

namespace GPSWM.Devices
{
    public class EmulationDevice : Device
    {
        /// <summary>
        /// GPS-таймаут (милисекунды) чтения nmea-строк. Т.е. эмитируем GPS-захват координат.
        /// </summary>
        private int TimoutMilliSec { get; set; }

        public EmulationDevice(int timoutMilliSec, List<string> nmeaStrings)
        {
            TestParams.ArgNotNull(nmeaStrings);
            // Both conditions are checked in one call: the list must be non-empty and the timeout
            // positive.
            TestParams.ArgTrue(nmeaStrings.Count > 0, timoutMilliSec > 0);
            
            this.gpsStrings = nmeaStrings;
            // A copy is kept because Disconnect clears and drops gpsStrings; Connect rebuilds the
            // list from this copy, so the device can be started again.
            this.savedStrings = new List<string>(nmeaStrings);

            this.TimoutMilliSec = timoutMilliSec;
        }
        
        /// <summary>
        /// Lines are read from the file on Connect, not here. TimoutMilliSec stays 0, so each call
        /// returns a line whenever any time has passed since the previous one.
        /// </summary>
        public EmulationDevice(string fileName)
        {
            TestParams.ArgNotEmpty(fileName);
            TestParams.ArgTrue(File.Exists(fileName));

            this.fileName = fileName;
        }

        public override void Connect()
        {
            // With the list constructor gpsStrings is already set on the first Connect and nothing
            // is reloaded; it is restored from savedStrings only after a Disconnect. With the file
            // constructor the file is read again on every Connect that follows a Disconnect.
            if (gpsStrings == null && fileName == null)
            {
                gpsStrings = new List<string>(savedStrings);
            }
            if (gpsStrings == null)
            {
                gpsStrings = new List<string>();
                using (StreamReader reader = new StreamReader(fileName))
                {
                    while (!reader.EndOfStream)
                    {
                        string nmeaString = reader.ReadLine();
                        // Blank lines are skipped; a file with no other lines leaves the device
                        // closed, because IsOpen needs at least one line.
                        if (!string.IsNullOrEmpty(nmeaString))
                        {
                            gpsStrings.Add(nmeaString);
                        }
                    }
                }
            }
        }

        public override void Disconnect()
        {
            gpsStrings.Clear();
            gpsStrings = null;
        }

        public override bool IsOpen
        {
            get { return gpsStrings != null && gpsStrings.Count > 0 && !this.test;}
        }

        public override string ReadGPSRawData()
        {
            if (IsOpen)    
            {
                // Calls arriving before TimoutMilliSec has elapsed return null, which
                // DeviceManager skips; lastReadTimstamp starts at MinValue, so the first call
                // always returns a line.
                if ((DateTime.UtcNow - lastReadTimstamp).TotalMilliseconds > TimoutMilliSec)
                {
                    // Wraps around: with three lines, calls return indexes 0, 1, 2 and then 0
                    // again.
                    if (lastReadLine == gpsStrings.Count)
                    {
                        lastReadLine = 0;
                    }
                    lastReadTimstamp = DateTime.UtcNow;
                    return gpsStrings[lastReadLine++];
                }       
            }
            return null;
        }

        /// <summary>
        /// Имя файла, в котором записаны строки NMEA.
        /// </summary>
        private string fileName;
        /// <summary>
        /// Copy of the lines given to the constructor, restored on Connect.
        /// </summary>
        private List<string> savedStrings;
        /// <summary>
        /// Строки NMEA (данные с GPS-датчика), которые происходит жмоделирование.
        /// </summary>
        private List<string> gpsStrings;
        /// <summary>
        /// Хранит время, когда происходило прошлое "чтение" (аналогично работе GPS)
        /// </summary>
        private DateTime lastReadTimstamp = DateTime.MinValue; 
        private bool test;
        
        public override string ToString()
        {
            return "EmulationDevice";
        }

        private int lastReadLine;
    }
}
