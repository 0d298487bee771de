/*
 * Builds the offline start screen as a single button menu and turns each click into one of this
 * view's events, so the controller decides what each entry does. The menu's grid is set when
 * children are added and again on every resize, unless a saved layout exists. Exit is reported
 * through the overridden OnCloseView event. Errors in click handling and in layout are reported
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ClientTypesWM;
using ClientTypesWM.Forms;
using ClientTypesWM.BaseControls;
using Max.Resources;
using GlobalTypesWM.Options;
using TaxiGlobalTypes.DriverTerminals;

namespace Max.ViewRepresentersForStates.Views
{
    /// <summary>
    /// Start menu shown while the terminal is offline. Connect, Options, GPS, About and Exit are each
    /// forwarded to a subscriber event.
    /// </summary>
    public class ViewDisconnected : Max.Controls.TerminalContainerFormBase, IDisconnectedClientView
    {
        #region properties

        private ButtonsList mainMenu;

        /// <summary>
        /// Ids 0 to 4 are fixed per item; the order on screen comes from the list built in
        /// AddChilds, not from these ids.
        /// </summary>
        private ButtonsListItem bliConnect = new ButtonsListItem(0.ToString(), "Подключиться");

        private ButtonsListItem bliOptions = new ButtonsListItem(1.ToString(), "Настройки");

        private ButtonsListItem bliAbout = new ButtonsListItem(2.ToString(), "О программе");

        private ButtonsListItem bliExit = new ButtonsListItem(3.ToString(), "Выйти");

        private ButtonsListItem bliGPS = new ButtonsListItem(4.ToString(), "GPS");

        /// <summary>
        /// Private backing fields sit behind the public event accessors below, so the click handler
        /// can test them for null and invoke them directly.
        /// </summary>
        private event EventHandler onConnect;

        private event EventHandler onOptions;

        private event EventHandler onAbout;

        private event EventHandler onGPS;

        #endregion

        #region events

        public event EventHandler OnConnect
        {
            add
            {
                onConnect += value;
            }
            remove
            {
                onConnect -= value;
            }
        }

        public event EventHandler OnOptions
        {
            add
            {
                onOptions += value;
            }
            remove
            {
                onOptions -= value;
            }
        }

        public event EventHandler OnAbout
        {
            add
            {
                onAbout += value;
            }
            remove
            {
                onAbout -= value;
            }
        }

        public event EventHandler OnGPS
        {
            add
            {
                this.onGPS += value;
            }
            remove
            {
                this.onGPS -= value;
            }
        }

        private event EventHandler onExit;
        /// <summary>
        /// Closing the view is tied to the Exit item: subscribers to OnCloseView are stored in
        /// onExit and invoked when Exit is clicked.
        /// </summary>
        public override event EventHandler OnCloseView
        {
            add
            {
                this.onExit += value;
            }
            remove
            {
                this.onExit -= value;
            }
        }
        #endregion

        #region ITyView

        /// <summary>
        /// Drops the connect, options and about subscribers before the base close, so this view no
        /// longer calls into them.
        /// </summary>
        public override void CloseView()
        {
            this.onConnect = null;
            this.onOptions = null;
            this.onAbout = null;
            base.CloseView();
        }

        /// <summary>
        /// Without a stored layout the menu starts as one column of five rows. OnResize then picks
        /// the grid from the orientation.
        /// </summary>
        protected override void AddChilds()
        {
            // The on-screen order is Connect, Options, GPS, About, Exit.
            this.mainMenu = new ButtonsList(4, Program.taxiClientController.Options, new List<ButtonsListItem> { 
                bliConnect, bliOptions, bliGPS, bliAbout, bliExit
            });

            if (!this.mainMenu.IsStoreLayout())
            {
                this.mainMenu.Columns = 1;
                this.mainMenu.Rows = 5;
            }
            this.mainMenu.MenuItemClick += new OnMenuItemClickDelegate(mainMenu_MenuItemClick);

            // The menu is added to the canvas before base.AddChilds runs.
            this.Canvas.Children.Add(this.mainMenu);

            base.AddChilds();
        }
        #endregion

        #region event handlers


        /// <summary>
        /// Items are matched by reference against the five fields, and an event with no subscribers
        /// is skipped. Handler exceptions are reported here rather than reaching the menu control.
        /// </summary>
        private void mainMenu_MenuItemClick(ButtonsListItem menuItem)
        {
            try
            {
                // Exit is checked first, and each branch fires only its own event; an item that
                // matches no field does nothing.
                if (menuItem == this.bliExit)
                {
                    if (this.onExit != null)
                        this.onExit(this, EventArgs.Empty);
                }
                else if (menuItem == this.bliAbout)
                {
                    if (this.onAbout != null)
                        this.onAbout(this, EventArgs.Empty);
                }
                else if (menuItem == this.bliConnect)
                {
                    if (this.onConnect != null)
                        this.onConnect(this, EventArgs.Empty);
                }
                else if (menuItem == this.bliOptions)
                {
                    if (this.onOptions != null)
                        this.onOptions(this, EventArgs.Empty);
                }
                else if (menuItem == this.bliGPS)
                    RaiseOnGPSEvent();
            }
            catch (Exception ex)
            {
                ClientExceptionUtils.Process("Ошибка в методе ViewDisconnected.mainMenu_MenuItemClick", ex);
            }
        }

        /// <summary>
        /// Uses the same null check as the other events, kept in a separate method.
        /// </summary>
        private void RaiseOnGPSEvent()
        {
            if (this.onGPS != null)
                this.onGPS(this, EventArgs.Empty);
        }

        private void ShowAbout()
        {
            MessageForm.ShowDlg(this, string.Format("{0}\n{1}: {2}", GlobalTypesWM.VE.ProductVersion, ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_VER), GlobalTypesWM.VE.ProductVersion));
        }

        /// <summary>
        /// The menu always fills the client area. A stored layout is kept as it is. Otherwise
        /// landscape gets 2 columns by 3 rows, and portrait or square gets 1 column by 5 rows.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                // Bounds are set before the grid and before ProcessMenuItemsLayout, so the items
                // are laid out for the new size.
                this.mainMenu.Top = this.ClientRectangle.Top;
                this.mainMenu.Left = this.ClientRectangle.Left;
                this.mainMenu.Height = this.ClientRectangle.Height;
                this.mainMenu.Width = this.ClientRectangle.Width;

                if (!this.mainMenu.IsStoreLayout())
                {
                    // A 320×240 screen, for example, is landscape and gets a 2×3 grid, giving six
                    // cells for five items; a 240×320 screen gets one column of five.
                    if (this.Width > this.Height)
                    {
                        this.mainMenu.Columns = 2;
                        this.mainMenu.Rows = 3;
                    }
                    else
                    {
                        this.mainMenu.Columns = 1;
                        this.mainMenu.Rows = 5;
                    }
                }

                // Lays the items out from the bounds and grid set above, which is why it comes
                // last.
                this.mainMenu.ProcessMenuItemsLayout();

                base.OnResize(e);
            }
            catch (Exception ex)
            {
                // A failure here is reported and swallowed, so base.OnResize is skipped for that
                // resize.
                GlobalTypesWM.ExceptionUtils.Process("Ошибка в методе ViewDisconnected.OnResize", ex);
            }
        }


        #endregion
    }
}
