/*
 * Base for terminal packets that carries terminal state (signal, GPS position, average speed,
 * direction, current order, area, terminal time) as tagged sub-packets on top of Packet. Bytes
 * always adds the signal, AppendExtraBytes adds the others only when they hold a value and then
 * calls the base, and DoParseSubPacket reads tags back into properties, passing unknown ones to
 * the base. Subclasses check their own tags first and defer here. Type is JavaPacketType as a
 * short.
 */
using System;
using System.Collections.Generic;
using TaxiGlobalTypes.DriverTerminals;
using GlobalTypes;
using Communications.Sockets.Packets;
using Communications.Sockets;

namespace VelsaLix.Java.Packets
{
	public class TaxiPacket : Packet
	{
		protected const short SUB_PACKET_ZERO = 0;
		private const short SUB_PACKET_SIGNAL = 255;
		private const short SUB_PACKET_GPS_LAT = 254;
		private const short SUB_PACKET_GPS_LON = 253;
		private const int SUB_PACKET_TERMINAL_TIME = 252;
		private const short SUB_PACKET_GPS_DIRECTION = 251;
		private const short SUB_PACKET_GPS_AVG_SPEED = 250;
		private const short SUB_PACKET_CURRENT_ORDER_ID = 249; // Если на терминале есть заказ, шлем его GUID-ИД
		private const short SUB_PACKET_CURRENT_AREA_ID = 248; // Районная зона, в которой стоит наша машина

		protected JavaPacketType javaPacketType = JavaPacketType.Unknown;

		/// <summary>
		/// MinValue means unset: no time sub-packet is written and ToString leaves the time out.
		/// </summary>
		public DateTime terminalTime = DateTime.MinValue;

		public TaxiPacket(byte[] bytes)
			: base(bytes)
		{
		}

		public TaxiPacket()
		{
		}

		public TaxiPacket(JavaPacketType type)
		{
			javaPacketType = type;
		}

		/// <summary>
		/// The setter casts any short to JavaPacketType, including values the enum doesn't name.
		/// </summary>
		public override short Type
		{
			get
			{
				return (short)JavaPacketType;
			}
			set
			{
				javaPacketType = (JavaPacketType)value;
			}
		}

		public JavaPacketType JavaPacketType
		{
			get
			{
				return javaPacketType;
			}
		}

		/// <summary>
		/// Output order: '*' for IPacketLength_Int32 packets, the type, the order ident in
		/// parentheses, then signal, time and coordinates; each optional part is omitted when zero,
		/// MinValue, empty or an empty point.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{4}{0}{5}{1}{2}{3}",
							JavaPacketType,
							Signal == 0 ? string.Empty : string.Format(", signal:{0}", Signal),
							TerminalTime == DateTime.MinValue ? string.Empty : string.Format(", time:{0}", TerminalTime),
							GeoPoint.IsEmpty(Lat, Lon) ? string.Empty : string.Format("({0}, {1})", Lat, Lon),
							this is IPacketLength_Int32 ? "*" : string.Empty,
							string.IsNullOrEmpty(CurrentOrderIdent) ? string.Empty : string.Format(" ({0}) ", CurrentOrderIdent));
		}

		#region свойства терминального пакета
		public TaxiGlobalTypes.DriverTerminals.SignalForTerminal Signal
		{
			get;
			set;
		}

		public int IdArea
		{
			get;
			set;
		}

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

		public double AvgSpeed
		{
			get;
			set;
		}

		public int Direction
		{
			get;
			set;
		}

		public string CurrentOrderIdent
		{
			get;
			set;
		}

		public DateTime TerminalTime
		{
			get
			{
				return terminalTime;
			}
			set
			{
				if (terminalTime != value)
				{
					terminalTime = value;
				}
			}
		}
		#endregion

		#region byte[]
		protected override List<byte[]> Bytes
		{
			get
			{
				List<byte[]> b = base.Bytes;

				// Signal is written every time, even when zero, unlike the optional fields in
				// AppendExtraBytes.
				b.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_SIGNAL, (byte)Signal));

				return b;
			}
		}

		protected override void AppendExtraBytes(ref List<byte[]> bytes)
		{
			if (terminalTime != DateTime.MinValue)
				bytes.Add(PacketUtils.CreateSubPacketDateTime(SUB_PACKET_TERMINAL_TIME, terminalTime));

			// Latitude and longitude are written as a pair or not at all.
			if (!GeoPoint.IsEmpty(Lat, Lon))
			{
				bytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_GPS_LAT, Lat));
				bytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_GPS_LON, Lon));
			}

			if (!MathUtils.IsZero(AvgSpeed))
				bytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_GPS_AVG_SPEED, AvgSpeed));

			if (Direction != 0)
				bytes.Add(PacketUtils.CreateSubPacketDouble(SUB_PACKET_GPS_DIRECTION, Direction));

			if (!string.IsNullOrEmpty(CurrentOrderIdent))
				bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_CURRENT_ORDER_ID, CurrentOrderIdent));

			// Only positive area ids are sent.
			if (IdArea > 0)
				bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_CURRENT_AREA_ID, IdArea));

			// Called last, so the base's extras follow these sub-packets.
			base.AppendExtraBytes(ref bytes);
		}
		#endregion

		#region производное разбора данных
		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			switch (PacketUtils.getWord(subPacketData, 0))
			{
				case SUB_PACKET_SIGNAL:
					Signal = (SignalForTerminal)PacketUtils.ExtractByte(subPacketData);
					break;
				case SUB_PACKET_GPS_LAT:
					// Coordinates are stored after GeoPoint converts them from NMEA form.
					Lat = GeoPoint.ConvertNmeaLatLonToMath(PacketUtils.ExtractDouble(subPacketData));
					break;
				case SUB_PACKET_GPS_LON:
					Lon = GeoPoint.ConvertNmeaLatLonToMath(PacketUtils.ExtractDouble(subPacketData));
					break;
				case SUB_PACKET_GPS_DIRECTION:
					Direction = PacketUtils.ExtractInt32(subPacketData);
					break;
				case SUB_PACKET_GPS_AVG_SPEED:
					AvgSpeed = PacketUtils.ExtractDouble(subPacketData);
					break;
				case SUB_PACKET_CURRENT_ORDER_ID:
					CurrentOrderIdent = PacketUtils.ExtractString(subPacketData);
					break;
				case SUB_PACKET_CURRENT_AREA_ID:
					IdArea = PacketUtils.ExtractInt32(subPacketData);
					break;
				case SUB_PACKET_TERMINAL_TIME:
					{
						// Reads a 64-bit millisecond count from byte offset 4 and adds it to the
						// Unix epoch; for example 90000 gives a minute and a half past it.
						long milliseconds = PacketUtils.getQWord(subPacketData, 4);
						// Время в UTC
						this.TerminalTime = (new DateTime(1970, 1, 1)) + TimeSpan.FromMilliseconds(milliseconds);
					}
					break;
				default:
					base.DoParseSubPacket(subPacketData);
					break;
			}
		}
		#endregion
	}
}
