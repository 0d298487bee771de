using System;
using System.Windows.Forms;
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using ClientTypesWM.UI.ColorSchemes;
using DrawItemState = ClientTypesWM.BaseControls.DrawItemState;

namespace Max.ViewRepresentersForStates.Views.Options
{
	/// <summary>
	/// Cписок доступных вариантов цветовых схем
	/// </summary>
	public class OptionsColorScheme : OptionsPart, IColorSchemeView
	{
		#region Constructor

		/// <summary>
		/// Item ids are the style ids as decimal text. Clicking parses them back with Int32.Parse,
		/// so every item has to come from AddColorSchemeInfo.
		/// </summary>
		public OptionsColorScheme()
		{
			//Назначаем обработчик для выбранного пункта элемента OwnerDrawList
			List.OnSelect += new ItemSelectEventHandler(List_OnSelect);
		}

		#endregion Constructor

		#region Private fields
		/// <summary>
		/// Текущая цветовая схема
		/// </summary>
		Style style;
		/// <summary>
		/// Прошлый вариант текущей цветовой схемы
		/// </summary>
		int lastUsedStyle;
		/// <summary>
		/// Цветовая схема, применённая последней
		/// </summary>
		Style? lastAppliedStyle;
		#endregion Private fields

		#region Overrides

		protected override void FillListItems(OwnerDrawList list)
		{
			// Пункты добавлются в IClientView
		}

		/// <summary>
		/// Вызывается, когда пользователь нажимает на элемент списка
		/// </summary>
		/// <param name="selectedItem">Пункт OptionsColorScheme</param>
		protected override void OnClickListItem(OwnerDrawListItem selectedItem)
		{
			//Присваиваем цветовую схему
			style = (Style)Int32.Parse(selectedItem.Id);
			//Применяем цветовую схему
			this.AppyColorScheme(TerminalColorSchemes.GetStyleProvider(style));
			// Repaint so OnPaint moves the selection mark to the new style.
			Invalidate();
		}

		protected override void ApplyCurrentColorScheme()
		{
			//Присваиваем и применяем цветовые схемы, если выбранная схема изменилась с прошлого применения
			if (lastAppliedStyle != style)
			{
				lastAppliedStyle = style;
				this.AppyColorScheme(TerminalColorSchemes.GetStyleProvider(style));
			}
		}
		#endregion Overrides

		#region Internal methods
		/// <summary>
		/// Отрисовка View
		/// </summary>
		/// <param name="e">Средство отрисовки</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// The style value is used as the item index, so schemes must be added in id order
			// starting at 0. With ids 0, 1, 2 added, style 2 marks the third item. A style past
			// the end of the list leaves the marks as they are.
			if (List.Items.Count > (int)style)
			{
				//Присваивам состояние DrawItemState.Selected элементу, который выбран, если выбранный элемент изменился
				if (lastUsedStyle != (int)style)
				{
					// Cleared first so only one item is marked.
					List.UnSelectAll();
					List.Items[(int)style].ItemState = DrawItemState.Selected;
					lastUsedStyle = (int)style;
				}

			}
			//Отрисовываем базовый вариант
			base.OnPaint(e);
		}
		#endregion Internal methods

		#region Private methods
		/// <summary>
		/// Item выбран в списке ОwnerDarwList
		/// </summary>
		/// <param name="selectedItem">Выбранный Item</param>
		void List_OnSelect(OwnerDrawListItem selectedItem, DrawItemState prevState)
		{
			OnClickListItem(selectedItem);
		}

		#endregion Private methods

		#region IColorSchemeView Members

		/// <summary>
		/// Id выбранной цветовой схемы
		/// </summary>
		public int CurrentColorSchemeId
		{
			get
			{
				return (int)style;
			}
			set
			{
				// Setting the current value does not reapply the scheme or repaint.
				if ((int)style != value)
				{
					style = (Style)value;
					//Применяем выбранную цветовую схему
					this.AppyColorScheme(TerminalColorSchemes.GetStyleProvider(style));
					//Вызываем перерисовку
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Добавление информации о цветовой схеме
		/// </summary>
		/// <param name="idStyle"></param>
		/// <param name="styleProvider"></param>
		/// <param name="styleName"></param>
		public void AddColorSchemeInfo(int idStyle, StyleProvider styleProvider, String styleName)
		{
			//Добавляем информацию о цветовой схеме
			List.Items.Add(new OwnerDrawListItem(idStyle.ToString(), styleName));
		}
		#endregion
	}
}
