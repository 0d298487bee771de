/*
 * Driver message form built on the text message view. The first menu item raises OnSendMessage
 * with the typed text and then closes the view. The second opens a menu that can raise
 * OnGetStandartMessages or cancel. SetStandartMessages shows a list of ready texts as a menu and
 * copies the chosen text into the editor, where the driver can still change it before sending.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TaxiGlobalTypes.DriverTerminals;
using Max.Resources;
using System.Diagnostics;
using Max.Client;
using ClientTypesWM;
using ClientTypesWM.Forms;
using ClientTypesWM.BaseControls;
using static ClientTypesWM.Constants;
using CommunicationsWM;
using GlobalTypesWM;

namespace Max.ViewRepresentersForStates.Views
{
	/// <summary>
	/// Класс визуализации формы отправки стандартного сообщения водителем
	/// </summary>
	public class ViewSendStandartMessage : ViewSendTextMessage, ISendStandartMessageView
	{
		#region Fields

		/// <summary>
		/// Ids of the extra menu items; the result from ButtonsMenuForm is compared with them
		/// below.
		/// </summary>
		private const string ID_COMMAND_GET_STANDART_MESSAGES = "1";
		private const string ID_COMMAND_CANCEL = "2";

		protected List<ButtonsListItem> extraCommands;

		#endregion

		#region Constructors

		public ViewSendStandartMessage()
		{
			Caption = ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_MSG);
			MenuBar.Items[1].Text = Localizer.Instance.Translate(Strings.Advance);

			extraCommands = new List<ButtonsListItem>();
			extraCommands.Add(new ButtonsListItem(ID_COMMAND_GET_STANDART_MESSAGES, ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_MESSAGE)));
			extraCommands.Add(new ButtonsListItem(ID_COMMAND_CANCEL,
				ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_CANCEL)));
			// Has an empty id; an empty result is ignored below, so choosing this item changes
			// nothing.
			extraCommands.Add(new ButtonsListItem(String.Empty, Localizer.Instance.Translate(Strings.Close)));
		}

		#endregion

		#region Events

		public event EventHandler OnGetStandartMessages;
		public override event SendMessageDelegate OnSendMessage;

		#endregion

		#region Methods

		protected override void MenuBar_MenuBarItemSelected(MenuBarItem barItem)
		{
			try
			{
				if (barItem == MenuBar.Items[0])
				{
					if (OnSendMessage != null)
					{
						OnSendMessage(EditingText);
					}
					// Closes even when no handler is attached, in which case the text goes
					// nowhere.
					WantCloseView();
				}
				else if (barItem == MenuBar.Items[1])
				{
					string result = ButtonsMenuForm.ShowDlg(this, 2, Program.taxiClientController.Options, extraCommands);
					// Gives focus back to this view after the modal menu.
					Focus();

					if (!String.IsNullOrEmpty(result))
					{
						switch (result)
						{
							case ID_COMMAND_CANCEL:
								WantCloseView();
								break;
							case ID_COMMAND_GET_STANDART_MESSAGES:
								if (OnGetStandartMessages != null)
								{
									OnGetStandartMessages(this, EventArgs.Empty);
								}
								break;
							// Any other non-empty result throws, and the general catch below logs
							// it.
							default:
								throw new NotSupportedException("Данная команда не поддерживается: " + result);
						}
					}
				}
			}
			catch (WMException_NoServerConnection ex)
			{
				// A lost server connection is logged and also shown to the driver as a short
				// message.
				ExceptionUtils.Process("Ошибка при обработке команды", ex);
				ClientExceptionUtils.ProcessShort(ex.Message);
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка при обработке команды", ex);
			}
		}

		/// <summary>
		/// Метод установки списка стандартных сообщений
		/// </summary>
		/// <param name="standartMessages">Стандартные сообщения</param>
		public void SetStandartMessages(List<string> standartMessages)
		{
			try
			{
				if (standartMessages != null)
				{
					// Ids are the list positions as strings. For two messages the ids are "0" and
					// "1", so picking the second returns "1", which Int32.Parse turns back into
					// index 1.
					List<ButtonsListItem> items = new List<ButtonsListItem>();
					int idMessage = 0;
					foreach (string standartMessage in standartMessages)
					{
						string id = idMessage.ToString();

						items.Add(new ButtonsListItem(id, standartMessage));
						idMessage++;
					}
					// Trailing close item with an empty id; choosing it leaves the text unchanged.
					items.Add(new ButtonsListItem(String.Empty, Localizer.Instance.Translate(Strings.Close)));

					string result = ButtonsMenuForm.ShowDlg(this, 8, Program.taxiClientController.Options, items);
					Focus();

					if (!String.IsNullOrEmpty(result))
					{
						EditingText = standartMessages[Int32.Parse(result)];
					}
				}
				else
				{
					// Only a null list shows this notice; an empty list still opens the menu with
					// just the close item.
					MessageForm.ShowDlg(this, "Стандартные сообщения отсутствуют");
				}
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка при получении списка стандратных сообщений", ex);
			}
		}
		#endregion
	}
}
