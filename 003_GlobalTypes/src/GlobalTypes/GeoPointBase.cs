/*
 * Holds a latitude/longitude pair plus a virtual flag, and converts it to and from delimited text.
 * Pack writes latitude and longitude with six decimals and then the flag, using ';' unless another
 * delimiter is given. UnPack splits the text and hands the parts to UnPackFillProps. Subclasses
 * can override UnPackFillProps together with Pack and PackPropertiesCount to carry more fields.
 */
using System;


namespace GlobalTypes
{
    [Serializable]
    public class GeoPointBase
    {
        protected const char pack_delimiter = ';';

        private double lat;
        private double lon;
        private bool is_virtual;

        public GeoPointBase()
        {
        }

        public GeoPointBase(double lat, double lon)
        {
            this.lat = lat;
            this.lon = lon;
        }


        public double Lat
        {
            get { return lat; }
        }

        public double Lon
        {
            get { return lon; }
        }

        public bool IsVirtual
        {
            get { return is_virtual; }
            set { is_virtual = value; }
        }


        public String Pack()
        {   
            return Pack(pack_delimiter);
        }

        public virtual String Pack(char delimiter)
        {
            // For (55.5, 37.25, not virtual) with ';' this gives "55.500000;37.250000;False"; the
            // numbers use the current culture, so unpacking needs the same culture.
            return string.Format("{1:0.000000}{0}{2:0.000000}{0}{3}", delimiter, Lat, Lon, IsVirtual);
        }

        protected virtual int PackPropertiesCount
        {
            get { return 3; }
        }

        public static GeoPointBase UnPack(String text)
        {
            return UnPack(text, pack_delimiter);
        }

        public static GeoPointBase UnPack(String text, char delimiter)
        {
            GeoPointBase res = new GeoPointBase();
            // Always builds a plain GeoPointBase, so this static method never returns a subclass
            // instance.
            res.UnPackFillProps(text.Split(delimiter));
            return res;
        }

        protected virtual void UnPackFillProps(string[] str_prop)
        {
            // Needs at least three parts; fewer throws IndexOutOfRangeException, and text that
            // cannot be parsed throws FormatException.
            lat = double.Parse(str_prop[0]);
            lon = double.Parse(str_prop[1]);
            IsVirtual = bool.Parse(str_prop[2]);
        }

        public override string ToString()
        {
            // A virtual point prints as "v(55.5000000, 37.2500000)"; a non-virtual one has no
            // prefix.
            return string.Format("{2}({0:0.0000000}, {1:0.0000000})", Lat, Lon, IsVirtual ? "v" : string.Empty);
        }
    }
}
