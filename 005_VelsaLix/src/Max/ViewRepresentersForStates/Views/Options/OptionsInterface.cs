/*
 * Provides the settings page where the user picks four font sizes: title, list content, buttons
 * and menu. FillListItems creates one progress-value item per size, each limited to 9 to 30 points
 * in steps of 1, and hooks its change event. When a value changes, the item redraws itself in the
 * new size, and the menu size is also applied to this page's menu. The public properties read and
 * write the same items, so they are usable only after FillListItems has run.
 */
using System;
using System.Collections.Generic;
using ClientTypesWM.BaseControls;
using ClientTypesWM;
using Max.Resources;
using TaxiGlobalTypes.DriverTerminals;
using GlobalTypesWM.Options;
using System.Drawing;

namespace Max.ViewRepresentersForStates.Views.Options
{
    public class OptionsInterface : OptionsPart, IOptionsInterface
    {
        #region properties

        /// <summary>
        /// Setting a different value updates the item and rebuilds the menu font at the new size,
        /// keeping its current name and style; an equal value changes nothing.
        /// </summary>
        public int MenuFontSize
        {
            get
            {
                return this.menuFontSize.Value;
            }
            set
            {
                if (this.menuFontSize.Value != value)
                {
                    this.menuFontSize.Value = value;
                    this.Menu.Font = new Font(this.Menu.Font.Name, this.menuFontSize.Value, this.Menu.Font.Style);
                }
            }
        }

        /// <summary>
        /// On a change, the item's own font is rebuilt from the list font's name and style at the
        /// new size, so the row previews the chosen size.
        /// </summary>
        public int TitleFontSize 
        {
            get
            {
                return this.titleFontSize.Value;
            }
            set
            {
                if (this.titleFontSize.Value != value)
                {
                    this.titleFontSize.Value = value;
                    this.titleFontSize.Font = new Font(this.List.ListFont.Name, this.titleFontSize.Value, this.List.ListFont.Style); 
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as TitleFontSize, applied to the content-size item.
        /// </summary>
        public int ListFontSize 
        {
            get
            {
                return this.listFontSize.Value;
            }
            set
            {
                if (this.listFontSize.Value != value)
                {
                    this.listFontSize.Value = value;
                    this.listFontSize.Font = new Font(this.List.ListFont.Name, this.listFontSize.Value, this.List.ListFont.Style); 
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for the button-size item, which is held in the buttonsFont
        /// field.
        /// </summary>
        public int ButtonsFontSize 
        {
            get
            {
                return this.buttonsFont.Value;
            }
            set
            {
                if (this.buttonsFont.Value != value)
                {
                    this.buttonsFont.Value = value;
                    this.buttonsFont.Font = new Font(this.List.ListFont.Name, this.buttonsFont.Value, this.List.ListFont.Style);
                }
            }
        }

        #endregion

        #region members

        /// <summary>
        /// List ids are 0 to 3 as strings, and the menu id relies on the int default of 0. The
        /// order in which the items appear is set by FillListItems, not by these ids.
        /// </summary>
        private int listIdMenuFontSize;
        private OwnerDrawListItem_ProgressValue menuFontSize;

        private int listIdTitleFontSize = 1;
        private OwnerDrawListItem_ProgressValue titleFontSize;

        private int listIdListFontSize = 2;
        private OwnerDrawListItem_ProgressValue listFontSize;

        private int listIdButtonFontSize = 3;
        private OwnerDrawListItem_ProgressValue buttonsFont;

        #endregion

        #region ctor s

        public OptionsInterface()
        {
            this.Menu.DisableGlobalSizeChange = true;
        }

        #endregion

        #region OptionsPart abstract

        /// <summary>
        /// Items are added in display order title, content, button, menu, which differs from their
        /// id order. Convert.ToInt32 of 9f and 30f gives 9 and 30, so each slider covers 22 sizes.
        /// </summary>
        protected override void FillListItems(OwnerDrawList list)
        {
            //---Заголовок
            this.titleFontSize = new OwnerDrawListItem_ProgressValue(this.listIdTitleFontSize.ToString(),
                "Шрифт заголовка", Convert.ToInt32(9f), Convert.ToInt32(30f));
            // A Delta of 1 makes each step one point, for example from 9 to 10.
            this.titleFontSize.Delta = 1;
            this.titleFontSize.OnChanged += new EventHandler(titleFontSize_OnChanged);
            list.Items.Add(this.titleFontSize);

            //---Элемент списка
            this.listFontSize = new OwnerDrawListItem_ProgressValue(this.listIdListFontSize.ToString(),
                "Шрифт содержимого", Convert.ToInt32(9f), Convert.ToInt32(30f));
            this.listFontSize.Delta = 1;
            this.listFontSize.OnChanged += new EventHandler(listFontSize_OnChanged);
            list.Items.Add(this.listFontSize);

            //---Кнопка
            this.buttonsFont = new OwnerDrawListItem_ProgressValue(this.listIdButtonFontSize.ToString(), 
                "Шрифт кнопки", Convert.ToInt32(9f), Convert.ToInt32(30f));
            this.buttonsFont.Delta = 1;
            this.buttonsFont.OnChanged += new EventHandler(buttonsFont_OnChanged);
            list.Items.Add(this.buttonsFont);

            //---Меню
            this.menuFontSize = new OwnerDrawListItem_ProgressValue(this.listIdMenuFontSize.ToString(),
                 "Шрифт меню", Convert.ToInt32(9f), Convert.ToInt32(30f));
            this.menuFontSize.Delta = 1;
            this.menuFontSize.OnChanged += new EventHandler(menuFontSize_OnChanged);
            list.Items.Add(this.menuFontSize);
        }


        /// <summary>
        /// Rebuilding the font is followed by ResetMetrics so that the item is measured again at
        /// the new size.
        /// </summary>
        void buttonsFont_OnChanged(object sender, EventArgs e)
        {
            this.buttonsFont.Font = new Font(this.List.ListFont.Name, this.buttonsFont.Value, this.List.ListFont.Style);
            this.buttonsFont.ResetMetrics();
        }

        void listFontSize_OnChanged(object sender, EventArgs e)
        {
            this.listFontSize.Font = new Font(this.List.ListFont.Name, this.listFontSize.Value, this.List.ListFont.Style);
            this.listFontSize.ResetMetrics();
        }

        void titleFontSize_OnChanged(object sender, EventArgs e)
        {
            this.titleFontSize.Font = new Font(this.List.ListFont.Name, this.titleFontSize.Value, this.List.ListFont.Style);
            this.titleFontSize.ResetMetrics();
        }

        /// <summary>
        /// Besides resizing its own row, the menu item applies the size to the page menu while
        /// keeping the menu's own font name and style. Moving from 12 to 13, for example, gives the
        /// menu a 13-point font.
        /// </summary>
        void menuFontSize_OnChanged(object sender, EventArgs e)
        {
            this.menuFontSize.Font = new Font(this.List.ListFont.Name, this.menuFontSize.Value, this.List.ListFont.Style);
            this.menuFontSize.ResetMetrics();
            this.Menu.Font = new Font(this.Menu.Font.Name, this.menuFontSize.Value, this.Menu.Font.Style);
        }

        /// <summary>
        /// Clicks need no action: values change through the items themselves and arrive through
        /// their OnChanged handlers.
        /// </summary>
        protected override void OnClickListItem(OwnerDrawListItem selectedItem)
        {

        }
        #endregion
    }
}
