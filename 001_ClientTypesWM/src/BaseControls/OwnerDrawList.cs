/*
 * Implements a scrollable, owner-drawn list whose items (OwnerDrawListItem) keep their own
 * rectangles in unscrolled content coordinates. The scroll position is currentDrawOffset, counted
 * in whole lines of oneLineHeight pixels; it is shifted into view coordinates by subtracting
 * currentDrawOffset*oneLineHeight. OnRender measures items that need it, draws the visible ones
 * and recomputes totalLines and the scrollbar, and the scroll, paging and visibility helpers all
 * rely on the totalLines and item rectangles from the last render. Mouse-down selects an item and
 * starts a drag, mouse-move scrolls by whole dragged lines, and mouse-up sends taps to clickable
 * items and raises OnSelect. Keys move the selection or scroll, and SelectItem(int) keeps the
 * selected item in view and raises OnSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ClientTypesWM.UI.ColorSchemes;
using GlobalTypesWM;

namespace ClientTypesWM.BaseControls
{
	/// <summary>
	/// Класс уютного списочка с прокруткой 
	/// </summary>
	public class OwnerDrawList : UIElement
	{
		/// <summary>
		/// Takes the highlight colours from the system colours, wires the mouse, key and click
		/// handlers to this list, and turns selection on by default.
		/// </summary>
		public OwnerDrawList(int zeroPointOffsetY)
		{
			textHighlightedColor = SystemColors.HighlightText;
			backgroundHighlighted = SystemColors.Highlight;
			MouseDown += new System.Windows.Forms.MouseEventHandler(OwnerDrawList_MouseDown);
			MouseUp += new System.Windows.Forms.MouseEventHandler(OwnerDrawList_MouseUp);
			MouseMove += new System.Windows.Forms.MouseEventHandler(OwnerDrawList_MouseMove);
			KeyDown += new System.Windows.Forms.KeyEventHandler(OwnerDrawList_KeyDown);
			Click += new EventHandler(OwnerDrawList_Click);
			AllowSelection = true;
		}

		/// <summary>
		/// Copied into every item on each render, so a change shows on the next render; the setter
		/// itself does not invalidate.
		/// </summary>
		public bool ShowTagAsTime
		{
			get { return showTagAsTime; }
			set
			{
				if (showTagAsTime != value)
				{
					showTagAsTime = value;
				}
			}
		}

		/// <summary>
		/// When true, mouse-up clears every selection after OnSelect has been raised.
		/// </summary>
		public bool UnselectItemsOnKeyUp
		{
			get { return unselectItemsOnKeyUp; }
			set
			{
				if (unselectItemsOnKeyUp != value)
				{
					unselectItemsOnKeyUp = value;
				}
			}
		}

		#region Реализация обработки щелчков мыши

		/// <summary>
		/// Uses the static screen MousePosition rather than event coordinates, adding the scroll
		/// shift in pixels and ZeroPointOffsetY to Y. ClickItem fires only when selection is off,
		/// the item is already selected or the item cannot be selected.
		/// </summary>
		private void OwnerDrawList_Click(object sender, EventArgs e)
		{
			OwnerDrawListItem itemClicked = GetListItemByXY(
				System.Windows.Forms.Control.MousePosition.X,
				currentDrawOffset*oneLineHeight + System.Windows.Forms.Control.MousePosition.Y + ZeroPointOffsetY);

			if (itemClicked != null)
			{
				if (!AllowSelection || itemClicked.ItemState == DrawItemState.Selected || !itemClicked.AllowSelectState)
				{
					OnClickItem(itemClicked);
				}
			}
		}

		/// <summary>
		/// Up and Down first try to move the selection. When MoveSelection returns false (selection
		/// off or already at the first or last item), the list scrolls one line instead. Enter
		/// clicks the first selected item.
		/// </summary>
		private void OwnerDrawList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case System.Windows.Forms.Keys.Up:
					if (!MoveSelection(SelectionMoveDirection.Up))
					{
						Scroll(ScrollMode.LineUp);
					}

					break;
				case System.Windows.Forms.Keys.Down:
					if (!MoveSelection(SelectionMoveDirection.Down))
					{
						Scroll(ScrollMode.LineDown);
					}						
					break;
				case System.Windows.Forms.Keys.PageUp:
					Scroll(ScrollMode.PageUp);
					break;
				case System.Windows.Forms.Keys.PageDown:
					Scroll(ScrollMode.PageDown);
					break;
				case System.Windows.Forms.Keys.Enter:
					if (GetFirstSelectedItemIndex() != -1)
					{
						OnClickItem(Items[GetFirstSelectedItemIndex()]);
					}
					break;
			}
		}

		#region event CLickItem

		/// <summary>
		/// Backing field for OnSelect, raised from mouse-up through OnSelectItem with prevState
		/// Unknown.
		/// </summary>
		private event ItemSelectEventHandler OnSelectedItem;
		public event ItemSelectEventHandler OnSelect
		{
			add { OnSelectedItem += value; }
			remove { OnSelectedItem -= value; }
		}

		/// <summary>
		/// Any exception from a handler is caught and passed to ClientExceptionUtils.Process, so a
		/// failing subscriber does not break mouse-up handling.
		/// </summary>
		private void OnSelectItem(OwnerDrawListItem selectedItem, DrawItemState prevState)
		{
			try
			{
				if (OnSelectedItem != null)
				{
					OnSelectedItem.Invoke(selectedItem, prevState);
				}
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка при обработке выделения элемента списка", ex);
			}
		}
		#endregion

		#region event click

		/// <summary>
		/// Backing field for OnSelectionChanged, raised only through RaiseSelectionChanged.
		/// </summary>
		private event ItemEventHandler OnSelectionChangedl;
		public event ItemEventHandler OnSelectionChanged
		{
			add { OnSelectionChangedl += value; }
			remove { OnSelectionChangedl -= value; }
		}

		private event ItemEventHandler OnClickItemMethod;
		public event ItemEventHandler ClickItem
		{
			add { OnClickItemMethod += value; }
			remove { OnClickItemMethod -= value; }
		}

		/// <summary>
		/// Unlike OnSelectItem, exceptions thrown by ClickItem handlers are not caught here.
		/// </summary>
		private void OnClickItem(OwnerDrawListItem item)
		{
			if (OnClickItemMethod != null)
			{
				OnClickItemMethod.Invoke(item);
			}
		}
		#endregion

		#endregion

		#region Реализация обработки нажатий мыши

		/// <summary>
		/// When false, both SelectItem overloads do nothing and PageUp and PageDown scroll by two
		/// thirds of a page instead of moving the selection.
		/// </summary>
		public bool AllowSelection { get; set; }

		/// <summary>
		/// Index last passed to SelectItem, set even when that item cannot be selected; UnSelectAll
		/// resets it to -1.
		/// </summary>
		private int currentSelectedItem = -1;

		#region void SelectItem(int x, int y)

		/// <summary>
		/// Выделяет элемент с заданными координатами, снимая выделение у других элементов
		/// </summary>
		/// <param name="x">Координата Х</param>
		/// <param name="y">Координата Y</param>
		private void SelectItem(int x, int y)
		{
			// Expects content coordinates. Unlike SelectItem(int), it neither invalidates nor
			// raises OnSelectionChanged.
			if (!AllowSelection) return;

			UnSelectAll();

			OwnerDrawListItem selectedItem = GetListItemByXY(x, y);

			if (selectedItem != null && selectedItem.ItemState != DrawItemState.Selected && selectedItem.AllowSelectState)
			{
				selectedItem.ItemState = DrawItemState.Selected;
				currentSelectedItem = Items.IndexOf(selectedItem);
				ValidateItemIsVisible(Items.IndexOf(selectedItem));
			}	
		}

		/// <summary>
		/// Sets every item to Unknown and the index to -1, without invalidating and without raising
		/// any event.
		/// </summary>
		public void UnSelectAll()
		{
			foreach (OwnerDrawListItem item in Items)
			{
				item.ItemState = DrawItemState.Unknown;
			}
			currentSelectedItem = -1;
		}

		/// <summary>
		/// Linear search returning the first item whose content Rect contains the point, or null.
		/// Callers add currentDrawOffset*oneLineHeight to screen Y; for example, with offset 3 and
		/// 20 px lines, a tap at Y=50 tests content Y=110.
		/// </summary>
		private OwnerDrawListItem GetListItemByXY(int x, int y)
		{
			foreach (OwnerDrawListItem item in Items)
			{
				if (item.Rect.Contains(x, y))
					return item;
			}
			return null;
		}
		/// <summary>
		/// Updates only the first item whose non-null Id matches, ignoring case under the current
		/// culture. ResetMetrics makes the next render measure it again, and when nothing matches
		/// nothing happens.
		/// </summary>
		public void UpdateItem(string idItem, string newText)
		{
			try
			{
				foreach (OwnerDrawListItem ownerDrawListItem in Items)
				{
					if (ownerDrawListItem.Id != null && ownerDrawListItem.Id.Equals(idItem, StringComparison.CurrentCultureIgnoreCase))
					{
						ownerDrawListItem.Text = newText;
						ownerDrawListItem.ResetMetrics();
						OnInvalidate();
						return;
					}
				}
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process(string.Format("Ошибка при обновлении содержимого списка (элемент с id={0}, новый текст=\"{1}\")", idItem, newText), ex);
			}		
		}

		#endregion
		#endregion

		#region Реализация перемещения

		/// <summary>
		/// True only between a mouse-down that hit an item and the next mouse-up, so a drag cannot
		/// start on an empty area.
		/// </summary>
		private bool mouseIsDown;
		/// <summary>
		/// Moved to the pointer after each scroll step so the drag is measured from there;
		/// mouseDownPointInitial keeps the press point for tap detection.
		/// </summary>
		private Point mouseDownPoint;
		private Point mouseDownPointInitial;

		private void OwnerDrawList_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (mouseIsDown)
				{
					// Integer division truncates toward zero: a 45 px drag with 20 px lines gives
					// 2 lines, and resetting mouseDownPoint below drops the leftover 5 px.
					int deltaY = Convert.ToInt32((e.Y - mouseDownPoint.Y) / oneLineHeight);

					// проверим, что мы реально хотим отскроллиться на хоть одну линию
					if (Math.Abs(deltaY) > 0)
					{
						// Scrolls only if the new offset stays within
						// 0..totalLines-LinesOnScreenCount. Otherwise the anchor is kept, so the
						// drag keeps adding up, yet the selection is still cleared.
						if (currentDrawOffset - deltaY >= 0 && currentDrawOffset + LinesOnScreenCount - deltaY <= totalLines)
						{
							currentDrawOffset -= deltaY;
							mouseDownPoint = new Point(e.X, e.Y);
						}
						UnSelectAll();
						OnInvalidate();
					}
				}
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка при отработке перемещения указателя", ex);
			}
		}

		/// <summary>
		/// Treats points less than 15 px apart on both axes as the same spot, which tells a tap
		/// from a drag.
		/// </summary>
		private bool NearPoint(Point p1, Point p2)
		{
			return (Math.Abs(p1.X - p2.X) < 15 && Math.Abs(p1.Y - p2.Y) < 15);
		}

		private void OwnerDrawList_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				try
				{
					// The release point is converted to content coordinates the same way as in
					// mouse-down.
					OwnerDrawListItem listItem = GetListItemByXY(e.X, e.Y + currentDrawOffset*oneLineHeight);
					if (listItem != null)
					{
						// Items that are both Clickable and UpClickable get Click on release, in
						// content coordinates, only if the press hit an item and the release is
						// near the press point.
						if (listItem is IOwnerDrawListItemClickable && listItem is IOwnerDrawListItemUpClickable && mouseIsDown && NearPoint(mouseDownPointInitial, new Point(e.X, e.Y)))
						{
							((IOwnerDrawListItemClickable) listItem).Click(e.X, e.Y + currentDrawOffset * oneLineHeight);
						}

						// Up/down-clickable items get the raw event coordinates with true for the
						// release.
						if (listItem is IOwnerDrawListItemUpDownClickable && mouseIsDown && NearPoint(mouseDownPointInitial, new Point(e.X, e.Y)))
						{
							((IOwnerDrawListItemUpDownClickable) listItem).Click(e.X, e.Y, true);
						}


						// OnSelect fires for a selected item, or, when selection is off, for an
						// item that cannot be selected.
						if (listItem.ItemState == DrawItemState.Selected  || (!AllowSelection && !listItem.AllowSelectState))
						{
							OnSelectItem(listItem, DrawItemState.Unknown);
						}	
						if (UnselectItemsOnKeyUp)
						{
							UnSelectAll();
						}				
					}
					OnInvalidate();
				}
				catch (Exception ex)
				{
					ClientExceptionUtils.Process("Ошибка в процессе отработке отпускания кнопки мыши", ex);
				}
			}
			finally
			{
				// Clears the drag state even if handling above threw.
				mouseIsDown = false;
			}
		}

		/// <summary>
		/// Clickable items that are not UpClickable are clicked at once with raw event coordinates,
		/// and up/down-clickable items get Click with false. SelectItem(int) may then scroll the
		/// item into view and raise OnSelectionChanged.
		/// </summary>
		private void OwnerDrawList_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				OwnerDrawListItem listItem = GetListItemByXY(e.X, e.Y + currentDrawOffset*oneLineHeight);
				if (listItem == null)
				{
					return;
				}
				if (listItem is IOwnerDrawListItemClickable && !(listItem is IOwnerDrawListItemUpClickable))
				{
					((IOwnerDrawListItemClickable) listItem).Click(e.X, e.Y);
				}
				if (listItem is IOwnerDrawListItemUpDownClickable)
				{
					((IOwnerDrawListItemUpDownClickable) listItem).Click(e.X, e.Y, false);
				}				

				SelectItem(Items.IndexOf(listItem));
				mouseDownPoint = new Point(e.X, e.Y);
				mouseDownPointInitial = new Point(e.X, e.Y);

				mouseIsDown = true;
				OnInvalidate();
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка в процессе отработке нажатия мыши", ex);
			}			
		}

		#endregion
		#region Реализация отображения списка

		#region Modifiers

		private Color TextHighlightedColor
		{
			get { return textHighlightedColor; }
		}

		/// <summary>
		/// Created on first use and kept until AppyColorScheme drops it; the colour comes from the
		/// constructor.
		/// </summary>
		private Brush TextHighlightBrush
		{
			get
			{
				if (textHighlightBrush == null)
				{
					textHighlightBrush = new SolidBrush(TextHighlightedColor);
				}
				return textHighlightBrush;
			}
		}

		public Color ScrollBarColor
		{
			get { return scrollBarColor; }
			set
			{
				if (scrollBarColor != value)
				{
					scrollBarColor = value;
				}
			}
		}		

		private Brush ScrollBrush
		{
			get
			{
				if (scrollBrush == null)
				{
					scrollBrush = new SolidBrush(ScrollBarColor);
				}
				return scrollBrush;
			}
		}

		#endregion

		/// <summary>
		/// Horizontal padding, in pixels, taken from each side of the text bounds.
		/// </summary>
		private const int DRAW_ITEM_OFFSET_X = 4;

		/// <summary>
		/// Content height in whole lines, recomputed only at the end of OnRender, so scrolling uses
		/// the value from the last render.
		/// </summary>
		private int totalLines;

		/// <summary>
		/// Lays items out top to bottom, starting at Top, with each item's top being the sum of the
		/// heights before it. It measures items where needed, draws each item that overlaps the
		/// view shifted up by the scroll offset, and then draws the border and scrollbar.
		/// </summary>
		protected override void OnRender(System.Drawing.Graphics graphics)
		{
			//Начальная позиция
			Int32 currentYPosition = Top;
			Int32 absolutTop = Top;

			// Measured once from the height of "Q" in ListFont; it stays -1 until the first
			// render.
			if (oneLineHeight == -1)
			{
				oneLineHeight = Convert.ToInt32(graphics.MeasureString("Q", ListFont).Height);
			}

			// прокрутка
			Rectangle rectWithoutScroll = new Rectangle(Rectangle.X, Rectangle.Y, Width - ScrollWidth, Height);

			// Once an unmeasured visible item (Height 0) is found, it and every later item are
			// measured again, because their tops depend on the heights before them.
			bool firtsElementFound = false;
			// создание list'ов
			foreach (OwnerDrawListItem item in Items)
			{
				// передадим значение ShowTagAsTime в item
				item.ShowTagAsTime = ShowTagAsTime;

				// Вызов события выделения
				if (item.ItemState == DrawItemState.Selected && !processedSelectedItem)
				{
					// Fires only while processedSelectedItem is false, which RaiseSelectionChanged
					// sets, so this raise happens at most once for the list.
					RaiseSelectionChanged(item);
				}				
				// обновление метрик размеров list'a (при обновлении размеров экрана), МЕСТО для ускорения!!!	
				if (item.Height == 0 && item.IsVisible || firtsElementFound)
				{
					firtsElementFound = true;
					item.OwnerList = this;
					Rectangle boundForWidth = new Rectangle(rectWithoutScroll.Left + DRAW_ITEM_OFFSET_X, rectWithoutScroll.Y, rectWithoutScroll.Width - (DRAW_ITEM_OFFSET_X * 2), rectWithoutScroll.Height);
					item.InitMetrics(graphics, ListFont, rectWithoutScroll, boundForWidth);
				}	

				// вычисление видимости элемента
				bool topIsVisible = currentYPosition == Top + (currentDrawOffset * oneLineHeight) || (currentYPosition - (currentDrawOffset * oneLineHeight)) > Top && (currentYPosition - (currentDrawOffset * oneLineHeight)) < (Top + Height);
				bool bottomIsVisible = (((currentYPosition + item.Height) > (currentDrawOffset * oneLineHeight)) && ((currentYPosition + item.Height) - (currentDrawOffset * oneLineHeight) > Top) && !((currentYPosition + item.Height) - (currentDrawOffset * oneLineHeight) > Top + Height));

				// если верх или низ видны, то нарисуем его
				if (topIsVisible || bottomIsVisible || ((currentYPosition - (currentDrawOffset * oneLineHeight)) < Top && (currentYPosition + item.Height) - (currentDrawOffset * oneLineHeight) > Top + Height))
				{
					// считаем сколько высота вылезла за границы вида и поправим координаты
					int outBottomHeight =
						Math.Max(
							0, currentYPosition + item.Height - ((currentDrawOffset * oneLineHeight) + Rectangle.Bottom));
					Rectangle itemRect = new Rectangle(item.Rect.Left,
					                                   (item.Rect.Top - (currentDrawOffset * oneLineHeight)),
					                                   item.Rect.Width, (item.Rect.Height - outBottomHeight));
					Rectangle boundsForWidth = new Rectangle(itemRect.Left + DRAW_ITEM_OFFSET_X, itemRect.Y, itemRect.Width - 2 * DRAW_ITEM_OFFSET_X, itemRect.Height);
					// Unknown state uses the normal brushes and pen; every other state is drawn
					// highlighted.
					item.Draw(graphics, ListFont, item.ItemState == DrawItemState.Unknown ? TextBrush : TextHighlightBrush,
					          item.ItemState == DrawItemState.Unknown ? BorderPen : BorderHighlightedPen,
					          item.ItemState == DrawItemState.Unknown ? Background : BackgroundHighlighted, itemRect, boundsForWidth);
				}

				// инкрементируем y для следующего элемента
				currentYPosition = currentYPosition + item.Height;
				absolutTop = absolutTop + item.Height;
				// Moves the measuring rectangle down so the next item's InitMetrics receives its
				// own top.
				rectWithoutScroll.Y = absolutTop;
			}

			// The partial last line is dropped: 130 px of content with 20 px lines gives 6.
			totalLines = ((absolutTop - Top)/oneLineHeight);

			graphics.DrawRectangle(BorderPen, Rectangle);
			DrawScroll(graphics);

			base.OnRender(graphics);

			// когда список уменьшился, надо поправить current draw offset
			if (totalLines < currentDrawOffset)
			{
				// If the list became shorter than the offset, it goes back to the top, and this
				// takes effect on the next render.
				currentDrawOffset = 0;
			}
		}

		/// <summary>
		/// scrollHeight is pixels per content line, or 0 when everything fits, which gives a
		/// zero-height thumb. Example: Height 200 with 40 lines and 10 on screen gives 5 px per
		/// line, a 50 px thumb, and for offset 15 a thumb top at Top+75; the offset is capped at
		/// 30.
		/// </summary>
		private void DrawScroll(Graphics g)
		{
			double scrollHeight = totalLines > LinesOnScreenCount ? (double)Height/totalLines : 0;
			Rectangle scroll = new Rectangle(Width - ScrollWidth,
			                                 Top +
			                                 Convert.ToInt32(scrollHeight*
			                                                 Math.Min(currentDrawOffset,
			                                                          Math.Max(0, totalLines - LinesOnScreenCount))),
			                                 ScrollWidth, Convert.ToInt32(LinesOnScreenCount*scrollHeight));
			g.DrawRectangle(BorderPen, new Rectangle(Width - ScrollWidth, Top, ScrollWidth, Height));
			g.FillRectangle(TextBrush, scroll);
			g.DrawRectangle(BorderPen, scroll);
		}

		private void DrawBorder(Graphics gr)
		{
			gr.DrawRectangle(BorderPen, Rectangle);
		}

		#region Modifiers

		/// <summary>
		/// Pixel width kept free at the right for the scrollbar; items are laid out in Width minus
		/// this value.
		/// </summary>
		public int ScrollWidth
		{
			get { return scrollWidth; }
			set
			{
				if (scrollWidth != value)
				{
					scrollWidth = value;
					OnInvalidate();
				}
			}
		}

		public int CurrentSelectedItem
		{
			get { return currentSelectedItem; }
		}

		public Pen BorderPen
		{
			get
			{
				if (borderPen == null)
				{
					borderPen = new Pen(Foreground);
				}
				return borderPen;
			}
		}

		public Pen BorderHighlightedPen
		{
			get
			{
				if (borderHighlightedPen == null)
				{
					borderHighlightedPen = new Pen(TextHighlightedColor);
				}
				return borderHighlightedPen;
			}
		}

		private Color BackgroundHighlighted
		{
			get { return backgroundHighlighted; }
		}

		private Brush TextBrush
		{
			get
			{
				if (textBrush == null)
				{
					textBrush = new SolidBrush(Foreground);
				}
				return textBrush;
			}
		}

		/// <summary>
		/// Defaults to the generic sans-serif family at Constants.Sizes.DefaultListFontSize.
		/// Setting a different font resets every item's metrics so the next render measures them
		/// again.
		/// </summary>
		public Font ListFont
		{
			get
			{
				if (listFont == null)
				{
					listFont = new Font(FontFamily.GenericSansSerif, Constants.Sizes.DefaultListFontSize, FontStyle.Regular);
				}
				return listFont;
			}
			set
			{
				if (listFont != value)
				{
					listFont = value;
					foreach (OwnerDrawListItem ownerDrawHistoryListItem in Items)
					{
						ownerDrawHistoryListItem.ResetMetrics();
					}
				}
			}
		}

		/// <summary>
		/// The live list. Items added directly have Height 0, so the next render measures them.
		/// </summary>
		public List<OwnerDrawListItem> Items
		{
			get { return items; }
		}

		#endregion


		#endregion

		#region Реализация перемещения
		/// <summary>
		/// Home and End also select the first or last item, and SelectItem may then move the offset
		/// to keep it visible. Failures are reported through ClientExceptionUtils.Process.
		/// </summary>
		public void Scroll(ScrollMode mode)
		{
			try
			{
				switch (mode)
				{
					case ScrollMode.Home:

						currentDrawOffset = 0;
						SelectItem(0);
						break;
					// With selection on, a first PageUp only moves the selection to the first
					// visible item. A later press scrolls up two thirds of the lines on screen (8
					// of 12) and selects the new first visible item.
					case ScrollMode.PageUp:
						// если компонент не умеет выделять айтемы то скроллим по страницам
						if (!AllowSelection)
						{
							// займемся скроллом
							// перемещаеммся вверх на 2/3 вида
							MoveUp(2 * LinesOnScreenCount / 3);
						}
						else
						{
							// если выделение памонено из-за скролла, то исправим ситуацию
							if (GetFirstVisibleItemIndex() != GetFirstSelectedItemIndex())
							{
								SelectItem(GetFirstVisibleItemIndex());
								break;
							}
							/* а иначе: 
							 * 1. переместим выделение так, чтобы оно было наверху
							 * 2. перемещаеммся вверх на 2/3 вида
							 * */
							else
							{
								MoveUp(2 * LinesOnScreenCount / 3);
							}
						}
						SelectItem(GetFirstVisibleItemIndex());
						break;
					// Mirrors PageUp, working with the last visible item.
					case ScrollMode.PageDown:
						if (!AllowSelection)
						{
							MoveDown(2 * LinesOnScreenCount / 3);
						}
						else
						{
							// если выделение памонено из-за скролла, то исправим ситуацию
							if (GetLastVisibleItemIndex() != GetFirstSelectedItemIndex())
							{
								SelectItem(GetLastVisibleItemIndex());
								break;
							}
							else
							{
								MoveDown(2 * LinesOnScreenCount / 3);
							}
						}
						SelectItem(GetLastVisibleItemIndex());
						break;
					case ScrollMode.LineUp:
						MoveUp(1);
						break;
					case ScrollMode.LineDown:
						MoveDown(1);
						break;
					// Shows the last page: 40 lines of 20 px with Height 190 gives (800-190)/20 =
					// 30 after integer truncation, and never less than 0.
					case ScrollMode.End:
						currentDrawOffset =
							Math.Max(0, Convert.ToInt32((totalLines * oneLineHeight - Height)/
											oneLineHeight));
						SelectItem(Items.Count - 1);
						break;
				}
				OnInvalidate();
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process(string.Format("Ошибка при прокрутке списка ({0})", mode), ex);
			}
		}

		/// <summary>
		/// Whole lines that fit: 190 px with 20 px lines gives 9.
		/// </summary>
		private int LinesOnScreenCount
		{
			get { return Convert.ToInt32(Height/oneLineHeight); }
		}

		private int scrollWidth = 5;

		/// <summary>
		/// Returns false when selection is off, the list is empty or the index is out of range.
		/// Otherwise it clears all, marks the item Selected only if AllowSelectState, records the
		/// index anyway and scrolls the item into view. OnSelectionChanged is raised only when the
		/// item became newly selected, and true is returned even for an item that cannot be
		/// selected.
		/// </summary>
		public bool SelectItem(int indexItem)
		{
			if (!AllowSelection)
			{
				return false;
			}
			if (Items.Count == 0)
			{
				return false;
			}
			if (indexItem < 0 || indexItem >= Items.Count)
			{
				return false;
			}

			DrawItemState oldState = Items[indexItem].ItemState;
			bool selectNewItem = false;

			UnSelectAll();
			if (Items[indexItem].AllowSelectState)
			{
				Items[indexItem].ItemState = DrawItemState.Selected;
				selectNewItem = oldState != DrawItemState.Selected;
			}
			currentSelectedItem = indexItem;

			ValidateItemIsVisible(indexItem);

			OnInvalidate();

			if (selectNewItem)
			{
				RaiseSelectionChanged(Items[indexItem]);
			}
			return true;
		}

		/// <summary>
		/// Steps the offset one line at a time. Nothing moves when the item is fully visible or
		/// spans the whole view. When only its bottom shows, the list scrolls up until the top
		/// shows or the offset reaches 0. When only its top shows, it scrolls down until the bottom
		/// shows or the offset reaches the maximum. When neither shows, it starts from 0 and steps
		/// down.
		/// </summary>
		private void ValidateItemIsVisible(int indexItem)
		{
			if (Items.Count == 0)
			{
				return;
			}
			if (indexItem < 0 || indexItem >= Items.Count)
			{
				return;
			}

			bool visibleTopOfItem = IsVisibleTopOfItem(indexItem);
			bool visibleBottomOfItem = IsVisibleBottomOfItem(indexItem);

			if ((visibleTopOfItem && visibleBottomOfItem) || (!visibleTopOfItem && !visibleBottomOfItem && IsItemOutOfScreen(indexItem)))
			{
				return;
			}

			// если виден низ (а верх невиден)
			if (!visibleTopOfItem && visibleBottomOfItem)
			{
				while (currentDrawOffset > 0 && !IsVisibleTopOfItem(indexItem))
				{
					currentDrawOffset--;
				}
				return;
			}

			// если виден верх (а низ не виден)
			if (!visibleBottomOfItem && visibleTopOfItem)
			{
				while (currentDrawOffset < totalLines - LinesOnScreenCount && !IsVisibleBottomOfItem(indexItem))
				{
					currentDrawOffset++;
				}
				return;
			}

			currentDrawOffset = 0;
			while (currentDrawOffset < totalLines - LinesOnScreenCount && !IsVisibleBottomOfItem(indexItem))
			{
				currentDrawOffset++;
			}
			return;
		}

		/// <summary>
		/// Returns -1 on reaching an unmeasured item (Height 0), since positions from there on are
		/// unknown. Otherwise it returns the first item with a visible edge or spanning the view.
		/// </summary>
		private int GetFirstVisibleItemIndex()
		{
			for (int i = 0; i < Items.Count; i++)
			{
				// если список ещё самого себя рисует - то выйдем из функции
				if (Items[i].Height == 0)
				{
					return -1;
				}

				bool visibleTopOfItem = IsVisibleTopOfItem(i);
				bool visibleBottomOfItem = IsVisibleBottomOfItem(i);

				if (visibleTopOfItem || visibleBottomOfItem)
				{
					return i;
				}

				if (!visibleTopOfItem && !visibleBottomOfItem && IsItemOutOfScreen(i))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// True when the item's top is more than a sixth of a line above the view and its bottom
		/// more than a sixth below, so the item covers the whole view; with 18 px lines the margin
		/// is 3 px.
		/// </summary>
		private bool IsItemOutOfScreen(int i)
		{
			Rectangle item = Items[i].Rect;
			if (item.Top - currentDrawOffset*oneLineHeight < Top - (oneLineHeight/6) && Items[i].Rect.Top + Items[i].Height - currentDrawOffset*oneLineHeight > Top + Height + (oneLineHeight/6))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when the item's bottom, in view coordinates, lies from Top up to a sixth of a line
		/// past the view bottom.
		/// </summary>
		private bool IsVisibleBottomOfItem(int i)
		{
			Rectangle item;
			item = Items[i].Rect;
			if (item.Top + Items[i].Height >= currentDrawOffset * oneLineHeight)
			{
				item = Items[i].Rect;
				if (item.Top + Items[i].Height - currentDrawOffset * oneLineHeight >= Top)
				{
					if (Items[i].Rect.Top + Items[i].Height - currentDrawOffset * oneLineHeight < Top + Height + (oneLineHeight / 6))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when the top lands exactly on Top, or lies above the view by less than a sixth of a
		/// line, or lies inside the view.
		/// </summary>
		private bool IsVisibleTopOfItem(int i)
		{
			Rectangle item;
			item = Items[i].Rect;
			if (item.Top == Top + currentDrawOffset * oneLineHeight)
			{
				return true;
			}
			item = Items[i].Rect;
			if (item.Top - currentDrawOffset * oneLineHeight > Top - (oneLineHeight / 6))
			{
				if (Items[i].Rect.Top - currentDrawOffset * oneLineHeight < Top + Height)
				{
					return true;
				}				
			}
			return false;
		}

		/// <summary>
		/// Scans from the end of the list, stopping with -1 at the first unmeasured item.
		/// </summary>
		private int GetLastVisibleItemIndex()
		{
			for (int i = Items.Count - 1;i >= 0; i-- )
			{
				// если список ещё самого себя рисует - то выйдем из функции
				if (Items[i].Height == 0)
				{
					return -1;
				}

				bool visibleTopOfItem = IsVisibleTopOfItem(i);
				bool visibleBottomOfItem = IsVisibleBottomOfItem(i);

				if (visibleTopOfItem || visibleBottomOfItem)
				{
					return i;
				}

				if (!visibleTopOfItem && !visibleBottomOfItem && IsItemOutOfScreen(i))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// With nothing selected, Down picks the last visible item and Up the first. Otherwise it
		/// picks the neighbour. The result of SelectItem is returned, so at either end it is false
		/// and KeyDown scrolls instead.
		/// </summary>
		public bool MoveSelection(SelectionMoveDirection moveMode)
		{
			int fisrtSelectedItem = GetFirstSelectedItemIndex();
			switch (moveMode)
			{
				case SelectionMoveDirection.Down:
					if (fisrtSelectedItem == -1)
					{
						return SelectItem(GetLastVisibleItemIndex());
					}
					return SelectItem(++fisrtSelectedItem);
				case SelectionMoveDirection.Up:
					if (fisrtSelectedItem == -1)
					{
						return SelectItem(GetFirstVisibleItemIndex());
					}
					return SelectItem(--fisrtSelectedItem);
				default:
					throw new Exception(string.Format("Направление перемещения выделения в списке не поддерживается: {0}", moveMode));
			}
		}

		/// <summary>
		/// Reads the items' states, so it can differ from currentSelectedItem, which is also set
		/// for items that cannot be selected.
		/// </summary>
		private int GetFirstSelectedItemIndex()
		{
			for (int i = 0; i < Items.Count; i++)
			{
				if (Items[i].ItemState == DrawItemState.Selected)
				{
					return i;
				}
			}
			return -1;
		}

		private void MoveUp(int moveItems)
		{			
			if (currentDrawOffset > 0)
			{
				// Stops at 0, so paging up near the top lands exactly at the start.
				currentDrawOffset = Math.Max(0, currentDrawOffset - moveItems);
			}

			OnInvalidate();
		}

		/// <summary>
		/// Advances only while content reaches below the view, then clamps so the last page stays
		/// full: 40 lines, 10 on screen, offset 28 plus 8 gives 36, clamped to 30.
		/// </summary>
		private void MoveDown(int moveItems)
		{
			if (totalLines*oneLineHeight > (currentDrawOffset*oneLineHeight) + Height)
			{
				currentDrawOffset += moveItems;
			}
			if (currentDrawOffset + LinesOnScreenCount > totalLines)
			{
				currentDrawOffset = Math.Max(0, totalLines - LinesOnScreenCount);
			}

			OnInvalidate();
		}

		#endregion

		#region Reset and dispose

		/// <summary>
		/// Drops the cached pens and brushes so they are rebuilt from the new colours on next use.
		/// </summary>
		public override void AppyColorScheme(StyleProvider styleProvider)
		{
			textBrush = null;
			borderHighlightedPen = null;
			borderPen = null;
			textHighlightBrush = null;
			base.AppyColorScheme(styleProvider);
		}

		/// <summary>
		/// First item in Selected state, or null.
		/// </summary>
		public OwnerDrawListItem SelectedItem
		{
			get
			{
				foreach (OwnerDrawListItem historyListItem in Items)
				{
					if (historyListItem.ItemState == DrawItemState.Selected)
					{
						return historyListItem;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Checkable items count when checked, whatever their selection state; other items count
		/// when selected. The cast throws if an item does not implement IViewListElement.
		/// </summary>
		public List<IViewListElement> SelectedItems
		{
			get
			{
				var result = new List<IViewListElement>();

				foreach (OwnerDrawListItem ownerDrawListItem in Items)
				{
					var item = ownerDrawListItem as OwnerDrawListItem_CheckedValue;
					if (item != null)
					{
						if (item.IsChecked)
						{
							result.Add((IViewListElement)ownerDrawListItem);
						}
					}
					else if (ownerDrawListItem.ItemState == DrawItemState.Selected)
					{
						result.Add((IViewListElement)ownerDrawListItem);
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Clears the selection event subscribers, disposes each item and empties the list before
		/// the base cleanup.
		/// </summary>
		public override void Dispose()
		{
			OnSelectionChangedl = null;
			OnSelectedItem = null;
			foreach (OwnerDrawListItem ownerDrawListItem in Items)
			{
				ownerDrawListItem.Dispose();
			}
			Items.Clear();

			base.Dispose();
		}

		#endregion

		#region Реализация отработки изменения размеров

		/// <summary>
		/// While set, OnResize returns at once, skipping the offset correction, the metric reset
		/// and the base resize.
		/// </summary>
		public void DisableResize()
		{
			isDesabledResize = true;
		}

		public void EnableResize()
		{
			isDesabledResize = false;
		}

		protected override void OnResize()
		{
			if (isDesabledResize)
			{
				return;
			}

			// поправка отображения. проверяем, не убрался ли последний элемент при увеличении размерности
			Int32 currentYPosition = Top;

			// currentYPosition only changes just before a break, so the loop decides on the first
			// item alone. If that item is measured, its top is not visible and either its bottom
			// is visible or it spans the view, the offset is stepped back to 0.
			foreach (OwnerDrawListItem item in Items)
			{
				// если список ещё самого себя рисует - то выйдем из цикла
				if (item.Height == 0)
				{
					break;
				}
				// вычисление видимости элемента
				bool topIsVisible = currentYPosition == Top + (currentDrawOffset * oneLineHeight) || (currentYPosition - (currentDrawOffset * oneLineHeight)) > Top && (currentYPosition - (currentDrawOffset * oneLineHeight)) < (Top + Height);
				bool bottomIsVisible = (currentYPosition + item.Height) > (currentDrawOffset * oneLineHeight) && ((currentYPosition + item.Height) - (currentDrawOffset * oneLineHeight) > Top) && ((currentYPosition + item.Height) - (currentDrawOffset * oneLineHeight) < Top + Height);
				if (topIsVisible)
					break;
				if (!(bottomIsVisible || ((currentYPosition - (currentDrawOffset * oneLineHeight)) < Top && (currentYPosition + item.Height) - (currentDrawOffset * oneLineHeight) > Top + Height)))
				{
					currentYPosition += item.Height;
					break;
				}
				while(currentDrawOffset > 0 && (currentYPosition - (currentDrawOffset * oneLineHeight)) < Top)
				{
					currentDrawOffset--;
				}
			}

			// Runs on the old item rectangles before they are reset, so the selected item is
			// brought into view by its pre-resize layout.
			if (GetFirstSelectedItemIndex() != -1)
			{
				ValidateItemIsVisible(GetFirstSelectedItemIndex());
			}
			// Makes the next render measure every item again for the new size.
			foreach (OwnerDrawListItem ownerDrawHistoryListItem in Items)
			{
				ownerDrawHistoryListItem.ResetMetrics();
			}

			base.OnResize();
		}

		#endregion

		#region метод предназначен для реализации чекбокса в списке, обработка которого начинается при прокрутке/выделении первого элемента

		#region Индикатор того, что в элементе списка есть информация о выбранном id
		/// <summary>
		/// Set by the first RaiseSelectionChanged and never cleared here; OnRender uses it to raise
		/// the selection event from drawing only once.
		/// </summary>
		private bool processedSelectedItem;
		#endregion

		private void RaiseSelectionChanged(OwnerDrawListItem listItem)
		{
			processedSelectedItem = true;
			if (OnSelectionChangedl != null)
			{
				OnSelectionChangedl.Invoke(listItem);
			}
		}

		/// <summary>
		/// Adds changeDelta to every item's Tag, then raises OnSelectionChanged for the first
		/// selected item, if any.
		/// </summary>
		public void ChangeTags(int changeDelta)
		{
			foreach (OwnerDrawListItem ownerDrawListItem in Items)
			{
				ownerDrawListItem.Tag += changeDelta;
			}
			int selectedItem = GetFirstSelectedItemIndex();
			if (selectedItem >= 0)
			{
				RaiseSelectionChanged(Items[selectedItem]);
			}
		}
		#endregion

		#region Реализация индикаторов

		private bool showTagAsTime;
		private bool unselectItemsOnKeyUp;
		private bool isDesabledResize;
		private Pen borderPen, borderHighlightedPen;
		private Color backgroundHighlighted;
		private Brush textBrush, textHighlightBrush, scrollBrush;
		private Color textHighlightedColor;
		private Font listFont;
		private Color scrollBarColor = SystemColors.ScrollBar;

		private List<OwnerDrawListItem> items = new List<OwnerDrawListItem>();
		/// <summary>
		/// Scroll position in whole lines; the pixel shift is this value times oneLineHeight.
		/// </summary>
		private int currentDrawOffset;
		/// <summary>
		/// -1 until OnRender measures it; LinesOnScreenCount and the offset arithmetic use this
		/// value as it is.
		/// </summary>
		private int oneLineHeight = -1;

		#endregion
	}
}
