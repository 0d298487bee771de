/*
 * Shows a fixed text inside a customizing form; the list holds one borderless item with the text
 * and selection is turned off, so only the commands act.
 */
using System;
using System.Collections.Generic;

using TaxiGlobalTypes.Terminals;
using Max.Controls;

using ClientTypesWM.BaseControls;
using System.Drawing;


namespace Max.Controls
{
	public class CustomizingFormMessage : CustomizingForm
	{
		#region Constructors

		public CustomizingFormMessage(string caption, string text, List<CommandItem> commands,
			Dictionary<TerminalCommandCodes, string> buttonTexts)
			: base(caption, commands, buttonTexts, new OwnerDrawList(-1 * Program.clientPointConverter.PointToScreen(new Point(0,0)).Y))
		{
			List.Items.Add(new OwnerDrawListItem(String.Empty, text) { HideBorder = true });
			List.AllowSelection = false;
		}

		#endregion

		#region Properties

		protected OwnerDrawList List
		{
			get
			{
				return ContainerElement as OwnerDrawList;
			}
		}

		#endregion
	}
}
