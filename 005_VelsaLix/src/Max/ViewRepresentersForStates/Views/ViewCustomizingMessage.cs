/*
 * Shows a message whose text sits in the first list item and can close itself after a timeout.
 * SetCustomMessageParams copies the caption, message, button texts and commands from a descriptor.
 * Setting ShowingTimeout starts a Windows Forms timer whose tick requests closing. Both close
 * paths dispose the timer first, so no timer is left running after the view closes.
 */
using System;
using ClientTypesWM;
using Max.Communications;
using Max.Controls;

namespace Max.ViewRepresentersForStates.Views
{
	public class ViewCustomizingMessage : CustomizingFormMessage, ICustomMessageClientView
	{
		public ViewCustomizingMessage()
			: base("", "", null, null)
		{
		}

		//---------------------------------------------------------------------
		private System.Windows.Forms.Timer autoCloseTimer;

		//---------------------------------------------------------------------
		public override void CloseView()
		{
			DisposeTimer();
			base.CloseView();
		}

		//---------------------------------------------------------------------	
		private void DisposeTimer()
		{
			if (autoCloseTimer != null)
			{
				autoCloseTimer.Enabled = false;
				autoCloseTimer.Dispose();
				autoCloseTimer = null;
			}
		}

		//---------------------------------------------------------------------
		protected override void WantCloseView()
		{
			DisposeTimer();
			base.WantCloseView();
		}

		//---------------------------------------------------------------------
		public void SetCustomMessageParams(CustomizingMessageViewDescriptor customMessageDescriptor)
		{
			Caption = customMessageDescriptor.Caption;
			// Assumes the base list already holds at least one item to carry the message.
			List.Items[0].Text = customMessageDescriptor.Message;

			AddButtonTexts(customMessageDescriptor.ButtonText);
			AddCommands(CombineLeftAndRightCommands(customMessageDescriptor.LeftButtons, customMessageDescriptor.RightButtons));
			IsAllowChangeIsDisabledFlag = customMessageDescriptor.SignalOnDisconnect;
		}

		//---------------------------------------------------------------------
		public void UpdateMessage(string newMessage)
		{
			List.Items[0].Text = newMessage;
		}

		//---------------------------------------------------------------------
		public int ShowingTimeout
		{
			set
			{
				if (autoCloseTimer != null)
					autoCloseTimer.Dispose();
				autoCloseTimer = new System.Windows.Forms.Timer();
				autoCloseTimer.Tick += new EventHandler(autoCloseTimer_Tick);
				// The value is in seconds; for example, 5 gives an Interval of 5000 ms.
				autoCloseTimer.Interval = value * 1000;
				autoCloseTimer.Enabled = true;
			}
		}

		void autoCloseTimer_Tick(object sender, EventArgs e)
		{
			// The timer is disabled before closing so the tick is handled only once; WantCloseView
			// then disposes the timer.
			autoCloseTimer.Enabled = false;
			WantCloseView();
		}
	}
}
