/*
 * Base for a form whose client area is one owner-drawn list above a two-item Apply/Cancel menu.
 * Derived classes fill the list and handle item clicks and Apply; Cancel closes the view unless
 * overridden. The list is resized to the client area minus the menu height on every resize and
 * paint.
 */
using System;
using System.Drawing;
using ClientTypesWM.BaseControls;
using GlobalTypesWM;
using GlobalTypes;

namespace ClientTypesWM.Forms
{
	public abstract class ApplyCancelListForm : MenuBasedForm
	{
		private OwnerDrawList list;

		protected abstract Point GetClientZeroPoint();
		protected abstract void OnClickListItem(OwnerDrawListItem selectedItem);
		protected abstract void FillListItems(OwnerDrawList list);
		protected abstract void ProcessApplyButtonClick();

		public ApplyCancelListForm()
			: base(Localizer.Instance.Translate(Constants.Strings.Apply), Localizer.Instance.Translate(Constants.Strings.Cancel))
		{
			// GetClientZeroPoint and FillListItems run from this base constructor, so their
			// overrides execute before the derived constructor body and must not rely on state it
			// sets up.
			list = new OwnerDrawList(-1 * GetClientZeroPoint().Y);
			FillListItems(list);
			list.ClickItem += OnClickListItem;
			// Added through VisualCollection.Add, which hands the list's Invalidate on to the form.
			Canvas.Children.Add(list);
		}

        public OwnerDrawList List
        {
            get
            {
                return list;
            }
        }

		protected virtual void ProcessCancelButtonClick()
		{
			WantCloseView();
		}

		private void UpdateListSize()
		{
			list.Top = ClientRectangle.Top;
			list.Left = ClientRectangle.Left;
			list.Width = ClientRectangle.Width;
			list.Height = (ClientRectangle.Height - Menu.Height);
		}

		protected override void OnResize(EventArgs e)
		{
			UpdateListSize();
			base.OnResize(e);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// Sizing is reapplied with the list's resize handling off, and the finally block turns
			// it back on even if sizing throws.
			list.DisableResize();
			try
			{
				UpdateListSize();
			}
			finally
			{
				list.EnableResize();
			}
			base.OnPaint(e);
		}

		protected override void MenuBarItemSelected(MenuBarItem barItem)
		{
			// Only the item at index 1 cancels; every other item applies.
			if (barItem == Menu.Items[1])
			{
				ProcessCancelButtonClick();
			}
			else
			{
				ProcessApplyButtonClick();
			}
		}
	}
}
