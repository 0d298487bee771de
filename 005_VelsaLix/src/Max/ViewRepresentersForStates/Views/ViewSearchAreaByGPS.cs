using System;
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using Max.Controls;

namespace Max.ViewRepresentersForStates.Views
{
	/// <summary>
	/// Steps of the search of the area by GPS, one row each; the right soft key closes the view.
	/// </summary>
	public class ViewSearchAreaByGPS : CustomizingFormMessage, ISearchAreaByGPS
	{
		public ViewSearchAreaByGPS()
			: base("Район по GPS", "", null, null)
		{
			MenuBar.Items[1].Text = Localizer.Instance.Translate(Constants.Strings.Close);
		}

		protected override void menuBar_MenuBarItemSelected(MenuBarItem barItem)
		{
			if (barItem == MenuBar.Items[1])
				WantCloseView();
		}

		public void AddMessage(string message)
		{
			List.Items.Add(new OwnerDrawListItem(String.Empty, message) { HideBorder = true });
			List.OnInvalidate();
		}

		public void UpdateLastMessage(string message)
		{
			List.Items[List.Items.Count - 1].Text = message;
			List.OnInvalidate();
		}
	}
}
