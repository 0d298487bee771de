/*
 * Shows an about box whose text is the product name on one line and the localized version label
 * with the version on the next. The text is rebuilt whenever either property changes. Choosing a
 * menu bar item raises the close-view event to whoever subscribed.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using ClientTypesWM;
using ClientTypesWM.Forms;
using ClientTypesWM.BaseControls;
using TaxiGlobalTypes.DriverTerminals;
using Max.Resources;

namespace Max.ViewRepresentersForStates.Views
{
    public class ViewAbout : TextForm, IAboutClientView
    {
        /// <summary>
        /// Subscribers of OnCloseView. This stays null until something subscribes, and while it is
        /// null, menu selections do nothing.
        /// </summary>
        private EventHandler dg = null;
        private string productName = "";
        private string productVersion = "";

        public ViewAbout()
            : base("", TextFormButtons.Ok)
        {
        }

        #region IAboutClientView Members

        private string BuildAboutText()
        {
            // The placeholders are out of order on purpose: {1} is the name, {0} the newline, {3}
            // the version label and {2} the version. For example, name "Max" with version "1.2"
            // gives "Max", then a line "<label>: 1.2".
            return string.Format("{1}{0}{3}: {2}",
                Environment.NewLine,
                this.ProductName,
                this.ProductVersion,
                ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_VER));
        }

        public string ProductName
        {
            get
            {
                return this.productName;
            }
            set
            {
                // Assigning the current value again skips rebuilding the text.
                if (this.productName != value)
                {
                    this.productName = value;
                    this.UpdateDisplayText();
                }
            }
        }

        public string ProductVersion
        {
            get
            {
                return this.productVersion;
            }
            set
            {
                if (this.productVersion != value)
                {
                    this.productVersion = value;
                    this.UpdateDisplayText();
                }
            }
        }

        private void UpdateDisplayText()
        {
            this.Text = this.BuildAboutText();
        }

        #endregion

        protected override void menu_MenuBarItemSelected(ClientTypesWM.BaseControls.MenuBarItem barItem)
        {
            // Any non-null menu item raises the close event, and which item it was is not checked.
            if ((barItem != null) && (dg != null))
            {
                dg(this, EventArgs.Empty);
            }
        }

        public override event EventHandler OnCloseView
        {
            // Synchronized locks the instance, so concurrent subscribe and unsubscribe calls
            // cannot lose a handler from the combined delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { dg += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { dg -= value; }
        }
    }
}
