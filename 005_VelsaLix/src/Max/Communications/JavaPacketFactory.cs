/*
 * Turns a raw byte array received over the socket into a typed packet object. The first byte
 * selects the header layout. With 0x2A, a 16-bit size sits at offset 1 and the type at offset 3.
 * With 0x2B, a 32-bit size sits at offset 1 and the type at offset 5. The declared size must equal
 * the array length. A switch on the type then builds the matching packet class, and an
 * unrecognised type yields null. Any failure is logged with a hex dump of the whole array and
 * rethrown to the caller.
 */
using ClientTypesWM;
using System;
using VelsaLix.Terminals;
using VelsaLix.Java.Packets;
using Communications.Sockets.Packets;

namespace Max.Communications
{
	public static class JavaPacketFactory
	{
		public static Packet GetPacket(byte[] packetBytes)
		{
			JavaPacketType packetType = 0;
			Packet result;
			try
			{
				int packetSize;

				// Five bytes is the smallest short-form header: one marker byte, a two-byte size
				// and a two-byte type.
				if(packetBytes.Length < 5)
				{
					throw new Exception("Неверная длина пакета");
				}

				if(packetBytes[0] != 0x2A && packetBytes[0] != 0x2B)
				{
					throw new Exception("Неверная структура пакета (заголовок пакета не совпадает с ожидаемым)");
				}
				else
				{
					// The size counts the whole packet, header included, so a 12-byte array with
					// marker 0x2A must carry 12 in its size word.
					packetSize = (packetBytes[0] == 0x2A)? PacketUtils.getWord(packetBytes, 1) : (int)PacketUtils.getDWord(packetBytes,1);

					if(packetSize != packetBytes.Length)
					{
						throw new Exception("Неверная структура пакета");
					}
					else
					{
						// The type follows the size field, so its offset depends on that field's
						// width: 1+2=3 for 0x2A and 1+4=5 for 0x2B.
						packetType = (JavaPacketType)((packetBytes[0] == 0x2A)? PacketUtils.getWord(packetBytes, 3) : PacketUtils.getWord(packetBytes, 5));
					}
				}

				switch(packetType)
				{
					// Some packet types, such as this one and sNeedUpdate, are built without the
					// bytes, so any payload they carry is not parsed.
					case JavaPacketType.sPromptConnect:
						result = new PacketPromptConnect();
						break;

					case JavaPacketType.sLogonResultSuccess:
						result = new PacketLogonResultSuccess(packetBytes);
						break;

					case JavaPacketType.sLogonResultDenied:
						result = new PacketLogonResultDenied(packetBytes);
						break;

					case JavaPacketType.sSetState:
						result = PacketSetState.GetPacketSetState(packetBytes);
						break;

					case JavaPacketType.sMessage:
						result = new PacketMessage(packetBytes);
						break;

					case JavaPacketType.sOrderPricingChanged:
						result = new PacketOrderPricingChanged(packetBytes);
						break;

					// Builds a generic TaxiPacket from the bytes and sets Type explicitly to this
					// code.
					case JavaPacketType.cClientNotifiedToExit:
						TaxiPacket clientNotifiedPacket = new TaxiPacket(packetBytes);
						clientNotifiedPacket.Type = (Int16)JavaPacketType.cClientNotifiedToExit;
						result = clientNotifiedPacket;
						break;

					case JavaPacketType.sTimeDelta:
						result = new PacketUpdateTerminalTimeDelta(packetBytes);
						break;

					case JavaPacketType.sResource:
						result = new PacketToClient_Resource(packetBytes);
						break;

					case JavaPacketType.sTableData:
						result = new PacketToClient_TablesInfo(packetBytes);
						break;

					case JavaPacketType.sInputValues:
						result = new PacketInputValues(packetBytes);
						break;

					case JavaPacketType.sGridView:
						result = new PacketCustomizingGridView(packetBytes);
						break;

					case JavaPacketType.sAlert:
						result = new PacketFromServer_AlertState(packetBytes);
						break;

					// These four types produce a bare TaxiPacket that carries only the type code;
					// the bytes are not parsed.
					case JavaPacketType.sInputAddress:
					case JavaPacketType.cAddress:
					case JavaPacketType.cStreetRequestByShortName:
					case JavaPacketType.sStreetsList:
						result = new TaxiPacket(packetType);
						break;

					case JavaPacketType.sCustomList:
						result = new PacketCustomList(packetBytes);
						break;

					case JavaPacketType.sSetCurrentInfo:
						result = new PacketSetCurrentInfo(packetBytes);
						break;

					case JavaPacketType.sUpdateCustomSelect:
						result = new PacketCustomSelectUpdate(packetBytes);
						break;

					case JavaPacketType.sOrderJournalPartRecived:
						result = new PacketOrderJournalPartRecived(packetBytes);
						break;

					case JavaPacketType.sStandartMessagesList:
						result = new PacketStandartMessagesList(packetBytes);
						break;

					case JavaPacketType.sUpdateFileData:
						result = new PacketToClient_UpdateFileData(packetBytes);
						break;

					case JavaPacketType.sUpdateFileDataPart:
						result = new PacketToClient_UpdateFileDataPart(packetBytes);
						break;

					case JavaPacketType.sSetOnOrderSubState:
						result = new PacketMoveOnOrderSubState(packetBytes);
						break;

					case JavaPacketType.sNeedUpdate:
						result = new PacketToClient_NeedUpdate();
						break;

					case JavaPacketType.Ping:
						result = new PingPacket(packetBytes);
						break;

					// An unknown type is not an error here, so callers must handle a null result.
					default:
						result = null;
						break;
				}
			}
			catch(Exception e)
			{
				// Logs the whole packet as hex before rethrowing, so the original exception and
				// stack trace reach the caller.
				GlobalTypesWM.ExceptionUtils.Process(String.Format("Ошибка при анализе пакета ({0})", BitConverter.ToString(packetBytes)), e);
				throw;
			}

			return result;
		}
	}
}
