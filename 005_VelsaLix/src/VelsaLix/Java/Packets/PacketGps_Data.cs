/*
 * Represents a packet of type cGpsData_Coords for coordinates and speed. The sending constructor
 * stores latitude, longitude, average speed and direction, but Bytes writes only latitude and
 * longitude as double sub-packets. Parsing reads latitude, longitude and average speed as raw
 * 8-byte doubles and converts the two coordinates from degrees-and-minutes form. Timestamp is set
 * to the current UTC time only for packets built from bytes.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;
using VelsaLix.Java;

namespace VelsaLix.Java.Packets
{
    public class PacketGps_Data : TaxiPacket
    {
        private const short SUB_PACKET_LAT = 1;
        private const short SUB_PACKET_LON = 2;
        private const short SUB_PACKET_AVG_SPEED = 3;

        public PacketGps_Data(double lat, double lon, double avgSpeed, int direction)
        {
            this.javaPacketType = JavaPacketType.cGpsData_Coords;
            this.Lat = lat;
            this.Lon = lon;
            this.AvgSpeed = avgSpeed;
            this.Direction = direction;
        }

        public PacketGps_Data(byte[] bytes) : base(bytes)
        {
            this.javaPacketType = JavaPacketType.cGpsData_Coords;
            this.Timestamp = DateTime.UtcNow;
        }

        public DateTime Timestamp { get; protected set; }

        /// <summary>
        /// Takes the whole part as degrees and the fraction × 100 as minutes. For example, 55.45
        /// becomes 55 + 45/60 = 55.75.
        /// </summary>
        private double ConvertNmeaLatLonToMath(double nmeaLatOrLon)
        {
            return Math.Floor(nmeaLatOrLon) + 100 * (nmeaLatOrLon - Math.Floor(nmeaLatOrLon)) / 60;
        }

        #region Конструирование и разбор пакета

        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            short subPacketType = PacketUtils.getWord(subPacketData, 0);

            switch (subPacketType)
            {
                case SUB_PACKET_LAT:
                    // The 8-byte word at offset 4 is reinterpreted as double bits and then
                    // converted.
                    Lat = ConvertNmeaLatLonToMath(PacketUtils.Int64BitsToDouble(PacketUtils.getQWord(subPacketData, 4)));
                    break;
                case SUB_PACKET_LON:
                    Lon = ConvertNmeaLatLonToMath(PacketUtils.Int64BitsToDouble(PacketUtils.getQWord(subPacketData, 4)));
                    break;
                case SUB_PACKET_AVG_SPEED:
                    // Speed is stored as read, without conversion.
                    AvgSpeed = PacketUtils.Int64BitsToDouble(PacketUtils.getQWord(subPacketData, 4));
                    break;
                default:
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }

        protected override List<byte[]> Bytes
        {
            get
            {
                List<byte[]> subPackets = base.Bytes;

                // Coordinates are written exactly as held, with no reverse conversion, and speed
                // and direction are not sent.
                subPackets.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_LAT, Lat));
                subPackets.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_LON, Lon));

                return subPackets;
            }
        }

        #endregion

        public override string ToString()
        {
            return string.Format("{0}, (lat, lon): ({1}, {2}), speed: {3}, direction: {4}", base.ToString(), Lat, Lon, AvgSpeed, Direction);
        }
    }
}
