using System;
using System.Xml.Serialization;

namespace GlobalTypes
{
    /// <summary>
    /// Объект задает географический координаты на карте
    /// </summary>
    [Serializable]
    public class GeoPoint : GeoPointBase
    {
        #region Declaration

        /// <summary>
        /// Instance fields set only through properties; AvgSpeed and Direction are not part of
        /// equality.
        /// </summary>
        private double avg_speed;
        private int direction;
        private DateTime relevantUntil = DateTime.MaxValue;

        /// <summary>
        /// Tolerance of 1e-05 degrees used both for equality and for the emptiness test; it is
        /// static, so changing Quality affects every point.
        /// </summary>
        private static double _quality = 1e-05;
        /// <summary>
        /// Shared instance; callers that modify it change it for every user of Empty.
        /// </summary>
        private static GeoPoint empty = new GeoPoint(0d, 0d);
        private static GeoPoint moscowCenter = new GeoPoint(55.7542886495075, 37.6201915740967);

        #endregion

        #region Constructors

        /// <summary>
        /// Создает экземпляр класса GeoPoint
        /// </summary>
        public GeoPoint() { }

        /// <summary>
        /// Инициализирует новый экземпляр класса GeoPoint с заданными координатами широты и долготы.
        /// </summary>
        /// <param name="lat">Координата широты</param>        
        /// <param name="lon">Координата долготы</param>
        public GeoPoint(double lat, double lon)
            : this(lat, lon, DateTime.MaxValue)
        { }

        /// <summary>
        /// Copy-конструктор для кастомных классов, наследующих GeoPoint.
        /// Создает глубокую копию объекта.
        /// Копируются все атрибуты класса GeoPoint.
        /// </summary>
        /// <param name="owner">Владелец</param>
        public GeoPoint(GeoPoint owner)
            : this(owner.Lat, owner.Lon, owner.RelevantUntil)
        {
            this.avg_speed = owner.AvgSpeed;
            this.direction = owner.Direction;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса GeoPoint с заданными координатами широты и долготы.
        /// RelevantUntil задается параметром.
        /// </summary>
        /// <param name="lat">Координата широты</param>        
        /// <param name="lon">Координата долготы</param>
        /// <param name="relevantUntil">Время, херез котоое должно опросить базовую станцию</param>
        public GeoPoint(double lat, double lon, DateTime relevantUntil)
            : base(lat, lon)
        {
            this.relevantUntil = relevantUntil;
        }

        #endregion

        #region methods

        /// <summary>
        /// Переопределяет функцию.
        /// Возвращает строку вида: Lat=,Lon=.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("Lat={0}, Lon={1}", Lat, Lon);
        }

        /// <summary>
        /// Возвращает координаты в формете: [XX.XXXXXXX; XX.XXXXXXX]
        /// </summary>
        /// <returns>Возвращает координаты точки в формете: [XX.XXXXXXX; XX.XXXXXXX]</returns>
        public string ToStringFormatted()
        {
            return string.Format("[{0:0.0000000}; {1:0.0000000}]", Lat, Lon);
        }

        /// <summary>
        /// Возвращает координаты центра Москвы
        /// </summary>
        public static GeoPoint MoscowCenter
        {
            get { return moscowCenter; }
        }

        #region Properties
        /// <summary>
        /// Качество измерений
        /// Может задавать скорость изменения изображения на экране
        /// по сравнению с прошлым точечным значением. В общем случае задает погрешность измерений.
        /// </summary>
        public static double Quality
        {
            get { return _quality; }
            set { _quality = value; }
        }

        /// <summary>
        /// Скорость в узлах
        /// </summary>
        public double AvgSpeed
        {
            get { return avg_speed; }
            set { if (avg_speed != value) avg_speed = value; }
        }

        /// <summary>
        /// Направление в градусах 
        /// </summary>
        public int Direction
        {
            get { return direction; }
            set { if (direction != value) direction = value; }
        }

