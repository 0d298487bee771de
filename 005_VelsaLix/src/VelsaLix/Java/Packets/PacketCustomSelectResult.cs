/*
 * Packet reporting the item chosen in a custom selection list; it is built from received bytes or
 * from a single item id, with type cCustomSelectResult.
 */
namespace VelsaLix.Java.Packets
{
	public class PacketCustomSelectResult : PacketSelectAny
	{
		public PacketCustomSelectResult(byte[] bytes)
			: base(bytes)
		{
		}

		public PacketCustomSelectResult(string selectedItemId)
			: base(new System.Collections.Generic.List<string> { selectedItemId })
		{
		}

		protected override JavaPacketType GetPacketType()
		{
			return JavaPacketType.cCustomSelectResult;
		}
	}
}
