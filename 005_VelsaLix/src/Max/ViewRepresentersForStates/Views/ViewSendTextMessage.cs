/*
 * Message-sending screen built on the on-screen keyboard form: the first menu item passes the
 * typed text to OnSendMessage subscribers and closes the view, and the second only closes it.
 */
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using static ClientTypesWM.Constants;
using Max.Controls;

namespace Max.ViewRepresentersForStates.Views
{
	public class ViewSendTextMessage : TerminalTextEditForm, ISendTextMessageView
	{
		public ViewSendTextMessage()
		{
			Caption = "Отправить сообщение";
			MenuBar.Items[0].Text = Localizer.Instance.Translate("Отправить");
			MenuBar.Items[1].Text = Localizer.Instance.Translate(Strings.Close);
			MenuBar.MenuBarItemSelected += MenuBar_MenuBarItemSelected;
		}

		protected virtual void MenuBar_MenuBarItemSelected(MenuBarItem barItem)
		{
			try
			{
				if (barItem == MenuBar.Items[0])
				{
					// Without subscribers the text is dropped but the view still closes;
					// exceptions go to ClientExceptionUtils.Process.
					if (OnSendMessage != null)
						OnSendMessage(EditingText);

					WantCloseView();
				}
				else if (barItem == MenuBar.Items[1])
					WantCloseView();
			}
			catch (System.Exception e)
			{
				ClientExceptionUtils.Process("Ошибка при обработке команды", e);
			}
		}

		public virtual event SendMessageDelegate OnSendMessage;
	}
}
