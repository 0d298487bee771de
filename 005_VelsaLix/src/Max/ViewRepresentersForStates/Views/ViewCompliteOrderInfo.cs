/*
 * Shows the order completion screen as a non-selectable owner-drawn list of borderless text and
 * indicator rows, with a caption and command buttons taken from a CompliteOrderInfoViewDescriptor.
 * Rows appear in the order the Add*Line methods are called, and ResetContent empties the list so
 * it can be refilled. The remove-margin button is kept in two inherited collections, extraCommands
 * and Commands. AddRemoveMarginCommand and DeleteRemoveMarginCommand each change both collections
 * so they stay in step.
 */
namespace Max.ViewRepresentersForStates.Views
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using Max.Controls;
    using ClientTypesWM.BaseControls;
    using TaxiGlobalTypes.Terminals;
    using ClientTypesWM;


    public class ViewCompliteOrderInfo : CustomizingForm, ICompliteOrderInfoView
    {
        /// <summary>
        /// The list offset is the negated screen Y of the client origin: if the client area starts
        /// 26 pixels below the top of the screen, the list receives -26. Every later cast of
        /// ContainerElement to OwnerDrawList depends on this constructor supplying that list.
        /// </summary>
        public ViewCompliteOrderInfo()
            : base(string.Empty, null, null, new OwnerDrawList(-1 * Program.clientPointConverter.PointToScreen(new Point(0, 0)).Y))
        {
            ((OwnerDrawList)ContainerElement).AllowSelection = false;
        }

        public void AddTextLine(string text)
        {
            List<OwnerDrawListItem> itemList = ((OwnerDrawList)ContainerElement).Items;
            itemList.Add(new OwnerDrawListItem(text) { HideBorder = true });
        }

        public void AddIndicatorLine(int value)
        {
            List<OwnerDrawListItem> itemList = ((OwnerDrawList)ContainerElement).Items;
            // The indicator starts in the Inactiv state with an empty caption and unit, and it
            // receives the list's own Items collection as its third argument.
            itemList.Add(new OwnerDrawListItem_Indicator(
                string.Empty,
                new VelsaLix.Terminals.TerminalCounterItemInfo(string.Empty, value, string.Empty, VelsaLix.Terminals.IndicatorInitialStateType.Inactiv)
                {
                    Type = VelsaLix.Terminals.TerminalCounterItemInfoType.Indicator
                },
                ((OwnerDrawList)ContainerElement).Items)
                {
                    HideBorder = true 
                });
        }

        public void ResetContent()
        {
            ((OwnerDrawList)ContainerElement).Items.Clear();
        }

        public void SetCompliteInfoOrderParams(CompliteOrderInfoViewDescriptor viewDescriptor)
        {
            Caption = viewDescriptor.Caption;
            AddButtonTexts(viewDescriptor.ButtonText);
            // Left and right button codes are merged into one list before being handed to
            // AddCommands.
            AddCommands(CombineLeftAndRightCommands(viewDescriptor.LeftButtons, viewDescriptor.RightButtons));
        }

        /// <summary>
        ///  Добавляет кнопку удаления наценки.
        /// </summary>
        public void AddRemoveMarginCommand()
        {
            // Presence is decided from extraCommands alone; Commands is not searched.
            bool isCommnadInUse = false;        // задана ли уже кнопка
            // поиск кнопки
            foreach (CommandItem command in extraCommands)
            {
                if (command.IdAsInt == (int)TerminalCommandCodes.CMD_RemoveMargins)
                {
                    isCommnadInUse = true;
                    break;
                }
            }

            if (!isCommnadInUse)
            {
                // With more than one button, the new one goes just before the last, so [A, B, C]
                // becomes [A, B, RemoveMargins, C] and the last button keeps its place. With zero
                // or one button it is appended, so [A] becomes [A, RemoveMargins].
                if (extraCommands.Count > 1)
                {
                    extraCommands.Insert(extraCommands.Count - 1, new ButtonsListItem(((int)TaxiGlobalTypes.Terminals.TerminalCommandCodes.CMD_RemoveMargins).ToString(),
                        GetCommandText(TaxiGlobalTypes.Terminals.TerminalCommandCodes.CMD_RemoveMargins, TaxiGlobalTypes.Terminals.TerminalCommandCodesToStr.ToStringWM(TaxiGlobalTypes.Terminals.TerminalCommandCodes.CMD_RemoveMargins))));
                }
                else
                {
                    extraCommands.Add(new ButtonsListItem(((int)TaxiGlobalTypes.Terminals.TerminalCommandCodes.CMD_RemoveMargins).ToString(),
                        GetCommandText(TaxiGlobalTypes.Terminals.TerminalCommandCodes.CMD_RemoveMargins, TaxiGlobalTypes.Terminals.TerminalCommandCodesToStr.ToStringWM(TaxiGlobalTypes.Terminals.TerminalCommandCodes.CMD_RemoveMargins))));
                }
                // The same command is also registered in Commands with the same text, so both
                // collections gain one entry per call.
                Commands.Add(new CommandItem((int)TaxiGlobalTypes.Terminals.TerminalCommandCodes.CMD_RemoveMargins,
                    GetCommandText(TaxiGlobalTypes.Terminals.TerminalCommandCodes.CMD_RemoveMargins, TaxiGlobalTypes.Terminals.TerminalCommandCodesToStr.ToStringWM(TaxiGlobalTypes.Terminals.TerminalCommandCodes.CMD_RemoveMargins))));
            }
        }


        /// <summary>
        ///  Удаляет кнопку удаления наценки.
        /// </summary>
        public void DeleteRemoveMarginCommand()
        {
            // Holds the first matching button, which is the only one removed from extraCommands.
            ButtonsListItem foundedElement = null;
            // поиск кнопки
            foreach (ButtonsListItem command in extraCommands)
            {
                if (command.IdAsInt == (int)TerminalCommandCodes.CMD_RemoveMargins)
                {
                    foundedElement = command;
                    break;
                }
            }

            // удаление из списка кнопок с таксометра
            if (foundedElement != null)
            {
                extraCommands.Remove(foundedElement);
            }


            // удаление из списка кнопок boss-а
            for (int i = 0; i < Commands.Count; i++)
            {
                // At most one matching entry is removed from Commands, whether or not
                // extraCommands held one. The loop breaks right after RemoveAt, so it never walks
                // the shifted indices.
                if (Commands[i].IdAsInt == (int)TerminalCommandCodes.CMD_RemoveMargins)
                {
                    Commands.RemoveAt(i);
                    break;
                }
            }
        }

    }
}
