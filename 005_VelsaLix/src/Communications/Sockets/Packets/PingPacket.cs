/*
 * Ping packet whose type is fixed at 4095; a static check recognizes one from raw bytes without
 * parsing it.
 */
using GlobalTypes;

namespace Communications.Sockets.Packets
{
	public class PingPacket : Packet
	{
		public PingPacket() 
		{
			type = 4095;
		}

		public PingPacket(byte[] bytes)
			: base(bytes)
		{
			type = 4095;
		}

		public static bool IsPingPacket(byte[] bytes)
		{
			// The type word sits at offset 5 after a 0x2B lead byte, otherwise at 3.
			if (bytes != null && bytes.Length > 0)
				return BinUtils.GetInt16(bytes, bytes[0] == 0x2B ? 5 : 3) == 4095;

			return false;
		}

		public override short Type
		{
			get
			{
				return type;
			}
			set
			{
				if (type != value)
				{
					type = value;
				}
			}
		}
	}
}
