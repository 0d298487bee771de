/*
 * Shows a scrollable grid of ButtonsListItem buttons laid out Rows by Columns, with overlay image
 * buttons for paging, closing and resizing the grid. ProcessMenuItemsLayout gives each item a cell
 * in list order. OnRender measures a text line height and draws only the items inside a window
 * moved by currentDrawOffset (in text lines) plus a live drag offset in pixels. A press marks an
 * item as pressed and starts a long-press timer; a drag scrolls, and the release commits the
 * scroll and raises MenuItemClick for the pressed item under the pointer. A long press shows the
 * tuning arrows; their confirm button stores Rows and Columns in TerminalOptions under keys built
 * from the list id, and RestoreCurrentLayout reads them back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using GlobalTypes;
using ClientTypesWM;
using ClientTypesWM.UI.ColorSchemes;

namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Контрол со списком кнопок/пунктов,прокручиваемых вверх и вниз
    /// </summary>
    public class ButtonsList : UIElement
    {
        /// <summary>
        /// Id used in the option keys "ButtonsLayout_&lt;id&gt;_Rows" and
        /// "ButtonsLayout_&lt;id&gt;_Cols"; nothing is saved or restored unless it is greater than
        /// zero.
        /// </summary>
        private int idButtonsList;
        /// <summary>
        /// When false, StartDownTimer does nothing, so a long press never shows the grid tuning
        /// buttons.
        /// </summary>
        private bool allowTuningList = true;
        /// <summary>
        /// Grid defaults; they also serve as the fallbacks passed to GetValue_Int32 when no layout
        /// is stored.
        /// </summary>
        private int rows = 3;
        private int columns = 2;
        /// <summary>
        /// Gap in pixels around and between cells; a row of n columns uses n + 1 gaps.
        /// </summary>
        private int distanceBetweenItems = 5;

        /// <summary>
        /// Chains to the full constructor with a new empty list, so items come later through
        /// SetMenuItems or AddMenuItem.
        /// </summary>
        public ButtonsList(int idButtonsList, GlobalTypesWM.Options.TerminalOptions terminalOptions )
            : this(idButtonsList, terminalOptions, new List<ButtonsListItem>())
        {
            UnselectOnMouseUp = true;
        }

        /// <summary>
        /// Создает экземпляр списка кнопок
        /// </summary>
        public ButtonsList(int idButtonsList, GlobalTypesWM.Options.TerminalOptions terminalOptions, List<ButtonsListItem> menuItems)
        {
            TestParams.ArgNotNull(menuItems);

            IdButtonsList = idButtonsList;
            TerminalOptions = terminalOptions;
            // Reads any stored Rows and Columns for this id before the items are attached.
            RestoreCurrentLayout();

            SetMenuItems(menuItems);
            // Font is assigned after SetMenuItems because the Font setter walks menuItems and
            // pushes the font to every item, including the ones just attached.
            Font = new Font(FontFamily.GenericSansSerif, StyleProvider.ButtonsFontSize, FontStyle.Regular);
            Background = Color.LightGreen;
            MouseDown += ButtonsList_MouseDown;
            MouseUp += ButtonsList_MouseUp;
            MouseMove += ButtonsList_MouseMove;
            // The eight overlay elements are created with Opacity 50; the five tuning ones start
            // hidden, and only tmLongPress_Tick shows them.
            moveUp = new ImageElement(Resources.Up);
            moveUp.Opacity = 50;
            moveDown = new ImageElement(Resources.Down);
            moveDown.Opacity = 50;
            close = new ImageElement(Resources.Close);
            close.Opacity = 50;
            btnMoreColumns = new ImageElement(Resources.LeftArrow);
            btnMoreColumns.Opacity = 50;
            btnMoreColumns.Visible = false;
            btnLessColumns = new ImageElement(Resources.RightArrow);
            btnLessColumns.Opacity = 50;
            btnLessColumns.Visible = false;
            btnMoreRows = new ImageElement(Resources.UpArrow);
            btnMoreRows.Opacity = 50;
            btnMoreRows.Visible = false;
            btnLessRows = new ImageElement(Resources.DownArrow);
            btnLessRows.Opacity = 50;
            btnLessRows.Visible = false;
            btnCheckBlack = new ImageElement(Resources.CheckBlack);
            btnCheckBlack.Opacity = 50;
            btnCheckBlack.Visible = false;

            // Overlays react on MouseDown; ButtonsList_MouseDown forwards a press to the first
            // visible overlay under the pointer, so these handlers run on press, not on release.
            moveUp.MouseDown += new MouseEventHandler(moveUp_MouseDown);
            moveDown.MouseDown += new MouseEventHandler(moveDown_MouseDown);
            close.MouseDown += new MouseEventHandler(close_MouseDown);
            btnMoreColumns.MouseDown += new MouseEventHandler(btnMoreColumns_MouseDown);
            btnLessColumns.MouseDown += new MouseEventHandler(btnLessColumns_MouseDown);
            btnMoreRows.MouseDown += new MouseEventHandler(btnMoreRows_MouseDown);
            btnLessRows.MouseDown += new MouseEventHandler(btnLessRows_MouseDown);
            btnCheckBlack.MouseDown += new MouseEventHandler(btnCheckBlack_MouseDown);
            UnselectOnMouseUp = true;
            KeyDown += new KeyEventHandler(ButtonsList_KeyDown);
        }

        /// <summary>
        /// Confirms tuning: hides the five tuning buttons and persists Rows and Columns. The arrows
        /// already applied their changes to the layout, but the values are stored only here.
        /// </summary>
        void btnCheckBlack_MouseDown(object sender, MouseEventArgs e)
        {
            StopDownTimer();
            btnLessColumns.Visible = false;
            btnMoreColumns.Visible = false;
            btnLessRows.Visible = false;
            btnMoreRows.Visible = false;
            btnCheckBlack.Visible = false;
            SaveCurrentLayout();

        }

        /// <summary>
        /// Ключ для сохранения/востановления состояния реестра
        /// </summary>
        int IdButtonsList
        {
            get { return idButtonsList; }
            set
            {
                if (idButtonsList != value)
                {
                    idButtonsList = value;
                }
            }
        }
        /// <summary>
        /// Объект сохранения/регестрирования
        /// </summary>
        public GlobalTypesWM.Options.TerminalOptions TerminalOptions
        {
            get; set;
        }

        /// <summary>
        /// Writes both grid sizes and flushes them with SaveOptions; does nothing without a
        /// positive id or a TerminalOptions object.
        /// </summary>
        private void SaveCurrentLayout()
        {
            if (IdButtonsList > 0 && TerminalOptions != null)
            {
                TerminalOptions.SetValue("ButtonsLayout_" + IdButtonsList + "_Rows", Rows);
                TerminalOptions.SetValue("ButtonsLayout_" + IdButtonsList + "_Cols", Columns);
                TerminalOptions.SaveOptions();
            }
        }

        /// <summary>
        /// Reads the stored sizes, falling back to the current values, then lays the items out
        /// again; skipped under the same conditions as SaveCurrentLayout.
        /// </summary>
        public void RestoreCurrentLayout()
        {
            if (IdButtonsList > 0 && TerminalOptions != null)
            {
                Rows = TerminalOptions.GetValue_Int32("ButtonsLayout_" + IdButtonsList + "_Rows", Rows);
                Columns = TerminalOptions.GetValue_Int32("ButtonsLayout_" + IdButtonsList + "_Cols", Columns);
                ProcessMenuItemsLayout();
            }
        }

        /// <summary>
        /// True only when a positive rows value is stored for this id; the default of -1 stands for
        /// nothing stored.
        /// </summary>
        public bool IsStoreLayout()
        {
            return IdButtonsList > 0 && TerminalOptions != null &&
                    TerminalOptions.GetValue_Int32("ButtonsLayout_" + IdButtonsList + "_Rows", -1) > 0;
        }

        /// <summary>
        /// The arrows keep Rows between 2 and 10; the Rows setter itself applies no limit.
        /// </summary>
        void btnLessRows_MouseDown(object sender, MouseEventArgs e)
        {
            Rows = Math.Max(2, Rows - 1);
            ProcessMenuItemsLayout();
        }

        void btnMoreRows_MouseDown(object sender, MouseEventArgs e)
        {
            Rows = Math.Min(10, Rows + 1);
            ProcessMenuItemsLayout();
        }

        /// <summary>
        /// The arrows keep Columns between 1 and 10.
        /// </summary>
        void btnLessColumns_MouseDown(object sender, MouseEventArgs e)
        {
            Columns = Math.Max(1, Columns - 1);
            ProcessMenuItemsLayout();
        }

        void btnMoreColumns_MouseDown(object sender, MouseEventArgs e)
        {
            Columns = Math.Min(10, Columns + 1);
            ProcessMenuItemsLayout();
        }

        /// <summary>
        /// Указывает, нужно ли убирать выделение с кнопки по отпусканию мыши
        /// </summary>
        public bool UnselectOnMouseUp
        {
            get; set;
        }

        #region Generic Properties

        #region CloseButtonVisible
        /// <summary>
        /// Backing flag read by OnRender. The getter reports the close element's actual visibility,
        /// which OnRender recomputes from this flag, the scroll arrows and AllowForceClosing.
        /// Setting the flag clears close's rectangle so the next render positions it again.
        /// </summary>
        private bool closeButtonVisible;
        /// <summary>
        /// Устанавливает видимость кнопки закрытия формы
        /// </summary>
        public bool CloseButtonVisible
        {
            get
            {
                return close.Visible;
            }
            set
            {
                if (closeButtonVisible != value)
                {
                    closeButtonVisible = value;
                    close.ClearRectangle();
                }
            }
        }
        #endregion

        #region AllowForceClosing
        /// <summary>
        /// When true, OnRender shows the close button even without scroll arrows and even when
        /// CloseButtonVisible is false.
        /// </summary>
        private bool allowForceClosing;
        /// <summary>
        /// Разрешает показ кнопки закрытия независимо от прокрутки
        /// </summary>
        public bool AllowForceClosing
        {
            get
            {
                return allowForceClosing;
            }
            set
            {
                if (allowForceClosing != value)
                {
                    allowForceClosing = value;                   
                }
            }
        }
        #endregion

        /// <summary>
        /// Items in display order: index i goes to row i / Columns and column i % Columns. The
        /// field holds the list instance passed to SetMenuItems itself.
        /// </summary>
        List<ButtonsListItem> menuItems;

        /// <summary>
        /// Raises OnCloseClick with null event args.
        /// </summary>
        void close_MouseDown(object sender, MouseEventArgs e)
        {
            if (OnCloseClick != null)
                OnCloseClick(this, null);
        }

        public event EventHandler OnCloseClick;

        #endregion

        #region ButtonsList Members
        /// <summary>
        /// Re-creates the font, recolors every item from the style provider and sets each item's
        /// BorderPen and TextBrush to null.
        /// </summary>
        public override void AppyColorScheme(StyleProvider styleProvider)
        {
            base.AppyColorScheme(styleProvider);

            Font = new Font(FontFamily.GenericSansSerif, StyleProvider.ButtonsFontSize, FontStyle.Regular);

            foreach (ButtonsListItem item in MenuItems)
            {
                item.Foreground = styleProvider.Foreground;
                item.Background = styleProvider.Background;
                item.BorderPen = null;
                item.TextBrush = null;
            }
        }

        /// <summary>
        /// Up/PageUp and Down/PageDown both page by one screen of text lines. Right does nothing,
        /// and every key, handled or not, triggers a repaint.
        /// </summary>
        void ButtonsList_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Down:
                case Keys.PageDown:
                    Move(MoveDirection.Down);
                    break;
                case Keys.Up:
                case Keys.PageUp:
                    Move(MoveDirection.Up);
                    break;
                case Keys.Right:
                    break;
            }
            OnInvalidate();
        }

        /// <summary>
        /// The arrow overlays page exactly like the keys; the repaint comes from
        /// ButtonsList_MouseDown after it forwards the press.
        /// </summary>
        void moveDown_MouseDown(object sender, MouseEventArgs e)
        {
            Move(MoveDirection.Down);
        }

        void moveUp_MouseDown(object sender, MouseEventArgs e)
        {
            Move(MoveDirection.Up);
        }

        Font font;
        /// <summary>
        /// Setting a different font pushes it to every item and repaints; OnRender measures the
        /// text line height used for scrolling again from this font.
        /// </summary>
        public Font Font
        {
            get { return font; }
            set
            {
                if (font != value)
                {
                    font = value;
                    foreach (var item in menuItems)
                        item.Font = font;

                    OnInvalidate();
                }

            }
        }

        /// <summary>
        /// Drag scrolling. Both points are in content coordinates (pointer Y plus currentDrawOffset
        /// * oneTextLineHeight). currentDrawOffset does not change during a drag, so their
        /// difference is the raw pointer travel.
        /// </summary>
        void ButtonsList_MouseMove(object sender, MouseEventArgs e)
        {
            if (oneTextLineHeight == 0)
                return;

            try
            {
                if (mouseIsDown)
                {
                    Point currentPoint = new Point(e.X, e.Y + currentDrawOffset * oneTextLineHeight);

                    // Whole text lines dragged, truncated toward zero: with a 16 px line, a 40 px
                    // drag down gives 2 and a 40 px drag up gives -2.
                    int delta = oneTextLineHeight == 0 ? 0 : Convert.ToInt32((currentPoint.Y - mouseDownPoint.Y) / oneTextLineHeight);

                    if (Math.Abs(currentPoint.Y - mouseDownPoint.Y) > 0)
                    {
                        // More than 10 px of travel on either axis cancels the long press, so a
                        // drag never opens tuning mode.
                        if (Math.Abs(currentPoint.Y - mouseDownPoint.Y) > 10 || Math.Abs(currentPoint.X - mouseDownPoint.X) > 10)
                        {
                            StopDownTimer();
                        }

                        // The pixel drag is accepted only while the resulting line offset stays
                        // between 0 and the last full screen; otherwise movingDelta keeps its
                        // previous value. A drag down gives a negative movingDelta, which scrolls
                        // toward the top.
                        if (currentDrawOffset - delta >= 0 &&
                            oneTextLineHeight != 0 && currentDrawOffset + TotalTextLinesOnScreen - delta <= (this.totalItemsHeight / oneTextLineHeight))
                        {
                            movingDelta = -1 * Convert.ToInt32(currentPoint.Y - mouseDownPoint.Y);
                        }
                        // After at least one full line of drag, pressed items are released so the
                        // coming release does not count as a click.
                        if (Math.Abs(delta) > 0 && UnselectOnMouseUp)
                            foreach (ButtonsListItem item in MenuItems)
                            {
                                item.IsPressed = false;
                            }
                        OnInvalidate();
                    }
                }

            }
            catch (Exception ex)
            {
                ClientExceptionUtils.Process("Ошибка в процессе отработки движения указателя", ex);
            }
        }


        /// <summary>
        /// Release handling. The outer finally clears mouseIsDown in every case, including the
        /// tuning-mode return and exceptions.
        /// </summary>
        void ButtonsList_MouseUp(object sender, MouseEventArgs e)
        {

            try
            {

                try
                {

                    StopDownTimer();

                    // While tuning mode is shown, a release neither commits a drag nor clicks an
                    // item; the tuning buttons act on press.
                    if (btnCheckBlack.Visible)
                        return;

                    Point mouseUpPoint = Point.Empty;

                    // Converts the drag into whole lines before movingDelta is reset. MovingDelta
                    // is still non-zero here only because mouseIsDown is cleared last. Example: a
                    // 16 px line and a movingDelta of -40 give -2, so the offset drops by two
                    // lines and the remaining 8 px are discarded.
                    currentDrawOffset = currentDrawOffset + (oneTextLineHeight == 0 ? 0 : Convert.ToInt32(MovingDelta / oneTextLineHeight));
                    movingDelta = 0;
                    try
                    {
                        var currentPoint = new Point(e.X, e.Y);

                        // Overlays are hit-tested in the same order as on press; a release on a
                        // visible overlay goes to that overlay and no item is clicked.
                        if (moveUp.Visible)
                            if (moveUp.Rectangle.Contains(currentPoint))
                            {
                                moveUp.OnMouseUp(e);
                                return;
                            }

                        if (moveDown.Visible)
                            if (moveDown.Rectangle.Contains(currentPoint))
                            {
                                moveDown.OnMouseUp(e);
                                return;
                            }

                        if (close.Visible)
                            if (close.Rectangle.Contains(currentPoint))
                            {
                                close.OnMouseUp(e);
                                return;
                            }

                        if (btnMoreColumns.Visible)
                            if (btnMoreColumns.Rectangle.Contains(currentPoint))
                            {
                                btnMoreColumns.OnMouseUp(e);
                                return;
                            }

                        if (btnLessColumns.Visible)
                            if (btnLessColumns.Rectangle.Contains(currentPoint))
                            {
                                btnLessColumns.OnMouseUp(e);
                                return;
                            }

                        if (btnMoreRows.Visible)
                            if (btnMoreRows.Rectangle.Contains(currentPoint))
                            {
                                btnMoreRows.OnMouseUp(e);
                                return;
                            }

                        if (btnLessRows.Visible)
                            if (btnLessRows.Rectangle.Contains(currentPoint))
                            {
                                btnLessRows.OnMouseUp(e);
                                return;
                            }

                        if (btnCheckBlack.Visible)
                            if (btnCheckBlack.Rectangle.Contains(currentPoint))
                            {
                                btnCheckBlack.OnMouseUp(e);
                                return;
                            }


                        // A release outside the control clicks nothing.
                        if (!base.Rectangle.Contains(new Point(e.X, e.Y)))
                        {
                            return;
                        }


                        // Converted to content coordinates like mouseDownPoint. An item clicks
                        // only if it contains the point and is still pressed, so a drag that
                        // released the items produces no click.
                        mouseUpPoint = new Point(e.X, e.Y + currentDrawOffset * oneTextLineHeight);
                        foreach (ButtonsListItem mi in menuItems)
                        {
                            if (mi.Rectangle.Contains(mouseUpPoint) && mi.IsPressed)
                            {
                                OnMenuItemClick(mi);
                            }
                        }
                    }
                    finally
                    {
                        // With UnselectOnMouseUp, every item is released. Otherwise the first item
                        // containing mouseUpPoint keeps its state and all others are released; if
                        // no item contains it, the states stay as they are. mouseUpPoint is still
                        // Point.Empty when handling returned before setting it.
                        foreach (ButtonsListItem mi in menuItems)
                        {
                            if (UnselectOnMouseUp)
                                mi.IsPressed = false;
                            else if (mi.Rectangle.Contains(mouseUpPoint))
                            {
                                foreach (ButtonsListItem mi2 in menuItems)
                                    if (mi2 != mi)
                                        mi2.IsPressed = false;
                                break;
                            }
                        }
                        OnInvalidate();
                    }
                }
                catch (Exception ex)
                {
                    ClientExceptionUtils.Process("Ошибка в процессе отработки отпускания кнопки мыши", ex);
                }


            }
            finally
            {
                mouseIsDown = false;
            }
        }

        /// <summary>
        /// True from a press on the item area until the next release; MovingDelta reads zero while
        /// it is false.
        /// </summary>
        bool mouseIsDown = false;
        /// <summary>
        /// Press point in content coordinates; MouseMove measures drag distance from it.
        /// </summary>
        Point mouseDownPoint;
        int CurrentDrawOffsetOnMouseDown;
        /// <summary>
        /// Press handling. A visible overlay under the pointer takes the press first, with null
        /// args, and the method returns without starting a drag or the long-press timer.
        /// </summary>
        void ButtonsList_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {

                // Local point in pointer coordinates, used for the overlay checks; it shadows the
                // field, which is set below in content coordinates.
                Point mouseDownPoint = new Point(e.X, e.Y);

                if (moveUp.Visible)
                    if (moveUp.Rectangle.Contains(mouseDownPoint))
                    {
                        moveUp.OnMouseDown(null);
                        OnInvalidate();
                        return;
                    }

                if (moveDown.Visible)
                    if (moveDown.Rectangle.Contains(mouseDownPoint))
                    {
                        moveDown.OnMouseDown(null);
                        OnInvalidate();
                        return;
                    }

                if (close.Visible)
                    if (close.Rectangle.Contains(mouseDownPoint))
                    {
                        close.OnMouseDown(null);
                        OnInvalidate();
                        return;
                    }

                if (btnMoreColumns.Visible)
                    if (btnMoreColumns.Rectangle.Contains(mouseDownPoint))
                    {
                        btnMoreColumns.OnMouseDown(null);
                        OnInvalidate();
                        return;
                    }

                if (btnLessColumns.Visible)
                    if (btnLessColumns.Rectangle.Contains(mouseDownPoint))
                    {
                        btnLessColumns.OnMouseDown(null);
                        OnInvalidate();
                        return;
                    }

                if (btnMoreRows.Visible)
                    if (btnMoreRows.Rectangle.Contains(mouseDownPoint))
                    {
                        btnMoreRows.OnMouseDown(null);
                        OnInvalidate();
                        return;
                    }

                if (btnLessRows.Visible)
                    if (btnLessRows.Rectangle.Contains(mouseDownPoint))
                    {
                        btnLessRows.OnMouseDown(null);
                        OnInvalidate();
                        return;
                    }

                if (btnCheckBlack.Visible)
                    if (btnCheckBlack.Rectangle.Contains(mouseDownPoint))
                    {
                        btnCheckBlack.OnMouseDown(null);
                        OnInvalidate();
                        return;
                    }


                this.mouseDownPoint = new Point(e.X, e.Y + currentDrawOffset * oneTextLineHeight);

                mouseIsDown = true;

                CurrentDrawOffsetOnMouseDown = currentDrawOffset;
                movingDelta = 0;

                // The first item containing the point becomes the only pressed item; a press that
                // hits no item leaves the existing pressed states unchanged.
                foreach (ButtonsListItem mi in menuItems)
                {
                    if (mi.Rectangle.Contains(this.mouseDownPoint))
                    {
                        mi.IsPressed = true;
                        foreach (ButtonsListItem mi2 in MenuItems)
                        {
                            mi2.IsPressed = mi2 == mi;
                        }
                        break;
                    }
                }

                // Started on every press on the item area, so holding still for the interval opens
                // tuning mode.
                StartDownTimer();

                OnInvalidate();
            }
            catch (Exception ex)
            {
                ClientExceptionUtils.Process("Ошибка в процессе отработки нажатия мыши", ex);
            }
        }

        public bool AllowTuningList
        {
            get { return allowTuningList; }
            set
            {
                if (allowTuningList != value)
                {
                    allowTuningList = value;
                }
            }
        }

        /// <summary>
        /// Disposes any running long-press timer and starts a new one with a 2000 ms interval; does
        /// nothing when AllowTuningList is false.
        /// </summary>
        public void StartDownTimer()
        {
            if (!AllowTuningList)
                return;
            if (tmLongPress != null)
                tmLongPress.Dispose();
            tmLongPress = new Timer();
            tmLongPress.Interval = 2000;
            tmLongPress.Tick += new EventHandler(tmLongPress_Tick);
            tmLongPress.Enabled = true;
        }

        /// <summary>
        /// Disposing the timer stops further ticks, so tuning mode opens once per press. Shows the
        /// five tuning overlays and calls Reset on each.
        /// </summary>
        void tmLongPress_Tick(object sender, EventArgs e)
        {
            if (tmLongPress != null)
                tmLongPress.Dispose();
            btnLessColumns.Visible = true;
            btnLessColumns.Reset();
            btnMoreColumns.Visible = true;
            btnMoreColumns.Reset();
            btnLessRows.Visible = true;
            btnLessRows.Reset();
            btnMoreRows.Visible = true;
            btnMoreRows.Reset();
            btnCheckBlack.Visible = true;
            btnCheckBlack.Reset();
        }

        /// <summary>
        /// Disposes the long-press timer and drops the reference. Called on release, on a drag
        /// beyond 10 px and when tuning is confirmed.
        /// </summary>
        public void StopDownTimer()
        {
            if (tmLongPress != null)
                tmLongPress.Dispose();
            tmLongPress = null;
        }

        Timer tmLongPress;

        /// <summary>
        /// Forwards a click raised by an item itself through the same MenuItemClick event that tap
        /// clicks use.
        /// </summary>
        void mi_MenuItemClick(ButtonsListItem menuItem)
        {
            OnMenuItemClick(menuItem);
        }

        public List<ButtonsListItem> MenuItems
        {
            get { return menuItems; }
        }



        /// <summary>
        /// The getter returns every pressed item in list order. The setter only presses the given
        /// items that belong to MenuItems, does not release items that are already pressed and
        /// ignores null.
        /// </summary>
        public List<IViewListElement> SelectedItems { get {

            var retResult = new List<IViewListElement>();
            foreach (ButtonsListItem item in MenuItems)
            {
                if (item.IsPressed)
                    retResult.Add(item);
            }

            return retResult;
            
        } set {
            if (value != null)
                foreach (IViewListElement item in value)
                    if (MenuItems != null && item is ButtonsListItem && MenuItems.Contains((ButtonsListItem)item))
                        ((ButtonsListItem)item).IsPressed = true;
            
        } }

        /// <summary>
        /// Detaches from and clears the previous list, then adopts the given list object. It sets
        /// each item's colors, font and click subscription, then sorts the list in place with
        /// ButtonsListItemComparerById, which decides each item's grid cell. Positions are not
        /// assigned here; ProcessMenuItemsLayout does that on its next run.
        /// </summary>
        public void SetMenuItems(List<ButtonsListItem> menuItems)
        {
            TestParams.ArgNotNull(menuItems);

            if (this.MenuItems != null)
            {
                foreach (ButtonsListItem menuItem in MenuItems)
                {
                    // Removing a newly created delegate works because delegates with the same
                    // target and method compare equal.
                    menuItem.MenuItemClick -= new OnMenuItemClickDelegate(mi_MenuItemClick);
                }
                MenuItems.Clear();
            }

            this.menuItems = menuItems;

            foreach (ButtonsListItem menuItem in menuItems)
            {
                menuItem.Foreground = Foreground;
                menuItem.Background = Background;
                menuItem.MenuItemClick += new OnMenuItemClickDelegate(mi_MenuItemClick);
                menuItem.Font = Font;
            }

            MenuItems.Sort(new ButtonsListItemComparerById());


            
            OnInvalidate();
        }

        /// <summary>
        /// Appends the item without sorting, layout or repaint; it gets its cell the next time
        /// ProcessMenuItemsLayout runs.
        /// </summary>
        public void AddMenuItem(ButtonsListItem button)
        {
            button.Foreground = Foreground;
            button.Background = Background;
            button.MenuItemClick += mi_MenuItemClick;
            button.Font = Font;
            MenuItems.Add(button);
        }

        #region void OnMenuItemClick(int menuItemIndex)
        public event OnMenuItemClickDelegate MenuItemClick;

        void OnMenuItemClick(ButtonsListItem menuItem)
        {
            if (MenuItemClick != null)
                MenuItemClick(menuItem);
        }
        #endregion

        /// <summary>
        /// True when the item's top edge lies in the visible window [Top + s, Top + s +
        /// TotalTextLinesOnScreen * oneTextLineHeight), where s is currentDrawOffset *
        /// oneTextLineHeight + MovingDelta. Example: Top 0, a 16 px line, offset 3 and 18 lines on
        /// screen give [48, 336).
        /// </summary>
        bool IsVisibleItemTop(ButtonsListItem menuItem)
        {
            return menuItem.Top >= this.Top + (currentDrawOffset * oneTextLineHeight) + MovingDelta &&
                menuItem.Top < this.Top + ((currentDrawOffset + TotalTextLinesOnScreen) * oneTextLineHeight) + MovingDelta;
        }

        /// <summary>
        /// Same window for the bottom edge, closed at the end instead, so an item cut off at the
        /// top of the view is still drawn.
        /// </summary>
        bool IsVisibleItemBottom(ButtonsListItem menuItem)
        {
            Rectangle menuItemRectangle = menuItem.Rectangle;
            return menuItemRectangle.Bottom > this.Top + (currentDrawOffset * oneTextLineHeight) + MovingDelta &&
                menuItem.Rectangle.Bottom <= this.Top + ((currentDrawOffset + TotalTextLinesOnScreen) * oneTextLineHeight) + MovingDelta;
        }

        /// <summary>
        /// Drag offset in pixels, counted only while the mouse is held; after a release it reads 0
        /// even before movingDelta is reset.
        /// </summary>
        int MovingDelta
        {
            get
            {
                return mouseIsDown ? movingDelta : 0;
            }
        }

        #region void OnRender(Graphics graphics)

        int movingDelta;
        int oneItemWidth;
        int oneItemHeight;
        /// <summary>
        /// Pixel height of one text line, the unit of currentDrawOffset and of paging. The field is
        /// static, so every ButtonsList instance shares the value from the most recent render. It
        /// is 0 before the first render, and the scroll math checks for that.
        /// </summary>
        static int oneTextLineHeight;

        /// <summary>
        /// Measures the line unit, places overlays whose rectangles are empty, sets overlay
        /// visibility from the scroll state, then draws the visible items and the overlays.
        /// </summary>
        protected override void OnRender(Graphics graphics)
        {
            // Line height is the measured height of "Q" in the current font, with a minimum of 1.
            oneTextLineHeight = Math.Max((int) graphics.MeasureString("Q", Font).Height, 1);

            // Overlay square size: a fifth of the control width when the standard menu height is
            // 25 or less, otherwise that height.
            int closeBtnSize = (Constants.Sizes.StandartMenuHeight <= 25) ? this.Width / 5 : Constants.Sizes.StandartMenuHeight;
            // 1. Выводим стрелочки для перемещения кнопочек
            if (moveUp.Rectangle.IsEmpty)
            {
                moveUp.Top = Top + 5;
                moveUp.Left = Width - 5 - closeBtnSize;
                moveUp.Height = closeBtnSize;
                moveUp.Width = closeBtnSize;
            }
            // The up arrow shows when the line offset plus the drag pixels is positive.
            moveUp.Visible = (currentDrawOffset + MovingDelta > 0);

            if (moveDown.Rectangle.IsEmpty)
            {
                moveDown.Top = Top + Height - 5 - closeBtnSize;
                moveDown.Left = Width - 5 - closeBtnSize;
                moveDown.Height = closeBtnSize;
                moveDown.Width = closeBtnSize;
            }
            // The down arrow shows when the bottom of the view, in pixels, is above the content
            // height rounded down to whole lines and the content is taller than the control.
            // Example: 16 px lines and 500 px of content give 496; offset 10 with 18 lines on
            // screen gives 448 < 496, so the arrow shows.
            moveDown.Visible = ((currentDrawOffset + TotalTextLinesOnScreen) * oneTextLineHeight) <
                oneTextLineHeight * (this.totalItemsHeight / oneTextLineHeight) && this.totalItemsHeight > this.Height;

            if (close.Rectangle.IsEmpty)
            {
                close.Top = Top + 5;
                close.Left = 5;
                close.Height = closeBtnSize;
                close.Width = closeBtnSize;
            }

            if (btnMoreColumns.Rectangle.IsEmpty)
            {
                btnMoreColumns.Top = (Top + Height - closeBtnSize) / 2;
                btnMoreColumns.Left = Left + 5;
                btnMoreColumns.Height = closeBtnSize;
                btnMoreColumns.Width = closeBtnSize;
            }

            if (btnLessColumns.Rectangle.IsEmpty)
            {
                btnLessColumns.Top = (Top + Height - closeBtnSize) / 2;
                btnLessColumns.Left = Left + Width - closeBtnSize - 5;
                btnLessColumns.Height = closeBtnSize;
                btnLessColumns.Width = closeBtnSize;
            }

            if (btnMoreRows.Rectangle.IsEmpty)
            {
                btnMoreRows.Top = Top + 5;
                btnMoreRows.Left = (Left + Width - 5 - closeBtnSize) / 2;
                btnMoreRows.Height = closeBtnSize;
                btnMoreRows.Width = closeBtnSize;
            }

            if (btnLessRows.Rectangle.IsEmpty)
            {
                btnLessRows.Top = Top + Height - 5 - closeBtnSize;
                btnLessRows.Left = (Left + Width - closeBtnSize) / 2;
                btnLessRows.Height = closeBtnSize;
                btnLessRows.Width = closeBtnSize;
            }

            if (btnCheckBlack.Rectangle.IsEmpty)
            {
                btnCheckBlack.Top = (Top + Height - closeBtnSize) / 2;
                btnCheckBlack.Left = (Left + Width - closeBtnSize) / 2;
                btnCheckBlack.Height = closeBtnSize;
                btnCheckBlack.Width = closeBtnSize;
            }

            // Computed after both arrows, so it uses the arrow visibility from this render.
            close.Visible = (closeButtonVisible && (moveDown.Visible || moveUp.Visible)) || AllowForceClosing;

            // 2. Выводим все кнопочки
            foreach (ButtonsListItem menuItem in menuItems)
            {
                // Items are drawn before the overlays so the overlays paint over them.
                if (IsVisibleItemTop(menuItem) || IsVisibleItemBottom(menuItem))
                    menuItem.DrawItem(graphics, (currentDrawOffset * oneTextLineHeight) + MovingDelta, Top + Height + (currentDrawOffset * oneTextLineHeight) + MovingDelta);
            }

            if (moveUp.Visible)
            {
                moveUp.Render(graphics);
            }
            if (moveDown.Visible)
            {
                moveDown.Render(graphics);
            }
            if (close.Visible)
            {
                close.Render(graphics);
            }

            if (btnMoreColumns.Visible)
            {
                btnMoreColumns.Render(graphics);
            }
            if (btnLessColumns.Visible)
            {
                btnLessColumns.Render(graphics);
            }
            if (btnMoreRows.Visible)
            {
                btnMoreRows.Render(graphics);
            }
            if (btnLessRows.Visible)
            {
                btnLessRows.Render(graphics);
            }
            if (btnCheckBlack.Visible)
            {
                btnCheckBlack.Render(graphics);
            }

            base.OnRender(graphics);
        }
        #endregion

        #region protected override void OnRectangleChanged()
        /// <summary>
        /// Clears every overlay rectangle so the next render places the overlays for the new size,
        /// then lays out the items again.
        /// </summary>
        protected override void OnResize()
        {
            moveUp.ClearRectangle();
            moveDown.ClearRectangle();
            close.ClearRectangle();
            btnMoreColumns.ClearRectangle();
            btnLessColumns.ClearRectangle();
            btnMoreRows.ClearRectangle();
            btnLessRows.ClearRectangle();
            btnCheckBlack.ClearRectangle();

            ProcessMenuItemsLayout();

            base.OnResize();
        }
        #endregion
        /// <summary>
        /// Number of item rows that fit in the control's height, not the total number of rows; a
        /// change takes effect at the next ProcessMenuItemsLayout.
        /// </summary>
        public int Rows
        {
            get { return rows; }
            set
            {
                if (rows != value)
                {
                    rows = value;
                }
            }
        }

        public int Columns
        {
            get { return columns; }
            set
            {
                if (columns != value)
                {
                    columns = value;
                }
            }
        }

        /// <summary>
        /// Scrolls back to the first line without repainting.
        /// </summary>
        public void ResetDrawOffset()
        {
            this.currentDrawOffset = 0;
        }

        /// <summary>
        /// Scroll position counted in text lines from the top, not in item rows.
        /// </summary>
        int currentDrawOffset;
        /// <summary>
        /// Pixel height of all item rows plus gaps, set by ProcessMenuItemsLayout; it limits
        /// scrolling and the down arrow.
        /// </summary>
        int totalItemsHeight;

        #region void Move(int delta)

        /// <summary>
        /// Количество строчек текста на экран
        /// </summary>
        int TotalTextLinesOnScreen
        {
            // Whole lines that fit in the control, truncated: 300 px at 16 px per line gives 18; 0
            // before the first render.
            get
            {
                if (oneTextLineHeight == 0)
                    return 0;
                return (this.Height / oneTextLineHeight);
            }
        }

        /// <summary>
        /// Gives every item its cell position and size from Rows, Columns and the control size,
        /// recomputes totalItemsHeight, and may scroll to a pressed item.
        /// </summary>
        public void ProcessMenuItemsLayout()
        {


            TestParams.ArgPositive(Columns, Rows);

            // A zero size skips layout and keeps the previous positions.
            if (Columns == 0 || Rows == 0 || Height == 0)
                return;

            // Example: width 240, 2 columns, gap 5 give (240 - 15) / 2 = 112 per item; height 300
            // and 3 rows give (300 - 20) / 3 = 93.
            this.oneItemWidth = (this.Width - (Columns + 1) * distanceBetweenItems) / Columns;
            this.oneItemHeight = (this.Height - (Rows + 1) * distanceBetweenItems) / Rows;
            totalItemsHeight = 0;
            totalItemsHeight = this.distanceBetweenItems;
            for (int i = 0; i < menuItems.Count; i++)
            {
                // Row r = i / Columns starts at Top + 5 + r * (93 + 5) in that example; the
                // Math.Max terms are just the row and the column.
                menuItems[i].Top = this.Top + this.distanceBetweenItems + (i / Columns) * oneItemHeight + this.distanceBetweenItems * Math.Max(0, i / Columns);
                menuItems[i].Left = this.Left + this.distanceBetweenItems + (i % Columns) * oneItemWidth + this.distanceBetweenItems * Math.Max(0, i % Columns);
                menuItems[i].Width = oneItemWidth;
                menuItems[i].Height = oneItemHeight;
                // Each new row adds one cell height plus a gap: 5 items in 2 columns make 3 rows,
                // so 5 + 3 * 98 = 299.
                if (i % Columns == 0)
                    totalItemsHeight += oneItemHeight + this.distanceBetweenItems;

                // While the view is at the top, a pressed item past the first screen of cells
                // (index >= Columns * Rows) scrolls the view. The view moves to the item's own
                // row, or, when the item is among the last Columns * Rows items, to the first row
                // of the last screen so the end of the list fills the view.
                if (menuItems[i].IsPressed && currentDrawOffset <= 0)
                {
                    int realSelectedPos = i;
                    if (i >= Columns * Rows)
                    {
                        if (i >= 0 && i >= menuItems.Count - Columns * Rows)
                        {
                            // Example with 2 columns and 3 rows: 10 items give position 10 - 6 =
                            // 4. 9 items leave 1 on the last row and give 9 - (2 * 2 + 1) = 4, the
                            // first item of row 2, so rows 2 to 4 are shown.
                            int colsOnLastString = menuItems.Count % Columns;
                            realSelectedPos = menuItems.Count - (colsOnLastString > 0 ? Columns * (Rows - 1) + colsOnLastString : Columns * Rows);
                            // The new offset is that item's top in whole lines, measured from the
                            // control's top.
                            currentDrawOffset = oneTextLineHeight == 0 ? 0 : Math.Max(0, Convert.ToInt32(menuItems[realSelectedPos].Top / oneTextLineHeight) - Top / oneTextLineHeight);
                        }
                        else
                            currentDrawOffset = oneTextLineHeight == 0 ? 0 : Math.Max(0, Convert.ToInt32(menuItems[i].Top / oneTextLineHeight) - Top / oneTextLineHeight);
                    }
                }
            }
        }

        private enum MoveDirection
        {
            Up,
            Down
        }

        /// <summary>
        /// Pages by one screen of text lines without repainting. Up stops at 0; Down stops at total
        /// lines minus screen lines. Example: 600 px of content at 16 px gives 37 lines; with 18 on
        /// screen the limit is 19, so from 10 it moves to 19, not 28.
        /// </summary>
        void Move(MoveDirection moveDirection)
        {
            switch (moveDirection)
            {
                case MoveDirection.Up:
                    currentDrawOffset = Math.Max(0, currentDrawOffset - TotalTextLinesOnScreen);
                    break;
                case MoveDirection.Down:
                    currentDrawOffset = oneTextLineHeight == 0 ? 0 : Math.Min(Math.Max(0, this.totalItemsHeight / oneTextLineHeight - TotalTextLinesOnScreen), currentDrawOffset + TotalTextLinesOnScreen);
                    break;
                default:
                    throw new Exception(string.Format("Указанный способ передвижения кнопок не поддерживается: {0}", moveDirection));
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Overlay image buttons; OnRender computes their rectangles on first use, and both mouse
        /// handlers hit-test them in this order.
        /// </summary>
        ImageElement moveUp;
        ImageElement moveDown;
        ImageElement close;
        ImageElement btnMoreColumns;
        ImageElement btnLessColumns;
        ImageElement btnMoreRows;
        ImageElement btnLessRows;
        ImageElement btnCheckBlack;

        /// <summary>
        /// Drops every MenuItemClick subscriber before the base disposal.
        /// </summary>
        public override void Dispose()
        {
            MenuItemClick = null;

            base.Dispose();
        }

        /// <summary>
        /// Shifts every item's Tag by changeDelta.
        /// </summary>
        public void ChangeTags(int changeDelta)
        {
            foreach (ButtonsListItem item in MenuItems)
            {
                item.Tag += changeDelta;
            }
        }
    }
}
