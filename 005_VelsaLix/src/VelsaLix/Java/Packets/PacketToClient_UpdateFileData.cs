/*
 * Packet that announces a file update by its file name and number of parts, written and read as
 * two sub-packets keyed by code.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
	public class PacketToClient_UpdateFileData : Packet
	{
		public PacketToClient_UpdateFileData(byte[] bytes)
			: base(bytes)
		{ }

		public override short Type
		{
			get
			{
				// Reads as 78 whatever was assigned; the setter writes the type field but does not
				// change this getter's result.
				return 78;
			}
			set
			{
				type = value;
			}
		}

		public PacketToClient_UpdateFileData(int fileCountParts, string fileName)
		{
			this.FileCountParts = fileCountParts;
			this.FileName = fileName;
		}


		public int FileCountParts { get; set; }
		public string FileName { get; set; }

		protected override List<Byte[]> Bytes
		{
			get
			{
				// The base sub-packets come first, then the part count (code 2), then the name
				// (code 1). Parsing matches by code, so their order does not matter when reading.
				List<Byte[]> result = base.Bytes;

				// SubPacket 2
				result.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_FILE_COUNT_PARTS, FileCountParts));

				// SubPacket 1
				result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_FILE_NAME, FileName));
				return result;
			}
		}

		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			// The first word of each sub-packet is its code; unknown codes are passed to the base
			// parser.
			int subPacketType = PacketUtils.getWord(subPacketData, 0);
			switch (subPacketType)
			{
				case SUB_PACKET_FILE_NAME:

					FileName = PacketUtils.ExtractString(subPacketData);

					break;

				case SUB_PACKET_FILE_COUNT_PARTS:

					FileCountParts = PacketUtils.ExtractInt32(subPacketData);

					break;

				default:
					base.DoParseSubPacket(subPacketData);
					break;
			}
		}

		private const Int16 SUB_PACKET_FILE_NAME = 1;
		private const Int16 SUB_PACKET_FILE_COUNT_PARTS = 2;
	}
}
