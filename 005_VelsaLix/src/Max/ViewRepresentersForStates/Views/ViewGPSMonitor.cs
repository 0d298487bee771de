/*
 * Shows the GPS state in the first list row and rewrites it every second from a Windows Forms
 * timer, and again right after each on/off request. The on/off key only raises OnTurnOnOffGPS and
 * leaves the switching to its subscriber. Closing disposes the timer before the base close, so no
 * tick runs against a closed view.
 */
using System;
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using GPSWM;
using GPSWM.Devices;
using Max.Controls;

namespace Max.ViewRepresentersForStates.Views
{
	/// <summary>
	/// State of the GPS receiver and the last position, refreshed every second; the left soft key
	/// turns GPS on or off, the right one closes the view.
	/// </summary>
	public class ViewGPSMonitor : CustomizingFormMessage, IViewGPSMonitor
	{
		private System.Windows.Forms.Timer refreshTimer = new System.Windows.Forms.Timer();

		public ViewGPSMonitor()
			: base("GPS", "", null, null)
		{
			MenuBar.Items[0].Text = "Вкл./Выкл.";
			MenuBar.Items[1].Text = Localizer.Instance.Translate(Constants.Strings.Close);
			refreshTimer.Interval = 1000;
			refreshTimer.Tick += delegate { ShowState(); };
			refreshTimer.Enabled = true;
			ShowState();
		}

		public event EventHandler OnTurnOnOffGPS;

		protected override void menuBar_MenuBarItemSelected(MenuBarItem barItem)
		{
			// With no subscriber the first key does nothing: the else branch below matches only
			// the second key.
			if (barItem == MenuBar.Items[0] && OnTurnOnOffGPS != null)
			{
				OnTurnOnOffGPS(this, EventArgs.Empty);
				// Redraws at once instead of waiting up to a second for the next tick.
				ShowState();
			}
			else if (barItem == MenuBar.Items[1])
				WantCloseView();
		}

		public override void CloseView()
		{
			refreshTimer.Dispose();
			base.CloseView();
		}

		private void ShowState()
		{
			GPSDeviceState state = Program.taxiClientController.GPSState;
			// Only Unknown reads as off. Any other state reads as on, but coordinates and speed
			// are added only in the Active state.
			string text = state == GPSDeviceState.Unknown ? "GPS выключен" : "GPS включен";
			if (state == GPSDeviceState.Active)
				text += string.Format("\nШирота: {0:F5}\nДолгота: {1:F5}\nСкорость: {2:F0} км/ч",
					GPSEnvironment.CurrentLocation.Lat, GPSEnvironment.CurrentLocation.Lon, GPSEnvironment.AvgSpeed);
			List.Items[0].Text = text;
			List.OnInvalidate();
		}
	}
}
