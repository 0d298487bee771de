/*
 * Defines the packet types built from NMEA sentences. GPSPacket is an empty base, and
 * GPSPacket_GPRMC parses the comma-split, upper-cased fields of an RMC sentence into latitude,
 * longitude and a date and time. It exposes them through IGPSInfoLocation and IGPSInfoTime.
 */
using System;
using GlobalTypesWM;
using System.Globalization;

namespace GPSWM
{
    public abstract class GPSPacket
    {
        
    }


    public class GPSPacket_GPRMC : GPSPacket,
        IGPSInfoLocation, IGPSInfoTime
    {
        
        /// <summary>
        /// wordsUpper must have at least ten fields; a shorter array throws
        /// IndexOutOfRangeException, which GPSPacketsFactoryNMEA logs and rethrows.
        /// </summary>
        public GPSPacket_GPRMC(string[] wordsUpper)
        {
            ///=============================================
            /// Координаты
            if (!string.IsNullOrEmpty(wordsUpper[3]))
            {
                // Both '.' and ',' become the current culture's decimal separator, so double.Parse
                // accepts the value in any culture. Dividing by 100 keeps the ddmm.mmmm layout:
                // '5530.1234' becomes 55.301234, whose fraction is still minutes/100, and
                // GPSUtils.GetMathLatLon converts that form into angles. An empty field gives 0,
                // which Location.IsEmpty treats as empty.
                this.Lat = double.Parse(wordsUpper[3].Replace('.', System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]).Replace(',', System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0])) / 100;
            }
            else
            {
                this.Lat = 0;
            }

            if (!string.IsNullOrEmpty(wordsUpper[5]))
            {
                this.Lon = double.Parse(wordsUpper[5].Replace('.', System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]).Replace(',', System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0])) / 100;
            }
            else
            {
                this.Lon = 0;
            }

            ///=============================================
            /// Время
            if (!string.IsNullOrEmpty(wordsUpper[9]))
            {
                // ddmmyy is split into year, month and day. The two-digit year is expanded to
                // four digits, and time of day is read from field 1 (hhmmss) when present.
                this.DateTime = new DateTime(CultureInfo.InvariantCulture.Calendar.ToFourDigitYear(int.Parse(wordsUpper[9].Substring(4, 2))), int.Parse(wordsUpper[9].Substring(2, 2)), int.Parse(wordsUpper[9].Substring(0, 2)));
                // Only the first six characters of the time are used, so '123519.00' adds 12:35:19
                // and fractions of a second are dropped.
                if (!string.IsNullOrEmpty(wordsUpper[1]) && wordsUpper[1].Length >= 6)
                {
                    this.DateTime = this.DateTime.Add(new TimeSpan(int.Parse(wordsUpper[1].Substring(0, 2)), int.Parse(wordsUpper[1].Substring(2, 2)), int.Parse(wordsUpper[1].Substring(4, 2))));
                }
            }
            else
            {
                // MinValue marks a sentence without a date.
                this.DateTime = DateTime.MinValue;
            }
        }

        #region IGPSInfoLocation Members

        public double Lat
        {
            get;
            set;
        }

        public double Lon
        {
            get;
            set;
        }

        #endregion //- IGPSInfoLocation Members

        #region IGPSInfoLocation Members

        public Location Location
        {
            get
            {
                // A new Location is built on every read.
                return new Location(Lat, Lon);
            }
        }

        #endregion


        #region IGPSInfoTime Members

        public DateTime DateTime
        {
            get;
            set;
        }

        #endregion
    }

}