        /// <summary>
        /// Период актуальности данного объекта
        /// </summary>
        public DateTime RelevantUntil
        {
            get { return relevantUntil; }
            set { relevantUntil = value; }
        }
        #endregion

        public override bool Equals(object obj)
        {
            // Tolerant comparison: Lat 55.000004 and 55.000012 are equal, since the difference of
            // 8e-06 is at most 1e-05. This is not transitive, and GetHashCode uses exact values,
            // so points that compare equal may hash differently.
            return (obj is GeoPoint) && SameValue(Lat, ((GeoPoint)obj).Lat, Quality) && SameValue(Lon, ((GeoPoint)obj).Lon, Quality);
        }

        public bool Equals(double lat, double lon)
        {
            return SameValue(Lat, lat, Quality) && SameValue(Lon, lon, Quality);
        }
        public override int GetHashCode()
        {
            return Lat.GetHashCode() + Lon.GetHashCode();
        }

        /// <summary>
        /// Is point empty? empty point Lat and Lon are close to 0D
        /// </summary>
        public static bool IsEmpty(GeoPoint point)
        {
            return point == null || IsEmpty(point.Lat, point.Lon);
        }

        /// <summary>
        /// Is point empty?
        /// In addition to "empty point" _emptyGeoPoint could has nonzero Lat amd Lon
        /// </summary>
        public static bool IsEmptyEx(GeoPoint point, GeoPoint emptyGeoPoint)
        {
            if (point == null) return true;
            if (IsEmpty(point)) return true;
            if (emptyGeoPoint == null) return false;
            return point.Equals(emptyGeoPoint.Lat, emptyGeoPoint.Lon);
        }

        /// <summary>
        /// Check that at least one point coordinate is close to 0D (in double terms)
        /// </summary>
        public static bool IsEmpty(double lat, double lon)
        {
            // Either coordinate near zero makes the point empty, so a point on the equator or the
            // prime meridian also counts as empty.
            return Math.Abs(lat) < Quality || Math.Abs(lon) < Quality;
        }

        /// <summary>
        /// Empty geo point with latitude and longitude equal to 0D
        /// </summary>
        public static GeoPoint Empty
        {
            get { return empty; }
        }

        /// <summary>
        /// Compares x to y, allowing inaccuracy equal to quality
        /// </summary>
        public static bool SameValue(double x, double y, double quality)
        {
            return Math.Abs(x - y) <= quality;
        }

        /// <summary>
        /// Переводит значение широты или долготы из формата NMEA в формат математический) (52,228 -> 52,38)
        /// </summary>
        /// <param name="nmeaLatOrLon">Долгота в градусах или широта в градусах</param>        
        public static double ConvertNmeaLatLonToMath(double nmeaLatOrLon)
        {            
            // Splits degrees from the fractional minutes: 52.228 gives 52 + 100 * 0.228 / 60 =
            // 52.38.
            return Math.Floor(nmeaLatOrLon) + 100 * (nmeaLatOrLon - Math.Floor(nmeaLatOrLon)) / 60; 
        }


        /// <summary>
        /// Coordinates comparison. Null and empty values are equal to each other
        /// </summary>
        public static bool Equals(GeoPoint a, GeoPoint b)
        {
            // NULL и пустые точки считаются равными
            if (GeoPoint.IsEmpty(a) && GeoPoint.IsEmpty(b))
                return true;

            // неравно если точка не нулл и не пустая и вторая - нулл или пустая
            if (a != null && GeoPoint.IsEmpty(b))
                return a.Equals(GeoPoint.Empty);

            // неравно если точка не нулл и не пустая и вторая - нулл или пустая
            if (GeoPoint.IsEmpty(a) && b != null)
                return b.Equals(GeoPoint.Empty);

            // Both are non-null and non-empty here, so a.Equals cannot be called on null.
            return a.Equals(b);
        }

        #endregion
    }
}
