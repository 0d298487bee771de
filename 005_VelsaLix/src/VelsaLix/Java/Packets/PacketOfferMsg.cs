/*
 * Two packet-related types. UpdateFileData pairs a file name with optional raw bytes.
 * PacketFrom_OfferMsg carries a single text message, which it writes as one string sub-packet and
 * reads back from that sub-packet.
 */
using System.Collections.Generic;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
	public class UpdateFileData
	{
		public UpdateFileData(string fileName, byte[] rawData)
		{
			this.FileName = fileName;
			this.RawData = rawData;
		}

		/// <summary>
		/// RawData stays null with this constructor.
		/// </summary>
		public UpdateFileData(string fileName)
		{
			this.FileName = fileName;
		}

		public string FileName { get; set; }

		public byte[] RawData { get; set; }
	}

	class PacketFrom_OfferMsg : TaxiPacket
	{
		private const short SUB_PACKET_MESSAGE = 0;

		public PacketFrom_OfferMsg(string message)
		{
			this.javaPacketType = JavaPacketType.cOfferMsg;

			this.Message = message;
		}

		public PacketFrom_OfferMsg(byte[] bytes)
			: base(bytes)
		{
			this.javaPacketType = JavaPacketType.cOfferMsg;
		}

		#region Свойства
		/// <summary>
		/// Set only by the string constructor or by parsing.
		/// </summary>
		public string Message {
			get;
			private set;
		}
		#endregion Свойства

		#region Переопределенные методы
		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			switch (PacketUtils.getWord(subPacketData, 0)) {
				case SUB_PACKET_MESSAGE:
					// The text length is the word at offset 2 and the text starts at offset 4.
					Message = PacketUtils.getString(subPacketData, 4, PacketUtils.getWord(subPacketData, 2));
					break;
				default:
					base.DoParseSubPacket(subPacketData);
					break;
			}
		}

		protected override List<byte[]> Bytes {
			get {
				List<byte[]> l = base.Bytes;
				l.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_MESSAGE, Message));
				return l;
			}
		}
		#endregion Переопределенные методы
	}
}
