using VelsaLix.Java.Packets;

namespace VelsaLix.Java.Packets
{
	/// <summary>
	/// Пакет отдаваемый после приема разноса информер. Отдает список выбираемых водителем для входа вариантов (95J29008)
	/// </summary>
	public class PacketPromptConnect : TaxiPacket
	{
		/// <summary>
		/// Adds no sub-packets of its own; only the packet type is set.
		/// </summary>
		public PacketPromptConnect()
		{
			javaPacketType = JavaPacketType.sPromptConnect;
		}
	}
}
