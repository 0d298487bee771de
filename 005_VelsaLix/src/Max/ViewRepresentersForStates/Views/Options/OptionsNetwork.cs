/*
 * Shows login, password and server as a three-row owner-drawn options list and lets the user edit
 * each row in a text dialog. A click passes the row id to EditListItem, which reads the current
 * value by id, shows TextEditForm, and on confirmation writes the value back through the matching
 * property. Each property setter updates its row text and invalidates the canvas only when the
 * value changes. The controller's Hide flags decide whether a row shows "***" instead of its
 * value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ClientTypesWM.BaseControls;
using ClientTypesWM.Forms;
using GlobalTypesWM;
using Max.Controls;

namespace Max.ViewRepresentersForStates.Views.Options
{
	public class OptionsNetwork : OptionsPart, IOptionsNetworkClientView
	{
		public string login;
		public string password;
		public string servers;

		/// <summary>
		/// These ids also serve as row indexes, since the setters parse them with int.Parse to
		/// index List.Items. They must stay "0", "1" and "2" in the order FillListItems adds the
		/// rows, and must match the literal cases in the switch methods.
		/// </summary>
		private string listIdLogin = "0";
		private string listIdPassword = "1";
		private string listIdServers = "2";

		public OptionsNetwork()
			: base()
		{
		}

		protected override void FillListItems(OwnerDrawList list)
		{
			List<OwnerDrawListItem> listItems = list.Items;
			List<OwnerDrawListItem> newList = new List<OwnerDrawListItem>();

			newList.Add(new OwnerDrawListItem_NamedValue(listIdLogin, "Логин", (Program.taxiClientController.HideLogin) ? "***" : Login));
			newList.Add(new OwnerDrawListItem_NamedValue(listIdPassword, "Пароль", (Program.taxiClientController.HidePassword) ? "***" : Password));
			newList.Add(new OwnerDrawListItem_NamedValue(listIdServers, "Сервер", (Program.taxiClientController.HideServers) ? "***" : Servers));
			listItems.AddRange(newList);
		}

		protected override void OnClickListItem(OwnerDrawListItem selectedItem)
		{
			EditListItem(selectedItem.Id);
		}

		public string Login
		{
			get
			{
				return (login);
			}
			set
			{
				if (login != value)
				{
					login = value;
					List.Items[int.Parse(listIdLogin)].Text = (Program.taxiClientController.HideLogin) ? "***" : login;
					Canvas.OnInvalidate();
				}
			}
		}

		public string Password
		{
			get
			{
				return (password);
			}
			set
			{
				if (password != value)
				{
					password = value;
					List.Items[int.Parse(listIdPassword)].Text = (Program.taxiClientController.HidePassword) ? "***" : password;
					Canvas.OnInvalidate();
				}
			}
		}

		public string Servers
		{
			get
			{
				return (servers);
			}
			set
			{
				if (servers != value)
				{
					servers = value;
					List.Items[int.Parse(listIdServers)].Text = (Program.taxiClientController.HideServers) ? "***" : servers;
					Canvas.OnInvalidate();
				}
			}
		}

		private void UpdateListContent()
		{
			List.UpdateItem(listIdLogin, (Program.taxiClientController.HideLogin) ? "***" : Login);
			List.UpdateItem(listIdPassword, (Program.taxiClientController.HidePassword) ? "***" : Password);
			List.UpdateItem(listIdServers, (Program.taxiClientController.HideServers) ? "***" : Servers);
		}

		private string GetCurrentTextForEdit(string idItem)
		{
			switch (idItem)
			{
				case "0":
					return Login;
				case "1":
					return Password;
				case "2":
					return Servers;
				default:
					// Any id other than the three above throws here, and EditListItem catches the
					// exception and reports it.
					throw new Exception(string.Format("Невозможно получить текст.{1}Неподдерживаемый тип элемента: {0}", idItem, Environment.NewLine));
			}
		}

		private void SetCurrentText(string idItem, string strForEdit)
		{
			switch (idItem)
			{
				case "0":
					Login = strForEdit;
					break;
				case "1":
					Password = strForEdit;
					break;
				case "2":
					Servers = strForEdit;
					break;
				default:
					throw new Exception(string.Format("Невозможно задать текст.{1}Неподдерживаемый тип элемента: {0}", idItem, Environment.NewLine));
			}
			// Refreshes all three rows through UpdateItem after the setter, so the masking is
			// applied again even when the value was unchanged and the setter did nothing.
			UpdateListContent();
		}

		private void EditListItem(string idItem)
		{
			try
			{
				string strForEdit = GetCurrentTextForEdit(idItem);
				// Passes the Hide flag of the edited row to the dialog: login for "0", password
				// for "1", servers otherwise. Only a true result commits the edited text.
				if (TextEditForm.ShowDlg(
						this,
						AvalibleLetters.ABC | AvalibleLetters.NumsAllDash,
						AvalibleLetters.ABC,
						ref strForEdit,
                        idItem.Equals("0") ? Program.taxiClientController.HideLogin: idItem.Equals("1") ? Program.taxiClientController.HidePassword : Program.taxiClientController.HideServers,
						0))
				{
					SetCurrentText(idItem, strForEdit);
				}
			}
			catch (Exception ex)
			{
				ExceptionUtils.Process("Ошибка при показе редактора", ex);
			}
		}
	}
}
