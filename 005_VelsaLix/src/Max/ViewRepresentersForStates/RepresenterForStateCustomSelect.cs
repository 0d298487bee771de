/*
 * Drives the driver-terminal state that shows a server-described selection list. The constructor
 * requires a custom-select change-state info, obtains a customizing list view from the factory,
 * and attaches its handlers. It passes the list descriptor to the view and subscribes to the
 * controller's list updates. User selections flow from the view to the controller, and updates
 * from the controller flow into the view. Closing the view, or Dispose, detaches the view's
 * handlers and disposes the view. Closing also sends a back command.
 */
using System;
using System.Collections.Generic;
using Max.Client;
using Max.Communications;
using Max.TerminalTypes;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;
using ClientTypesWM;
using GlobalTypes;

namespace Max.ViewRepresentersForStates
{
	public class RepresenterForStateCustomSelect : RepresenterForDriverTerminalState
	{
		public RepresenterForStateCustomSelect(ClientController clientController, TerminalChangeStateInfo changeStateInfo)
			: base(clientController)
		{
			// The cast to TerminalChangeStateInfo_CustomSelect at the end of the constructor
			// depends on this check.
			TestParams.ArgTrue(changeStateInfo is TerminalChangeStateInfo_CustomSelect);

			// The factory result is cast with as, so a view of another type becomes null and is
			// caught by the next check.
			CustomSelectView = DriverTerminalViewsFactory.GetClientView(ViewType.CustomizingList) as ICustomizingListView;
			TestParams.ArgNotNull(CustomSelectView);
			CustomSelectView.OnCloseView += new EventHandler(CustomizingMessageView_OnCloseView);
			CustomSelectView.OnCustomListItemSelected += new CustomListItemSelectedDelegate(CustomSelectView_OnCustomListItemSelected);
			CustomSelectView.OnListItemSelected += new CustomizingListItemSelectedDelegate(CustomSelectView_OnListItemSelected);

			// Работа с базой таблиц на клиенте
			CustomSelectView.OnGetTable += new RequetTableInfoDelegate(CustomSelectView_OnGetTable);
			CustomSelectView.OnGetTableRow += new RequetTableRowInfoDelegate(CustomSelectView_OnGetTableRow);
			CustomSelectView.OnAddWaitTableInfo += new AddWaitTableInfoDelegate(CustomSelectView_OnAddWaitTableInfo);
			CustomSelectView.OnAddWaitTableRowInfo += new AddWaitTableRowInfoDelegate(CustomSelectView_OnAddWaitTableRowInfo);
			CustomSelectView.OnCheckIsWaiting += new EventHandler(CustomSelectView_OnCheckIsWaiting);
			CustomSelectView.OnWaiting += new WaitingDelegate(CustomSelectView_OnWaiting);

			// The descriptor is applied only after every handler is attached.
			CustomSelectView.SetCustomListParams(((TerminalChangeStateInfo_CustomSelect)changeStateInfo).SelectListViewDescriptor);

			// This subscription is removed in Dispose, not when the view closes, so the handler
			// can still run after the view is gone. Its null check covers that case.
			DriverTerminalClientController.OnUpdateCustomSelectList += new OnUpdateCustomSelectDelegate(DriverTerminalClientController_OnUpdateCustomSelectList);
		}

		/// <summary>
		/// Forwards the list id, all selected item ids and the pressed command code together.
		/// </summary>
		private void CustomSelectView_OnListItemSelected(Int16 idList, List<String> idListItems, TerminalCommandCodes selectedCommandCode)
		{
			if (DriverTerminalClientController != null)
			{
				// Сообщаем ядру об нажатии пользователем элемента списка
				DriverTerminalClientController.ListItemSelected(idList, idListItems, selectedCommandCode);
			}
		}

		private void DriverTerminalClientController_OnUpdateCustomSelectList(List<CustomListItem> updateItems)
		{
			if (CustomSelectView != null)
			{
				CustomSelectView.UpdateCustomSelect(updateItems);
			}
		}

		private void CustomSelectView_OnCustomListItemSelected(String idListItem)
		{
			// A null or empty id shows an error and is never sent to the controller.
			if (String.IsNullOrEmpty(idListItem))
			{
				ShowError("Вы не можете выбрать указанный пункт списка");
				return;
			}

			// Сообщаем ядру о том, что пользователь выбрал пункт списка
			if (DriverTerminalClientController != null)
			{
				DriverTerminalClientController.ListItemSelected(idListItem);
			}
		}

		/// <summary>
		/// Order matters: the view is closed and disposed first, then the back command is sent.
		/// </summary>
		private void CustomizingMessageView_OnCloseView(Object sender, EventArgs e)
		{
			CloseView(CustomSelectView);

			DisposeCustomSelectView();

			// Иначе есть вероятность для нулевого таймера вновь возникновения того же сообщения,
			// хотя на момент открытия MessageView происходила выдача и сразу же погашение сообщения с ОШ
			if (DriverTerminalClientController != null)
			{
				DriverTerminalClientController.ExecuteCommand(0, TerminalCommandCodes.CMD_WANT_BACK);
			}
		}

		public override void ShowMainForm()
		{
			ShowView(CustomSelectView);
		}

		/// <summary>
		/// Detaches every view handler attached in the constructor before disposing the view. It
		/// then nulls the property, so repeated calls do nothing and later null checks skip the
		/// view.
		/// </summary>
		private void DisposeCustomSelectView()
		{
			if (CustomSelectView != null)
			{
				CustomSelectView.OnCustomListItemSelected -= this.CustomSelectView_OnCustomListItemSelected;
				CustomSelectView.OnCloseView -= this.CustomizingMessageView_OnCloseView;
				CustomSelectView.OnListItemSelected -= CustomSelectView_OnListItemSelected;

				// Работа с базой таблиц на клиенте
				CustomSelectView.OnGetTable -= CustomSelectView_OnGetTable;
				CustomSelectView.OnGetTableRow -= CustomSelectView_OnGetTableRow;
				CustomSelectView.OnAddWaitTableInfo -= CustomSelectView_OnAddWaitTableInfo;
				CustomSelectView.OnAddWaitTableRowInfo -= CustomSelectView_OnAddWaitTableRowInfo;
				CustomSelectView.OnCheckIsWaiting -= CustomSelectView_OnCheckIsWaiting;
				CustomSelectView.OnWaiting -= CustomSelectView_OnWaiting;

				CustomSelectView.DisposeView();
				CustomSelectView = null;
			}
		}

		public override void Dispose()
		{
			if (DriverTerminalClientController != null)
			{
				// A new delegate instance still removes the earlier subscription, because delegate
				// equality compares the target and the method.
				DriverTerminalClientController.OnUpdateCustomSelectList -= new OnUpdateCustomSelectDelegate(DriverTerminalClientController_OnUpdateCustomSelectList);
			}
			DisposeCustomSelectView();

			base.Dispose();
		}

		/// <summary>
		/// Only the caption is used; subStates is ignored.
		/// </summary>
		public override void UpdateCurrentInfo(String info, List<byte> subStates)
		{
			if (CustomSelectView != null)
			{
				CustomSelectView.GlobalCaption = info;
			}
		}

		/// <summary>
		/// Returns null once the view has been closed or disposed.
		/// </summary>
		public override IClientView GetCurrentMainView()
		{
			return CustomSelectView;
		}

		private ICustomizingListView CustomSelectView { get; set; }
	}
}
