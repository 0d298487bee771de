/*
 * The connected-state working menu: a grid of buttons, each mapped to one terminal command. The
 * button list is built in GetContainerElement. Some buttons are always present, and four are
 * included only when the session does not hide their command. A click is turned into an
 * execute-command event with operation id 0, and errors are reported rather than rethrown. While
 * the stored layout is not used, the grid switches between 4×3 in landscape and 2×5 in portrait on
 * each resize.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GlobalTypes;
using ClientTypesWM;
using Max.Client;
using Max.Communications;
using Max.Controls;
using ClientTypesWM.BaseControls;
using static ClientTypesWM.Constants;
using ClientTypesWM.Forms;
using VelsaLix.Terminals;
using TaxiGlobalTypes.Terminals;
using TaxiGlobalTypes.DriverTerminals;
using Max.Resources;
using GlobalTypesWM;

namespace Max.ViewRepresentersForStates.Views
{
    public class ViewConnected : TerminalContainerForm, IConnectedClientView
    {
        /// <summary>
        /// Assigned in GetContainerElement and used by the constructor and OnResize, so it must be
        /// set before either runs.
        /// </summary>
        ButtonsList menu;

        /// <summary>
        /// Each item's key is the numeric command code written as a string, and its text comes from
        /// the resource storage.
        /// </summary>
        ButtonsListItem bliOnLine = new ButtonsListItem(((int)TerminalCommandCodes.CMD_OnLine).ToString(),
                                                        ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_CONNECTED_MENU_ONLINE));
        ButtonsListItem bliAreas = new ButtonsListItem(((int)TerminalCommandCodes.CMD_AreasInfo).ToString(),
                                                       ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_CONNECTED_MENU_AREAS));
        ButtonsListItem bliPrettyAreas = new ButtonsListItem(((int)TerminalCommandCodes.CMD_PrettyAreasInfo).ToString(),
                                                             ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_CONNECTED_MENU_PRETTY_AREAS));
        ButtonsListItem bliBalance = new ButtonsListItem(((int)TerminalCommandCodes.CMD_ASK_BALANCE).ToString(),
                                                         ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_BALANCE));
        ButtonsListItem bliQiwi = new ButtonsListItem(((int)TerminalCommandCodes.CMD_Qiwi).ToString(),
                                                                     ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_QIWI));

        ButtonsListItem bliAskCall = new ButtonsListItem(((int)TerminalCommandCodes.CMD_ASK_CALL).ToString(),
                                                         ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_ASK_CALL));
        /// <summary>
        /// The label resource id is computed as the command-name offset plus the integer code of
        /// CMD_Properties, converted through short into a resource id.
        /// </summary>
        ButtonsListItem bliProperties = new ButtonsListItem(((int)TerminalCommandCodes.CMD_LastBalnceOperations).ToString(),
                                                             ResourceStorage.GetString((TerminalResourceItemIds)(short)(TerminalResourceItemIdUtils.TX_ID_STR_COMMAND_NAME__OFFSET + (int)TerminalCommandCodes.CMD_Properties)));
        ButtonsListItem bliMessage = new ButtonsListItem(((int)TerminalCommandCodes.SPECIAL_COMMAND_SEND_MSG).ToString(),
                                                             ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_MSG));
        ButtonsListItem bliNews = new ButtonsListItem(((int)TerminalCommandCodes.CMD_QueryNews).ToString(),
                                                             ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_NEWS));
        ButtonsListItem bliLastBalnceOperations = new ButtonsListItem(((int)TerminalCommandCodes.CMD_LastBalnceOperations).ToString(),
                                                              ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_BILLING));
        ButtonsListItem bliCakesForSale = new ButtonsListItem(((int)TerminalCommandCodes.CMD_CakesForSale).ToString(),
                                                              ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_TARIFFS));
        ButtonsListItem bliExit = new ButtonsListItem(((int)TerminalCommandCodes.CMD_Disconnected).ToString(),
                                                              ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_EXIT));

        public ViewConnected()
        {
            // The 2×5 default applies only when the list does not keep a stored layout. With a
            // stored layout, the saved grid is left untouched.
            if (!menu.IsStoreLayout())
            {
                menu.Columns = 2;
                menu.Rows = 5;
            }

            menu.MenuItemClick += mainMenu_MenuItemClick;

            // Hides the menu bar completely, so every command is reached through the button grid.
            MenuBar.Height = 0;
            MenuBar.Visible = false;

            Caption = "Рабочее меню";
        }

        /// <summary>
        /// Builds the buttons in a fixed order: OnLine, Areas, PrettyAreas, Balance, [Qiwi],
        /// [Properties], AskCall, Message, News, [LastBalnceOperations], [CakesForSale], Exit.
        /// Bracketed items appear only when SessionParams does not hide their command, so the list
        /// holds 8 to 12 items. Exit is always last.
        /// </summary>
        protected override UIElement GetContainerElement()
        {
            List<ButtonsListItem> buttons = new List<ButtonsListItem>() { 
                bliOnLine, bliAreas, bliPrettyAreas, bliBalance
            };

            if (!SessionParams.NeedHideCommand(TerminalCommandCodes.CMD_Qiwi))
            {
                buttons.Add(bliQiwi);
            }

            if (!SessionParams.NeedHideCommand(TerminalCommandCodes.CMD_Properties))
            {
                buttons.Add(bliProperties);
            }

            buttons.AddRange(new List<ButtonsListItem>() { bliAskCall, bliMessage, bliNews });

            if (!SessionParams.NeedHideCommand(TerminalCommandCodes.CMD_LastBalnceOperations))
            {
                buttons.Add(bliLastBalnceOperations);
            }

            if (!SessionParams.NeedHideCommand(TerminalCommandCodes.CMD_CakesForSale))
            {
                buttons.Add(bliCakesForSale);
            }

            buttons.Add(bliExit);

            // Replaces the menu field with a new list each time this runs. Handlers attached to an
            // earlier instance do not carry over.
            menu = new ButtonsList(5, Program.taxiClientController.Options, buttons);

            return menu;
        }

        /// <summary>
        /// Matches the clicked item by reference against the fields, so only these exact instances
        /// are recognised. An unknown item raises NotImplementedException, which the outer catch
        /// reports instead of letting it escape.
        /// </summary>
        void mainMenu_MenuItemClick(ButtonsListItem menuItem)
        {
            try
            {
                if (menuItem == bliAreas)
                {
                    RaiseExecuteCommandEvent(0, TerminalCommandCodes.CMD_AreasInfo);
                }
                else if (menuItem == bliAskCall)
                {
                    RaiseExecuteCommandEvent(0, TerminalCommandCodes.CMD_ASK_CALL);
                }
                else if (menuItem == bliBalance)
                {
                    RaiseExecuteCommandEvent(0, TerminalCommandCodes.CMD_ASK_BALANCE);
                }
                else if (menuItem == bliQiwi)
                {
                    RaiseExecuteCommandEvent(0, TerminalCommandCodes.CMD_Qiwi);
                }
                else if (menuItem == bliExit)
                {
                    // Exit has its own catch so that a failing disconnect command is reported and
                    // the view still asks to close. Failures of other commands only reach the
                    // outer handler.
                    try
                    {
                        RaiseExecuteCommandEvent(0, TerminalCommandCodes.CMD_Disconnected);
                    }
                    catch (Exception exc)
                    {
                        ExceptionUtils.Process("Ошибка при отключении от сервера", exc);
                        WantCloseView();
                    }
                }
                else if (menuItem == bliMessage)
                {
                    RaiseExecuteCommandEvent(0, TerminalCommandCodes.SPECIAL_COMMAND_SEND_MSG);
                }
                else if (menuItem == bliNews)
                {
                    RaiseExecuteCommandEvent(0, TerminalCommandCodes.CMD_QueryNews);
                }
                else if (menuItem == bliOnLine)
                {
                    RaiseExecuteCommandEvent(0, TerminalCommandCodes.CMD_OnLine);
                }
                else if (menuItem == bliPrettyAreas)
                {
                    RaiseExecuteCommandEvent(0, TerminalCommandCodes.CMD_PrettyAreasInfo);
                }
                else if (menuItem == bliLastBalnceOperations)
                {
                    RaiseExecuteCommandEvent(0, TerminalCommandCodes.CMD_LastBalnceOperations);
                }
                else if (menuItem == bliCakesForSale)
                {
                    RaiseExecuteCommandEvent(0, TerminalCommandCodes.CMD_CakesForSale);
                }
                else if (menuItem == bliProperties)
                {
                    RaiseExecuteCommandEvent(0, TerminalCommandCodes.CMD_Properties);
                }
                else
                {
                    throw new NotImplementedException(string.Format("Обработка данной команды не реализована: {0}", menuItem));
                }
            }
            catch (Exception exc)
            {
                ClientExceptionUtils.Process("Ошибка при обработке команды в главном меню", exc);
            }
        }

        /// <summary>
        /// Chooses the grid from the orientation when no stored layout applies. For example,
        /// ClientSize.Width 320 with Height 240 gives 4 columns and 3 rows, and 240 against 320
        /// gives 2 and 5. Equal width and height leave the grid as it is. The Columns check avoids
        /// resetting a grid that already matches. Items are laid out again on every resize before
        /// the base handler runs.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                if (!menu.IsStoreLayout())
                {
                    if (ClientSize.Width > this.Height && menu.Columns != 4)
                    {
                        menu.Columns = 4;
                        menu.Rows = 3;
                    }
                    else if (ClientSize.Width < this.Height && menu.Columns != 2)
                    {
                        menu.Columns = 2;
                        menu.Rows = 5;
                    }
                }

                menu.ProcessMenuItemsLayout();

                base.OnResize(e);
            }
            catch (Exception exc)
            {
                // Errors are reported and not rethrown, so a layout failure does not interrupt the
                // resize.
                ExceptionUtils.Process("Ошибка в методе ViewConnected.OnResize", exc);
            }
        }
    }
}
