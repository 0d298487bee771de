/*
 * Base for a form whose whole client area is one ButtonsList built from the given buttons. Without
 * a stored layout the list gets one column of five rows; otherwise its stored layout is kept.
 * Style is applied before the list joins the canvas, button clicks go to the abstract
 * MenuItemClick, and OnResize stretches the list over the client rectangle before the base
 * handling.
 */
using System;
using System.Collections.Generic;
using ClientTypesWM.BaseControls;
using ClientTypesWM.UI.ColorSchemes;
using GlobalTypesWM.Options;
using GlobalTypes;

namespace ClientTypesWM.Forms
{
    public abstract class ButtonsBasedForm : TerminalBaseForm
    {
        protected ButtonsList menuList;

        protected ButtonsBasedForm(int idButtonsList, TerminalOptions terminalOptions, List<ButtonsListItem> buttons)
        {
            TestParams.ArgNotNull(buttons);

            menuList = new ButtonsList(idButtonsList, terminalOptions, buttons);

            if (!menuList.IsStoreLayout())
            {
                menuList.Columns = 1;
                menuList.Rows = 5;
            }

            menuList.MenuItemClick += new OnMenuItemClickDelegate(MenuItemClick);

            StyleProvider.Instance.ApplyStyle(menuList);
            Canvas.Children.Add(menuList);
        }

        protected abstract void MenuItemClick(ButtonsListItem menuItem);

        protected override void OnResize(EventArgs e)
        {
            menuList.Top = ClientRectangle.Top;
            menuList.Left = ClientRectangle.Left;
            menuList.Height = ClientRectangle.Height;
            menuList.Width = ClientRectangle.Width;
            base.OnResize(e);
        }
    }
}
