/*
 * Logon packet carrying login, password and session id as sub-packets. Parsing dispatches each
 * sub-packet on its leading type word and passes unknown types to the base class. ParsingComplited
 * rejects a packet lacking login or password, and serialization appends the three sub-packets
 * after those from the base Bytes.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;
using GlobalTypes;

namespace VelsaLix.Java.Packets
{
	public class PacketLogonBase : TaxiPacket
	{
		private const short SUB_PACKET_LOGIN = 0x0000;
		private const short SUB_PACKET_PASSWORD = 0x0001;
		private const short SUB_PACKET_SESSION_ID = 0x0002;

		private bool existsLogin;
		private bool existsPassword;

		public PacketLogonBase(byte[] bytes)
			: base(bytes)
		{
			// The session id stays -1 unless a session sub-packet sets it; the arrival time is
			// stamped in UTC.
			IdSession = -1;
			RecivePacketDateTime = DateTime.UtcNow;
		}

		public PacketLogonBase() { }

		protected override void DoParseSubPacket(byte[] subPacketData)
		{
			switch (PacketUtils.getWord(subPacketData, 0))
			{
				case SUB_PACKET_LOGIN:
					existsLogin = true;
					// String sub-packet layout: type word at offset 0, length word at 2, text from
					// offset 4.
					Login = PacketUtils.getString(subPacketData, 4, PacketUtils.getWord(subPacketData, 2));
					break;

				case SUB_PACKET_PASSWORD:
					existsPassword = true;
					Password = PacketUtils.getString(subPacketData, 4, PacketUtils.getWord(subPacketData, 2));
					break;

				case SUB_PACKET_SESSION_ID:
					// The session id is a double word at offset 4; it is optional, so no presence
					// flag is kept.
					IdSession = PacketUtils.getDWord(subPacketData, 4);
					break;

				default:
					base.DoParseSubPacket(subPacketData);
					break;
			}
		}

		protected override void ParsingComplited()
		{
			if (!existsLogin)
				throw new Exception("Отсутствует подпакет с логином");

			if (!existsPassword)
				throw new Exception("Отсутствует подпакет с паролем");

			base.ParsingComplited();
		}

		/// <summary>
		/// Логин
		/// </summary>
		public string Login { get; set; }

		/// <summary>
		/// Пароль
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Идентификатор сессии
		/// </summary>
		public int IdSession { get; set; }

		/// <summary>
		/// Дату-время получения пакета
		/// </summary>
		public DateTime RecivePacketDateTime { get; set; }

		#region TaxiPacket members

		protected override List<byte[]> Bytes
		{
			get
			{
				List<byte[]> result = base.Bytes;

				result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_LOGIN, Login));
				result.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_PASSWORD, Password));
				result.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_SESSION_ID, IdSession));

				return result;
			}
		}

		#endregion
	}

}
