/*
 * Turns raw device lines into packets. The static IsGPSString is the loose test used when probing
 * a device; GPSPacketsFactoryNMEA builds packets only for RMC sentences and returns null for
 * everything else.
 */
using System;

using GlobalTypesWM;

namespace GPSWM
{
    /// <summary>
    /// Поддерживаемые команды (NMEA)
    /// </summary>
    public abstract class GPSPacketsFactory
    {
        /// <summary>
        /// Создаёт пакет данных по "сырой" строке, полученной с GPS-устройства.
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        public abstract GPSPacket GetGPSPacket(string rawData);

        public static bool IsGPSString(string rawData)
        {
            if (string.IsNullOrEmpty(rawData))
            {
                return false;
            }

            try
            {
                string[] words = rawData.ToUpper().Split(',');
                // A line needs at least one comma; this rejects SerialDevice's '<empty>' marker.
                if (words.Length < 2)
                {
                    return false;
                }

                // Recommended Minimum Navigation Generic
                if (words[0].EndsWith("RMC", StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
                
                // Any '$GP' sentence passes, so '$GPGGA,...' is accepted although the factory
                // builds no packet for it; '$GNRMC,...' passes through the RMC check above.
                if (words[0].StartsWith("$GP"))
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

    }

    public class GPSPacketsFactoryNMEA : GPSPacketsFactory
    {
        public override GPSPacket GetGPSPacket(string rawData)
        {
            if (string.IsNullOrEmpty(rawData))
            {
                return null;
            }

            try
            {
                string[] words = rawData.ToUpper().Split(',');
                if (words.Length < 2)
                {
                    return null;
                }

                // Recommended Minimum Navigation Generic
                if (words[0].EndsWith("RMC")) // GPRMC, GNRMC
                {
                    // Only RMC sentences produce a packet; other sentences and lines without a
                    // comma give null, which DeviceManager ignores.
                    return new GPSPacket_GPRMC(words);
                }

                return null;

            }
            catch (Exception exp)
            {
                ExceptionUtils.Process(string.Format("Ошибка при разборе данных GPS-приёмника: {0}", rawData), exp);
                // Parse failures are logged together with the raw line and rethrown, so
                // DeviceManager's loop counts them as read errors.
                throw;
            }
        }
    }
}
