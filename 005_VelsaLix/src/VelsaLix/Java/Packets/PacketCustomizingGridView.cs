/*
 * Grid-view form of the custom list packet. Both constructors reuse PacketCustomList's byte
 * parsing or field setup unchanged, then overwrite javaPacketType with sGridView, so only the type
 * code differs.
 */
using System.Collections.Generic;
using GlobalTypes;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;

namespace VelsaLix.Java.Packets
{
	internal class PacketCustomizingGridView : PacketCustomList
	{
		public PacketCustomizingGridView(byte[] bytes)
			: base(bytes)
		{
			// Assigned after the base constructor has run, so it replaces whatever type the base
			// set.
			javaPacketType = JavaPacketType.sGridView;
		}

		/// <summary>
		/// Every argument is forwarded to the base constructor in the same order; no value is
		/// stored here.
		/// </summary>
		public PacketCustomizingGridView(int listId,
										 string caption,
										 IdStringUniqueCollection listItems,
										 List<TerminalCommandCodes> leftButtons,
										 TerminalCommandCodes middleButton,
										 List<TerminalCommandCodes> rightButtons,
										 Dictionary<TerminalCommandCodes, string> buttonText,
										 string defultItem,
										 short refreshQueryIntervalInSeconds,
										 TerminalState showInState,
										 List<byte> showInSubStates,
										 short idLeftButtonsTable,
										 int leftButtonsTableHash,
										 short idRightButtonsTable,
										 int rightButtonsTableHash,
										 bool isDinamicLeftButtonsList,
										 bool isDinamicMiddleButtonsList)
			: base(listId,
				caption,
				listItems,
				leftButtons,
				middleButton,
				rightButtons,
				buttonText,
				defultItem,
				refreshQueryIntervalInSeconds,
				showInState,
				showInSubStates,
				idLeftButtonsTable,
				leftButtonsTableHash,
				idRightButtonsTable,
				rightButtonsTableHash,
				isDinamicLeftButtonsList,
				isDinamicMiddleButtonsList)
		{
			javaPacketType = JavaPacketType.sGridView;
		}
	}
}
