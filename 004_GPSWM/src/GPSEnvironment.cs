using System;
using GlobalTypesWM;

namespace GPSWM
{
    /// <summary>
    /// Текущее состояние GPS: последнее положение, средняя скорость и направление движения.
    /// Обновляется потоком устройства (DeviceManager).
    /// </summary>
    public static class GPSEnvironment
    {
        /// <summary>
        /// Интервал, в секундах, по которому считается средняя скорость.
        /// </summary>
        public const int AVG_SPEED_CALC_INTERVAL_SEC = 5;

        /// <summary>
        /// Без новых координат дольше этого, в секундах, GPS считается неактивным.
        /// </summary>
        public const int ACTIVE_TIMEOUT_SEC = 10;

        private static object syncObj = new object();
        private static Location speedCalcLocation;
        private static DateTime speedCalcTimestamp;

        static GPSEnvironment()
        {
            Reset();
        }

        public static Location CurrentLocation { get; private set; }

        public static DateTime LastLocationUpdateTimestamp { get; private set; }

        public static bool IsActiveGPS { get; private set; }

        /// <summary>
        /// Средняя скорость, км/ч.
        /// </summary>
        public static double AvgSpeed { get; private set; }

        /// <summary>
        /// Направление движения, градусы от севера по часовой стрелке.
        /// </summary>
        public static int Direction { get; private set; }

        public static void Reset()
        {
            lock (syncObj)
            {
                CurrentLocation = Location.Empty;
                LastLocationUpdateTimestamp = DateTime.MinValue;
                IsActiveGPS = false;
                AvgSpeed = 0;
                Direction = 0;
                speedCalcLocation = null;
            }
        }

        /// <summary>
        /// Новое положение от приёмника. Пустое положение (нет спутников) делает GPS неактивным.
        /// </summary>
        public static void UpdateLocation(Location location)
        {
            lock (syncObj)
            {
                if (location == null || location.IsEmpty)
                {
                    IsActiveGPS = false;
                    return;
                }

                DateTime now = TerminalTimeUtils.GetCurrentTime();
                if (speedCalcLocation == null)
                {
                    speedCalcLocation = location;
                    speedCalcTimestamp = now;
                }
                else if ((now - speedCalcTimestamp).TotalSeconds >= AVG_SPEED_CALC_INTERVAL_SEC)
                {
                    double distanceKm = speedCalcLocation.DistanceTo(location);
                    AvgSpeed = distanceKm / (now - speedCalcTimestamp).TotalHours;
                    if (distanceKm > 0)
                    {
                        double lat1 = GPSUtils.GetMathLatLon(speedCalcLocation.Lat), lat2 = GPSUtils.GetMathLatLon(location.Lat);
                        double dLon = GPSUtils.GetMathLatLon(location.Lon) - GPSUtils.GetMathLatLon(speedCalcLocation.Lon);
                        double bearing = Math.Atan2(Math.Sin(dLon) * Math.Cos(lat2), Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon));
                        Direction = ((int)Math.Round(bearing * GPSUtils.DegreesPerRadian) + 360) % 360;
                    }
                    speedCalcLocation = location;
                    speedCalcTimestamp = now;
                }

                CurrentLocation = location;
                LastLocationUpdateTimestamp = now;
                IsActiveGPS = true;
            }
        }

        /// <summary>
        /// Быстрая проверка: GPS перестаёт быть активным, если координаты давно не приходили.
        /// </summary>
        public static void LightCheckGPS()
        {
            lock (syncObj)
            {
                if (IsActiveGPS && (TerminalTimeUtils.GetCurrentTime() - LastLocationUpdateTimestamp).TotalSeconds > ACTIVE_TIMEOUT_SEC)
                {
                    IsActiveGPS = false;
                    AvgSpeed = 0;
                }
            }
        }
    }
}
