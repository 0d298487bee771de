/*
 * Confirmation packet that carries one integer code. The outgoing byte list is the base
 * sub-packets followed by one Int32 sub-packet of type 0. When parsing, sub-packets of type 0 set
 * ConfirmCode and all other types go to the base parser. Both constructors mark the packet as a
 * set-state confirm.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;

namespace VelsaLix.Java.Packets
{
	/// <summary>
	/// Пакет подтверждения команды, отправленной терминалом 
	/// </summary>
	public class PacketConfirm : TaxiPacket
	{
		#region Constants

		private const short SUB_PACKET_CONFIRM_CODE = 0;

		#endregion

		#region Properties

		public int ConfirmCode
		{
			get;
			protected set;
		}
		#endregion

		#region Constructors

		public PacketConfirm(byte[] bytes)
			: base(bytes)
		{
			// Assigned only after the base constructor has returned.
			javaPacketType = JavaPacketType.cSetStateConfirm;
		}

		public PacketConfirm(int idConfirmCode) : base()
		{
			javaPacketType = JavaPacketType.cSetStateConfirm;

			ConfirmCode = idConfirmCode;
		}

		#endregion

		#region Protected methods

		protected override List<byte[]> Bytes
		{
			get
			{
				List<byte[]> bytes = base.Bytes;
				bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_CONFIRM_CODE, ConfirmCode));

				return bytes;
			}
		}

		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			// The first two bytes of the sub-packet hold its type.
			short subPacketType = PacketUtils.getWord(subPacketData, 0);

			if (subPacketType == SUB_PACKET_CONFIRM_CODE)
			{

				ConfirmCode = PacketUtils.ExtractInt32(subPacketData);
			}
			else
			{
				base.DoParseSubPacket(subPacketData);
			}
		}
		#endregion

		#region Other Stuff

		public override String ToString()
		{
			return String.Format("{0}, confirmCode: {1}", base.ToString(), ConfirmCode);
		}

		#endregion
	}
}
