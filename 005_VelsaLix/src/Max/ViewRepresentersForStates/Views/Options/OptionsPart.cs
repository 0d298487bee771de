/*
 * Base form for an options page with apply and cancel actions. Pressing apply raises OnCloseSave
 * to whoever subscribed. Closing the view drops every subscriber first, so nothing attached to the
 * page is invoked or kept alive after it closes. The form's zero point is placed through the
 * program-wide point converter.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GlobalTypes;
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using static ClientTypesWM.Constants;
using TaxiGlobalTypes.DriverTerminals;

namespace Max.ViewRepresentersForStates.Views.Options
{
    public abstract class OptionsPart : ClientTypesWM.Forms.ApplyCancelListForm, IOptionsPartClientView
    {
        /// <summary>
        /// Backing delegate for OnCloseSave, kept explicit so CloseView can clear all handlers at
        /// once.
        /// </summary>
        EventHandler onCloseSave;

        public OptionsPart()
            : base()
        {
            this.Menu.Height = Sizes.StandartMenuHeight;
        }

        /// <summary>
        /// Does nothing when no handler is attached. Apply is reported only through this event and
        /// is not handled by the form itself.
        /// </summary>
        protected override void ProcessApplyButtonClick()
        {
            if (onCloseSave != null)
            {
                onCloseSave(this, EventArgs.Empty);
            }
        }

        protected override Point GetClientZeroPoint()
        {
            // Converts client (0,0) to screen coordinates through the shared converter, so the
            // form lines up with the program's client area rather than with its own origin.
            return Program.clientPointConverter.PointToScreen(new Point(0, 0));
        }

        public event EventHandler OnCloseSave
        {
            add
            {
                onCloseSave += value;
            }
            remove
            {
                onCloseSave -= value;
            }
        }

        public override void CloseView()
        {
            onCloseSave = null;

            base.CloseView();
        }
    }
}
