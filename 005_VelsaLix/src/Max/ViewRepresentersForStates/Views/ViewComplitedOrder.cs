/*
 * Text view for a completed order: lines become borderless list items with selection turned off,
 * and the buttons come from a descriptor whose caption overrides are loaded before its left and
 * right codes are merged by CombineLeftAndRightCommands. A remove-margins command can be added to
 * or removed from the current command list.
 */
using System.Drawing;
using ClientTypesWM.BaseControls;
using ClientTypesWM.BaseControls.List;
using Max.Controls;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;
using ClientTypesWM;

namespace Max.ViewRepresentersForStates.Views
{
	public class ViewComplitedOrder : CustomizingForm, IComplitedOrderView
	{
		public ViewComplitedOrder()
			: base(string.Empty, null, null, new OwnerDrawList(-1 * Program.clientPointConverter.PointToScreen(new Point(0, 0)).Y))
		{
			((OwnerDrawList)ContainerElement).AllowSelection = false;
		}

		public void SetComplitedOrderParams(ComplitedOrderViewDescriptor complitedOrderDescriptor)
		{
			Caption = complitedOrderDescriptor.Caption;
			AddButtonTexts(complitedOrderDescriptor.ButtonText);
			this.AddCommands(CombineLeftAndRightCommands(complitedOrderDescriptor.LeftButtons, complitedOrderDescriptor.RightButtons));
		}

		/// <summary>
		/// Without an extra menu it appends the command with its standard caption; with one, it
		/// appends a bare code only if the extra menu lacks it. AddCommands then rebuilds the menu
		/// bar and the extra menu.
		/// </summary>
		public void AddRemoveMarginCommand()
		{
			bool contains = false;

			if (extraCommands == null)
				Commands.Add(new CommandItem((int)TerminalCommandCodes.CMD_RemoveMargins, TerminalCommandCodesToStr.ToStringWM(TerminalCommandCodes.CMD_RemoveMargins)));
			else
			{
				foreach (ButtonsListItem item in extraCommands)
				{
					if (item.IdAsInt == (int)TerminalCommandCodes.CMD_RemoveMargins)
					{
						contains = true;
						break;
					}
				}
				if (!contains)
					Commands.Add(new CommandItem((int)TerminalCommandCodes.CMD_RemoveMargins));
			}
			AddCommands(Commands);
		}

		/// <summary>
		/// Drops the first remove-margins entry from both extraCommands and Commands; unlike
		/// AddRemoveMarginCommand it does not call AddCommands.
		/// </summary>
		public void DeleteRemoveMarginCommand()
		{
			ButtonsListItem delCommand = null;
			foreach (ButtonsListItem item in extraCommands)
			{
				if (item.IdAsInt == (int)TerminalCommandCodes.CMD_RemoveMargins)
				{
					delCommand = item;
					break;
				}
			}
			if (delCommand != null)
				extraCommands.Remove(delCommand);

			for(int i = 0; i < Commands.Count; i++)
			{
				if (Commands[i].IdAsInt == (int)TerminalCommandCodes.CMD_RemoveMargins)
				{
					Commands.RemoveAt(i);
					break;
				}
			}
		}

		public void AddTextLine(string text)
		{
			System.Collections.Generic.List<OwnerDrawListItem> items = ((OwnerDrawList)ContainerElement).Items;
			items.Add(new OwnerDrawListItem(text) { HideBorder = true });
		}

		public void ResetContent()
		{
			((OwnerDrawList)ContainerElement).Items.Clear();
		}
	}
}
