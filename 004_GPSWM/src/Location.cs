/*
 * Holds a latitude/longitude pair with tests for emptiness and equality and a standing-still
 * check. Distances come from GPSUtils.DistanceForJava, so they are in kilometres and expect the
 * coordinate form produced by GPSPacket_GPRMC.
 */
using GlobalTypes;

namespace GPSWM
{
    public class Location
    {
        /// <summary>
        /// Given in kilometres, since DistanceTo returns kilometres: 0.01 is 10 metres.
        /// </summary>
        public static double OPTIONS_STANDING_RADIUS_KM = 0.01;
        public static Location Empty = new Location(0, 0);
        
        public Location(double lat, double lon)
        {
            this.Lat = lat;
            this.Lon = lon;
        }

        public double Lat { get; set; }
        public double Lon { get; set; }

        public bool IsEmpty
        {
            get
            {
                // A zero in either coordinate counts as empty, matching the 0 that GPSPacket_GPRMC
                // stores for a missing field.
                return MathUtils.IsZero(Lat) || MathUtils.IsZero(Lon);
            }
        }

        /// <summary>
        /// This is an overload, not an override of object.Equals; a null argument throws
        /// NullReferenceException.
        /// </summary>
        public bool Equals(Location obj)
        {
            return MathUtils.Equials(Lat, obj.Lat) && MathUtils.Equials(Lon, obj.Lon);
        }


        public double DistanceTo(Location newLocation)
        {
            return GPSUtils.DistanceForJava(this, newLocation);
        }

        public bool IsStanding(Location otherLocation)
        {
            return this.IsStanding(otherLocation.Lat, otherLocation.Lon);
        }

        public bool IsStanding(double lat, double lon)
        {
            // True for points less than 10 m apart, and also whenever DistanceForJava returns 0:
            // for empty or equal locations and for ones more than 10 km apart.
            return this.DistanceTo(new Location(lat, lon)) < OPTIONS_STANDING_RADIUS_KM;
        }

        public override string ToString()
        {
            return string.Format("ш.{0:0.00000}, д.{1:0.00000}", Lat, Lon);
        }

    }
}
