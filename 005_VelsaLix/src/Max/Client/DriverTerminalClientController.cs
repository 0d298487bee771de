/*
 * Runs a driver's taxi terminal: it turns server events into terminal state changes and UI events,
 * and carries one active order through its sub-states from taking the order to completion. The
 * order's cost is built from server pricing, waiting, idle time, the taxometer and manually added
 * margins. The figures go into OrderJournal, which is saved and later sent to the server. UI
 * commands enter through ExecuteCommand, which either handles them locally through
 * ProcessedCommandOnOrder and the transition table or sends them as packets. Connection, GPS and
 * journal checks run as thread-pool work items, each guarded by a busy flag and a lock. Update
 * download, unpacking and launch, plus GPS, sound and login-hiding options, are handled here too.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Max.Communications;
using ClientTypesWM;
using CommunicationsWM.Sockets;
using GlobalTypes.Diagnostics;
using TaxiGlobalTypes.Terminals;
using TaxiGlobalTypes.DriverTerminals;
using VelsaLix.Terminals;
using TaxiExchangeTypes.Terminals;
using Max.Resources;
using System.Windows.Forms;
using GlobalTypes;
using Max.Properties;
using GPSWM;
using CommunicationsWM;
using VelsaLix.Java.Packets;
using GlobalTypesWM.Diagnostics;
using GlobalTypesWM;
using System.Diagnostics;
using GPSWM.Devices;
using System.Threading;
using GPSWM.Devices.Serial;
using TaxiExchangeTypes.CampaignForClients;
using RepositoryApp.RoundRules;
using Max.TerminalTypes;
using ClientTypesWM.UI.ColorSchemes;
using System.Media;
using Timer = System.Windows.Forms.Timer;

namespace Max.Client
{
	public class DriverTerminalClientController : ClientTypesWM.ClientController
	{
        /// <summary>
        /// Interval of the WinForms timer that, while not connected and not cancelled, forces a new
        /// connection attempt after rotating the server list; ConnectToServer re-arms it, and a
        /// successful or denied connect cancels it.
        /// </summary>
        private const int RESET_CONNECTION_TIMOUT_MS = 30000;

		/// <summary>
		/// Milliseconds added to ArriveDelta, which turns negative once the reference time has
		/// passed, to judge lateness: with 180000, a delta of -200000 gives -20000, which is below
		/// zero, so the driver counts as late; a delta of -100000 gives 80000 and does not.
		/// </summary>
		private const double MAX_DELAY = 180000;

		/// <summary>
		/// When the terminal first enters OnOrder, an order whose arrive time is more than this
		/// many minutes in the past is flagged IsOrderDelayed; for example an arrive time 6 minutes
		/// ago gives 6 &gt; 5. Delayed orders start the waiting count at the current time instead
		/// of at the arrive time.
		/// </summary>
		private const int MaxDelayMinutes = 5;

		/// <summary>
		/// Interval of the custom list refresh timer in milliseconds; each tick only sends a
		/// refresh query once the list's own RefreshQueryInterval in seconds has passed since the
		/// last one.
		/// </summary>
		private const int FIRST_CUSTOM_SELECT_UPDATE_QUERY_MAX_DELAY = 1000;

		/// <summary>
		/// The area search timer ticks once a second and moves through its steps on each tick.
		/// </summary>
		private const int GpsSearchAreaTimerInterval = 1000;

		/// <summary>
		/// Total milliseconds the area search may run, measured from BeginSearchAreaByGPS, before
		/// ticks report that the area could not be found.
		/// </summary>
		private const double GpsSearchAreaMaxTimeInterval = 60000;

		/// <summary>
		/// Upper bound exposed through SoundVolumeForNewOrderMax and also the default returned when
		/// no volume option is stored.
		/// </summary>
		private const int MAX_MELODY_VOLUME = 5;

		#region GPS

		#region GPSDataSender

		/// <summary>
		/// Created by StartSendGPSData after a successful connect when the session asks for GPS
		/// data; the previous instance is disposed first so that only one of these timers ticks.
		/// </summary>
		Timer gpsDataSender;

		/// <summary>
		/// The interval comes from session parameters in seconds and is converted to the
		/// milliseconds the WinForms timer expects, so 15 becomes 15000.
		/// </summary>
		private void StartSendGPSData(int sendGPSDataIntervalSec)
		{
			if (gpsDataSender != null)
			{
				gpsDataSender.Dispose();
			}

			gpsDataSender = new Timer();
			gpsDataSender.Interval = sendGPSDataIntervalSec * 1000;
			gpsDataSender.Tick += new EventHandler(gpsDataSender_Tick);
			gpsDataSender.Enabled = true;
		}

		/// <summary>
		/// Runs on the UI thread. A position is sent only while GPS is active, and any exception is
		/// logged here so that one failed send does not escape the timer's event.
		/// </summary>
		void gpsDataSender_Tick(object sender, EventArgs e)
		{
			try
			{
				if (GPSEnvironment.IsActiveGPS)
				{
					Location location = GPSEnvironment.CurrentLocation;
					SendGPSData(location.Lat, location.Lon, GPSEnvironment.AvgSpeed, GPSEnvironment.Direction);
				}
			}
			catch (Exception ex)
			{
				ExceptionUtils.Process("Ошибка при отправке данных GPS-приёмника", ex);
			}
		}

		#endregion

		#endregion

		#region Внутренний класс StateToStateMapItem

		/// <summary>
		/// One row of the command-driven transition table: a command moves the order to
		/// DestinationState only when the current sub-state equals CurrentState.
		/// </summary>
		private class StateToStateMapItem
		{
			public StateToStateMapItem(TerminalCommandCodes commandCode, OnOrderSubState currentState, OnOrderSubState destinationState)
			{
				this.CommandCode = commandCode;
				this.CurrentState = currentState;
				this.DestinationState = destinationState;
			}

			public TerminalCommandCodes CommandCode{get;set;}

			public OnOrderSubState CurrentState { get; set; }

			public OnOrderSubState DestinationState { get; set; }
		}

		#endregion

		/// <summary>
		/// Searched front to back by ProcessedCommandOnOrder; the first row that matches both the
		/// command and the current sub-state wins. A command listed twice, such as
		/// CMD_Order_WithClient, works from either of its source states.
		/// </summary>
		List<StateToStateMapItem> fromStateToStateMap;

		#region Constructor

		/// <summary>
		/// Subscribes to every server event that Dispose unsubscribes and builds the map of which
		/// command moves the order from which sub-state to which.
		/// </summary>
		public DriverTerminalClientController(TaxiServerRepresenter server)
			: base(server, VE.OptionsFileName)
		{
			TaxiServerRepresenter.OnPromptConnect += new ServerEventHandler(server_OnPromptConnect);
			TaxiServerRepresenter.OnConnect += new ServerEventHandler(server_OnConnect);
			TaxiServerRepresenter.OnChangeState += new OnChangeStateDelegate(ChangeState);
			TaxiServerRepresenter.OnConnectionFailed += new EventHandler(server_OnConnectionFailed);
			TaxiServerRepresenter.OnDisconnectFromServer += new EventHandler(server_OnDisconnectFromServer);
			TaxiServerRepresenter.OnPing += new EventHandler(server_OnPing);
			TaxiServerRepresenter.OnShowCustomList += new OnShowCustomListDelegate(server_OnShowCustomList);
			TaxiServerRepresenter.OnShowCustomGrid += new OnShowCustomListDelegate(server_OnShowCustomGrid);
			TaxiServerRepresenter.OnUpdateCurrentInfo += new OnUpdateCurrentInfoDelegate(server_OnUpdateCurrentInfo);
			TaxiServerRepresenter.OnMessageFromServer += new OnMessageFromServerDelegate(server_OnMessageFromServer);
			TaxiServerRepresenter.OnUpdateCustomSelectList += new OnUpdateCustomSelectListDelegate(server_OnUpdateCustomSelectList);
			TaxiServerRepresenter.OnOrderJournalPartRecived += new OnOrderJournalPartRecivedDelegate(server_OnOrderJournalPartRecived);
			TaxiServerRepresenter.OnStandartMessagesRecived += new StandartMessagesRecivedDelegate(server_OnStandartMessagesRecived);
			TaxiServerRepresenter.OnUpdateFileDataRecived += new UpdateFileDataRecivedDelegate(server_OnUpdateFileDataRecived);
			TaxiServerRepresenter.OnUpdateFileDataPartRecived += new UpdateFileDataPartRecivedDelegate(server_OnUpdateFileDataPartRecived);
			TaxiServerRepresenter.OnNeedUpdate += new EventHandler(server_OnNeedUpdate);
			TaxiServerRepresenter.OnChangeOnOrderSubState += new ChangeOnOrderSubStateDelegate(TaxiServerRepresenter_OnChangeOnOrderSubState);
			TaxiServerRepresenter.OnCustomListUpdate += new CustomListUpdateDelegate(server_OnCustomListUpdate);
			TaxiServerRepresenter.OnInitConnectionFail += new EventHandler(server_OnInitConnectionFail);
			TaxiServerRepresenter.OnSignal += new RaiseSignalDeleagte(server_OnSignal);
			TaxiServerRepresenter.OnAlertConfirm += new EventHandler(server_OnAlertConfirm);
			TaxiServerRepresenter.OnShowWaitingClient += new Max.Communications.TaxiServerRepresenter.EventHandlerClientNotifiedToExit(server_OnShowWaitingClient);
			TaxiServerRepresenter.OnInputValuesRequest += new InputValuesRequestDeleagte(server_OnInputValuesRequest);
			TaxiServerRepresenter.OnCurrentOrderPricingChanged += new CurrentOrderPricingChangedDelegate(server_OnCurrentOrderPricingChanged);

			// The order screens offer these commands as their left buttons: "Выехал" after taking
			// the order, "Подъехал" or "С клиентом" after leaving, "С клиентом" while waiting and
			// "Заказ завершен" with the client.
			fromStateToStateMap = new List<StateToStateMapItem>();
			fromStateToStateMap.Add(new StateToStateMapItem(TerminalCommandCodes.CMD_Order_HasLeft, OnOrderSubState.TookOrder, OnOrderSubState.HasLeft));
			fromStateToStateMap.Add(new StateToStateMapItem(TerminalCommandCodes.CMD_Order_Rode, OnOrderSubState.HasLeft, OnOrderSubState.Waiting));
			fromStateToStateMap.Add(new StateToStateMapItem(TerminalCommandCodes.CMD_Order_WithClient, OnOrderSubState.HasLeft, OnOrderSubState.WithClient));
			fromStateToStateMap.Add(new StateToStateMapItem(TerminalCommandCodes.CMD_Order_WithClient, OnOrderSubState.Waiting, OnOrderSubState.WithClient));
			fromStateToStateMap.Add(new StateToStateMapItem(TerminalCommandCodes.CMD_Order_Complited, OnOrderSubState.WithClient, OnOrderSubState.Complited));
		}

		#endregion

		#region ManualAddedMargins

		/// <summary>
		/// Делегат для выбора отдельной ручной наценки
		/// </summary>
		/// <param name="caption">Заголовок окна выбора</param>
		/// <param name="margins">Список ручных наценок</param>
		/// <returns>Выбранная наценка</returns>
		public delegate TaxiExchangeTypes.Terminals.MarginInfoForManualAdding SelectManualAddedMarginInfoDelegate(string caption, List<TaxiExchangeTypes.Terminals.MarginInfoForManualAdding> margins);
		/// <summary>
		/// Метод для выбора отдельной ручной наценки
		/// </summary>
		public SelectManualAddedMarginInfoDelegate SelectManualAddedMarginInfo;

        /// <summary>
        /// Делегад для запроса значения для "наценки по километрам" или "наценки по времени"
        /// </summary>
        /// <param name="inputPrompt"></param>
        /// <returns></returns>
        public delegate bool QueryInputValueDelegate(string inputPrompt, ref double inputValue);
        /// <summary>
        /// Метод для запроса значения для "наценки по километрам" или "наценки по времени"
        /// </summary>
        public QueryInputValueDelegate QueryInputValueMethod;

        /// <summary>
        /// Делегат для выбора нескольких ручных наценок для удаления
        /// </summary>
        /// <param name="caption">Заголовок окна выбора</param>
        /// <param name="margins">Список ручных наценок</param>
        /// <returns>Выбранная наценка</returns>
        public delegate TaxiExchangeTypes.Terminals.MarginInfoForManualAddingBase SelectManualAddedMarginsInfoDelegate(string caption, List<TaxiExchangeTypes.Terminals.MarginInfoForManualAddingBase> margins);
        /// <summary>
        /// Метод для выбора нескольких ручных наценок для удаления
        /// </summary>
        public SelectManualAddedMarginsInfoDelegate SelectManualAddedMarginsInfo;
        
        /// <summary>
		/// Возникает при изменении списка ручных наценок
		/// </summary>
		public event EventHandler OnChangedManualAddedMarginsSet;

		#endregion

		#region CurrentOnOrderSubState

		/// <summary>
		/// The property setter only assigns when the value differs, and several methods read this
		/// field directly, so both paths see the same value. ChangeOnOrderSubState assigns it in a
		/// finally block.
		/// </summary>
		public OnOrderSubState currentOnOrderSubState;

		public OnOrderSubState CurrentOnOrderSubState
		{
			get { return currentOnOrderSubState; }
			set
			{
				if (this.currentOnOrderSubState != value)
				{
					this.currentOnOrderSubState = value;
				}
			}
		}

		#endregion

		#region OnOrderStateInfo

		/// <summary>
		/// Set through the property when the terminal enters OnOrder and set to null when it
		/// leaves. UpdateCurrentOrderPricing writes this field directly so that the setter's
		/// waiting-start and journal-id updates are skipped.
		/// </summary>
		private Max.TerminalTypes.OnOrderStateInfoOnTerminal onOrderStateInfo;

		public Max.TerminalTypes.OnOrderStateInfoOnTerminal OnOrderStateInfo
		{
			get { return onOrderStateInfo; }
			// On a new instance, delayed orders start counting waiting from now and others from
			// their promised arrive time. The journal is tied to the order's id so that saved data
			// belongs to this order.
			set
			{
				if (this.onOrderStateInfo != value)
				{
					this.onOrderStateInfo = value;
					this.onOrderStateInfo.WaitTimeStartCalc = this.onOrderStateInfo.IsOrderDelayed ? TerminalTimeUtils.GetCurrentTime() : this.onOrderStateInfo.ArriveTime;
					OrderJournal.IdOrder = onOrderStateInfo.order_ident;
				}
			}
		}

		/// <summary>
		/// Makes ShowWithClientWindowEx act once per order; OnOrderStateReset clears it.
		/// </summary>
		private bool isProcessedShowRealWaitingClientWindow;
		/// <summary>
		/// Time of the server's notice that the client was told to come out. MinValue means no
		/// notice yet, and ArriveDelta and ProcessStopWaiting then measure time differently.
		/// </summary>
		private DateTime timeOfNotification;
		/// <summary>
		/// First moment the order entered WithClient. It is kept across repeated WithClient
		/// transitions and is used by IsAllowCompliteOrderReally to enforce the minimum time with
		/// the client.
		/// </summary>
		private DateTime withClientTimestamp;

		/// <summary>
		/// Clears everything belonging to one order: window type, sub-state, timestamps, idle and
		/// waiting totals, win discount, taxometer, recalculation timer and journal. ChangeState
		/// calls it when the terminal enters OnOrder from another state and again when it leaves
		/// OnOrder. Nulling the three taxometer events drops the UI handlers of the previous order
		/// so they are not called during the next one.
		/// </summary>
		private void OnOrderStateReset()
		{
			this.СurrentWithClientWindowType = WithClientViewType.Unknown;
			this.CurrentOnOrderSubState = OnOrderSubState.Unknown;
			this.withClientTimestamp = DateTime.MinValue;
			this.timeOfNotification = DateTime.MinValue;
			this.TotalWaitMinutes = 0;
			this.IdleCost = 0;
			this.IdleMinutes = TimeSpan.Zero;
			this.IdleStartTimestamp = DateTime.MinValue;
			this.isProcessedShowRealWaitingClientWindow = false;

			// Taxometer reads the order info, so the previous order's taxometer is disposed here
			// while that info is still present.
			if (this.Taxometer != null)
			{
				this.Taxometer.Dispose();
			}
			this.OnChangedTaxometerIntervalType = null;
			this.OnChangedTaxometerIntervalValue = null;
			this.OnChangedTaxometerPrice = null;
			this.TotalWaitMinutes = 0;
			this.WinDiscount = 0;
			if (this.taxometerRecalcTimer != null)
			{
				this.taxometerRecalcTimer.Dispose();
				this.taxometerRecalcTimer = null;
			}
			OrderJournal.ResetJournal();
		}

		#region GetWithClientViewType

		/// <summary>
		/// Получает тип того, какое окно должно сейчас показываться редактора пассажира
		/// </summary>
		/// <returns></returns>
		public WithClientViewType GetWithClientViewType(out string taxometerFailUse)
		{
			taxometerFailUse = "";

			if (CheckWithClientWindowType() == WithClientViewType.Unknown)
			{
				this.СurrentWithClientWindowType = WithClientViewType.Message;
				this.OnOrderStateInfo.TaxometerOptions = null;

				if (string.IsNullOrEmpty((string)Options.GetValue("gps_comm_port", "")))
				{
					taxometerFailUse = "GPS-приёмник не указан (Настройки > GPS)";
				}
				else
				{
					taxometerFailUse = "GPS-приёмник не подключён";
				}
			}

			// Returns the cached window type, which CheckWithClientWindowType decides once per
			// order.
			return this.СurrentWithClientWindowType;
		}

		#endregion

		/// <summary>
		/// Тип текущего окна в состоянии "С клиентом"
		/// </summary>
		private WithClientViewType СurrentWithClientWindowType
		{
			get;
			set;
		}

		/// <summary>
		/// Показывает, что в состоянии "С клиентом" показывается окно таксометра
		/// </summary>
		public bool IsTaxometer
		{
			get
			{
				return СurrentWithClientWindowType == WithClientViewType.Taxometer;
			}
		}

		/// <summary>
		/// Показывает, включён ли GPS-приёмник
		/// </summary>
		bool IsGpsDeviceOn{ get; set; }

		#region CheckWithClientWindowType

		/// <summary>
		/// Decides whether the WithClient screen is a taxometer or a plain message, and caches the
		/// answer until OnOrderStateReset or a pricing update sets it back to Unknown. With no
		/// taxometer options the answer is Message. UseTaxometerEvenNoGPS forces Taxometer. With no
		/// GPS port configured, Message is chosen and the order's taxometer options are set to
		/// null, so Taxometer returns null for the rest of the order.
		/// </summary>
		private WithClientViewType CheckWithClientWindowType()
		{
			if (this.СurrentWithClientWindowType == WithClientViewType.Unknown)
			{
				if (this.Taxometer == null)
				{
					this.СurrentWithClientWindowType = WithClientViewType.Message;
				}
				else
				{
					if (SessionParams.UseTaxometerEvenNoGPS)
					{
						this.СurrentWithClientWindowType = WithClientViewType.Taxometer;
					}
					else
					{
						if (string.IsNullOrEmpty((string)Options.GetValue("gps_comm_port", "")))
						{
							this.СurrentWithClientWindowType = WithClientViewType.Message;
							this.OnOrderStateInfo.TaxometerOptions = null;
						}
						else
						{
							if (this.IsGpsDeviceOn)
							{
								this.СurrentWithClientWindowType = WithClientViewType.Message;
								this.OnOrderStateInfo.TaxometerOptions = null;
							}
							else
							{
								this.СurrentWithClientWindowType = WithClientViewType.Taxometer;
							}
						}
					}
				}
			}

			return this.СurrentWithClientWindowType;
		}

		#endregion

		#endregion

		#region GetManualAddedMarginInfo

		private VelsaLix.Terminals.ManualAddedMarginInfo GetManualAddedMarginInfo(MarginInfoForManualAdding miAdding)
		{
			switch (miAdding.Type)
			{
				case MarginTypeForManualAdding.Fix:
					break;
				case MarginTypeForManualAdding.Time:
                    break;
				case MarginTypeForManualAdding.Distance:
                    break;
				case MarginTypeForManualAdding.Discount:
                    break;
				case MarginTypeForManualAdding.Extra:
                    break;
			}

            throw new NotSupportedException(string.Format("Данный тип наценки не поддерживается: {0}", miAdding.Type));
		}

		#endregion

		#region TotalCost

		/// <summary>
		/// Backing store for WinDiscount: the amount a win-trip campaign takes off the order,
		/// computed in TotalCost, subtracted in TotalCostEx and written to the journal by
		/// SendCompliteInfo.
		/// </summary>
		private double winDiscount;

		/// <summary>
		/// Возвращает стоимость по таксометру
		/// </summary>
		private double TaxometerPrice
		{
			get;
			set;
		}

		/// <summary>
		/// Возвращает итоговую стоимость по заказу
		/// </summary>
		public double TotalCost
		{
			// Without a manual cost, the sum is built in steps. First idle cost plus either the
			// server's fixed Cost or waiting plus taxometer cost minus server fixed margins.
			// GetMarginsCost then adds margins, and a server discount is taken off. The
			// DiscountInfo adjustment is added, the minimum applied and the result rounded.
			// Example, no fixed cost, idle 0, waiting 50, taxometer 400, one fixed margin 30:
			// 50+400-30 = 420, margins give 450, a 10% discount on 450 gives 405, minimum 300
			// keeps 405, and rounding follows.
			get
			{
				double result;

				// A cost typed in by the driver replaces every computed part; margins, discounts,
				// the minimum and rounding are not applied to it here, since
				// ProcessedCommandOnOrder already rounded it when it was entered.
				if (OrderJournal.DriverSetCostManual)
				{
					result = OrderJournal.DriverManualCost;
				}
				else
				{
					//Если используется стоимость из таксометра и стоимость по таксометру есть,
					//в число, к которому будут применяться скидки, включается ТОЛЬКО стоимость ожидания 
					//и стоимость в таксометре ЗА ВЫЧЕТОМ ФИКСИРОВАННОЙ ЧАСТИ, определённой на сервере
					double calcdCost = IdleCost + (!OnOrderStateInfo.UseFixCost ? OrderJournal.WaitCost + OrderJournal.TaxometerCost - (this.Taxometer != null ? GetOrderMarginsCost() : 0) : OnOrderStateInfo.Cost);

					//Добавляем ручные наценки, бесплатное ожидание и фиксированные наценки, входящие в минимальную стоимость
					calcdCost = GetMarginsCost(calcdCost, OnOrderStateInfo.UseFixCost);

					///Если есть скидка уже применённая на сервере, вычитаем её
					if (OnOrderStateInfo.ExistsDiscountInfo)
					{
						//Стоимость (без фиксированой части), к которой должны применяться скидки
						double costWithoutLongDelta = !OnOrderStateInfo.UseFixCost ? OrderJournal.WaitCost + OrderJournal.TaxometerCost - (this.Taxometer != null ? GetOrderMarginsCost() : 0) : OnOrderStateInfo.Cost;
						//Добавляем в  costWithoutLongDelta фиксированные наценки, которые не входят в минимальную стоимость
						if (!OnOrderStateInfo.UseFixCost && OnOrderStateInfo.FixMargins != null)
						{
							foreach (MarginInfo miFix in OnOrderStateInfo.FixMargins)
							{
								if (!miFix.DisableSumInDiscount)
								{
									costWithoutLongDelta += miFix.Cost;
								}
							}
						}
						//Добавляем в costWithoutLongDelta ВРУЧНУЮ ДОБАВЛЕННЫЕ ФИКСИРОВАННЫЕ НАЦЕНКИ (исключая по километрам и по времени давнности попадания в рассчёт скидки)
						if (OrderJournal.ManualAddedMargins != null)
						{
							foreach (MarginInfoForManualAddingBase mi in OrderJournal.ManualAddedMargins)
							{
								if (!mi.DisableSumInDiscount && !(mi is MarginInfoForManualAddingExtraOrDiscount))
								{
									costWithoutLongDelta += mi.Cost;
								}
							}
						}
						// The server discount is either an absolute amount or a percentage of
						// costWithoutLongDelta, which holds only the parts that may be discounted.
						double discountCost = 0;
						if (OnOrderStateInfo.DiscountType == TaxiExchangeTypes.Pricing.TypeDelta.AbsoluteValue)
						{
							discountCost = OnOrderStateInfo.DiscountValue;
						}
						else
						{
							// Percentage case: DiscountValue 10 on a discountable base of 450
							// gives 45, which is then subtracted from the running cost.
							discountCost = costWithoutLongDelta * OnOrderStateInfo.DiscountValue / 100;
						}
						calcdCost -= discountCost;
					}

					// The value DiscountInfo returns for the cost so far is kept in DiscountValue
					// for display and added to the cost, so its sign decides whether it raises or
					// lowers the total.
					if (OnOrderStateInfo.DiscountInfo != null)
					{
						this.DiscountValue = OnOrderStateInfo.DiscountInfo.GetValue(calcdCost);
						calcdCost += this.DiscountValue;
					}

					// A cost below the order's MinimalCost is lifted to that minimum before
					// rounding by the session rule. For example, 280 with a minimum of 300 becomes
					// 300, and RoundTypePrice and RoundPrice then round it.
					result = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(calcdCost < OnOrderStateInfo.MinimalCost ? OnOrderStateInfo.MinimalCost : calcdCost, SessionParams.RoundTypePrice, Convert.ToInt32(SessionParams.RoundPrice));
				}

				// The win-trip discount is computed here only when the driver set the cost by
				// hand. A Sum campaign takes its fixed value and any other type takes a percentage
				// of the result, so 10 on 500 gives 50. The value is capped at the result, so a
				// Sum of 700 on 500 gives 500.
				if(OnOrderStateInfo.HasWinTripInfo && OnOrderStateInfo.WinTripApplyOnSuccessOrder && OrderJournal.DriverSetCostManual)
				{
                    this.WinDiscount = OnOrderStateInfo.WinTripActionType == CampaignForClientsActionType.Sum ? OnOrderStateInfo.WinTripActionValue : result * OnOrderStateInfo.WinTripActionValue / 100;

                    if (this.WinDiscount > result)
					{
                        this.WinDiscount = result;
                    }
				}

				return result;
			}
		}

		/// <summary>
		/// The figure saved to the journal and compared on pricing updates. C# evaluates TotalCost
		/// before reading WinDiscount here, so the discount subtracted is the one that call has
		/// just computed.
		/// </summary>
		public double TotalCostEx
		{
			get
			{
				return TotalCost - WinDiscount;
			}
		}

		/// <summary>
		/// The setter skips the assignment when the value is unchanged; OnOrderStateReset sets it
		/// to zero for each new order.
		/// </summary>
		public double WinDiscount
		{
			get 
			{
				return winDiscount;
			}
			set 
			{
				if (winDiscount == value)
				{
					return;
				}
				winDiscount = value;
			}
		}

		/// <summary>
		/// Округлённая стоимость
		/// </summary>
		public double MinimalCostRounded
		{
			get
			{
				// Applies to the bare minimum the same session rounding that TotalCost applies to
				// the final cost.
				return RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(OnOrderStateInfo.MinimalCost, SessionParams.RoundTypePrice, Convert.ToInt32(SessionParams.RoundPrice));
			}
		}
        
 		/// <summary>
        /// Возвращает скидку (с округлением)
		/// </summary>
		public double DiscountValue
		{
			get;
			set;
		}

		/// <summary>
		/// Возвращает количество минут бесплатного ожидания
		/// </summary>
		public int TotalWaitMinutes
		{
			// Set by ProcessStopWaiting to free plus paid minutes, or to paid minutes alone on its
			// second path; SendCompliteInfo derives the journal's free minutes as this value minus
			// paid minutes.
			get;
			set;
		}

		/// <summary>
		/// Возвращает количество минут простоя
		/// </summary>
		public System.TimeSpan IdleMinutes
		{
			// Accumulated across idle stops by IdleComplited, which prices the whole total each
			// time; it is subtracted from the trip time at completion.
			get;
			set;
		}

		/// <summary>
		/// Возвращает итоговое количество минут простоя с учётом округления
		/// </summary>
		/// <returns></returns>
		private int GetIdleMinutesRounded()
		{
			if (OnOrderStateInfo.IdleAlgorithm != null)
			{
				return Convert.ToInt32(RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(IdleMinutes.TotalMinutes, OnOrderStateInfo.IdleAlgorithm.RoundArg_RuleType, Convert.ToInt32(OnOrderStateInfo.IdleAlgorithm.RoundSumm_RoundValue)));
			}
			return Convert.ToInt32(IdleMinutes.TotalMinutes);
		}
		
		/// <summary>
		/// Возвращает итоговое количество минут с клиентом
		/// </summary>
		public System.TimeSpan TimeMinutes
		{
			// Set when the order completes to the time since WithClientTimestamp minus waiting and
			// idle minutes, and then written to the journal in whole minutes.
			get;
			set;
		}

		#region WithClientTimestamp

		/// <summary>
		/// Overwritten at every entry into WithClient, unlike the withClientTimestamp field, which
		/// keeps the first entry for the minimum-time check.
		/// </summary>
		private DateTime WithClientTimestamp
		{
			get;
			set;
		}

		#endregion

		#endregion

		/// <summary>
		/// Отправляет информацию по выполненной поездке
		/// </summary>
		/// <param name="sendOnServer"></param>
		private void SendCompliteInfo(bool sendOnServer)
		{
			if (!OrderJournal.IsSetCompliteInfo || !sendOnServer)
			{
				if (this.Taxometer != null)
				{
					this.TaxometerPrice = this.Taxometer.TotalCost;
				}

				OrderJournal.TotalCost = this.TotalCostEx;
				OrderJournal.WinTripDiscount = this.WinDiscount;
				// Free waiting minutes are derived from the total and the paid part; 12 total with
				// 7 paid records 5 free minutes.
				OrderJournal.WaitFreeMinutes = this.TotalWaitMinutes - OrderJournal.WaitMinutes;
				OrderJournal.IsTaxometer = this.Taxometer != null;
				OrderJournal.TaxometerCost = this.TaxometerPrice;
				OrderJournal.IdleMinutes = GetIdleMinutesRounded();
				OrderJournal.TimeMinutes = Convert.ToInt32(this.TimeMinutes.TotalMinutes);
				if (this.Taxometer != null)
				{
                    // GetFullTime and IdleEx are multiplied by 60 to get seconds. For calculation
                    // types other than InFact the value goes through Convert.ToInt32, which rounds
                    // to the nearest integer, while InFact keeps the unconverted product.
                    OrderJournal.TaxometerTimeSec = (this.Taxometer.CalcType != TaxiExchangeTypes.Pricing.TaxometerCalcType.InFact ?
                        Convert.ToInt32(this.Taxometer.GetFullTime() * 60) : this.Taxometer.GetFullTime() * 60);
			        OrderJournal.TaxometerDistance = (this.Taxometer.CalcType != TaxiExchangeTypes.Pricing.TaxometerCalcType.InFact ?
                        Convert.ToInt32(this.Taxometer.GetFullDistance()) : this.Taxometer.GetFullDistance());
                    OrderJournal.TaxometerIdleSec = (this.Taxometer.CalcType != TaxiExchangeTypes.Pricing.TaxometerCalcType.InFact ?
						Convert.ToInt32(this.Taxometer.IdleEx * 60) : this.Taxometer.IdleEx * 60);
				}
				OrderJournal.СostFromServer = this.OnOrderStateInfo.Cost;
				if (sendOnServer)
				{
					OrderJournal.IsSetCompliteInfo = true;
				}
				// Saving before the send means the journal on disk already holds the figures when
				// CheckAndSend or the background check runs.
				OrderJournal.Save(null);
		
				if (sendOnServer)
				{
					OrderJournal.CheckAndSend(this);
				}
				else
				{
					CheckAndSendOrderJournal();
				}
			}
			else if (sendOnServer)
			{
				CheckAndSendOrderJournal();
			}

		}

		#region Events

		/// <summary>
		/// Возникает при показе окна "Я принял заказ"
		/// </summary>
		public event EventHandler OnShowTookOrderWindow;
		/// <summary>
		/// возникает при показе окна "Я на адресе"
		/// </summary>
		public event EventHandler OnShowHasLeftWindow;
		/// <summary>
		/// Возникает при показе окна "Ожидание клиента"
		/// </summary>
		public event EventHandler OnShowPreWaitingClientWindow;
		/// <summary>
		/// Возникает при показе окна "Начать бесплатное ожидание"
		/// </summary>
		public event EventHandler OnShowWaitingClientWindow;
		/// <summary>
		/// Возникает при показе окна "Начать платное ожидание"
		/// </summary>
		public event EventHandler OnShowWaitCostClientWindow;
		/// <summary>
		/// Возникает при показе окна "Клиент в машине"
		/// </summary>
		public event EventHandler OnShowWithClient;
		/// <summary>
		/// Возникает при показе окна "Таксометр"
		/// </summary>
		public event EventHandler OnShowTaxometer;
		/// <summary>
		/// Возникает при показе окна "Поездка завершена"
		/// </summary>
		public event EventHandler OnShowCompliteWindow;

		/// <summary>
		/// Возникает при показе окна "Я принял заказ"
		/// </summary>
		private void RaiseShowTookOrderWindowEvent()
		{
			if (this.OnShowTookOrderWindow != null)
			{
				this.OnShowTookOrderWindow(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Возникает при показе окна "Я на адресе"
		/// </summary>
		private void RaiseShowHasLeftWindowEvent()
		{
			if (this.OnShowHasLeftWindow != null)
			{
				this.OnShowHasLeftWindow(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Возникает при показе окна "Ожидание клиента"
		/// </summary>
		private void RaiseShowWaitingClientWindowEvent()
		{
			if (this.OnShowWaitingClientWindow != null)
			{
				this.OnShowWaitingClientWindow(this, EventArgs.Empty);
			}
		}

		private void RaiseShowPreWaitingClientWindow()
		{
			if (this.OnShowPreWaitingClientWindow != null)
			{
				this.OnShowPreWaitingClientWindow(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Возникает при показе окна "Начать платное ожидание"
		/// </summary>
		private void RaiseShowWaitCostClientWindowEvent()
		{
			if (this.OnShowWaitCostClientWindow != null)
			{
				this.OnShowWaitCostClientWindow(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Возникает при показе окна "Таксометр"
		/// </summary>
		private void RaiseShowTaxometerEvent()
		{
			if (this.OnShowTaxometer != null)
			{
				this.OnShowTaxometer(this, EventArgs.Empty);
			}

			// Copying the delegate to a local first keeps the null check and the call on the same
			// value even if a handler is removed in between. this.Taxometer is read without a null
			// check, so callers reach this only after CheckWithClientWindowType chose Taxometer,
			// which needs taxometer options.
			ChangedTaxometerIntervalTypeDelegate tempChangedTaxometerIntervalTypeDelegate = this.OnChangedTaxometerIntervalType;
			if (tempChangedTaxometerIntervalTypeDelegate != null)
			{
				tempChangedTaxometerIntervalTypeDelegate(this.Taxometer.CurrentIntervalType, this.Taxometer.BaseValue);
			}

			ChangedTaxometerPriceDelegate tempChangedTaxometerPriceDelegate = this.OnChangedTaxometerPrice;
			if (tempChangedTaxometerPriceDelegate != null)
			{
				// The price handed to the UI is the taxometer's TotalCostEx converted to an int,
				// which rounds to the nearest whole value.
				tempChangedTaxometerPriceDelegate(Convert.ToInt32(this.Taxometer.TotalCostEx));
			}
		}
		/// <summary>
		/// Возникает при показе окна "Клиент в машине"
		/// </summary>
		private void RaiseShowWithClientEvent()
		{
			// The plain with-client screen has no taxometer, so the recalculation timer is stopped
			// and released before that screen is raised.
			if (this.taxometerRecalcTimer != null)
			{
				this.taxometerRecalcTimer.Dispose();
				this.taxometerRecalcTimer = null;
			}

			if (this.OnShowWithClient != null)
			{
				this.OnShowWithClient(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Возникает при показе окна "Поездка завершена"
		/// </summary>
		private void RaiseShowCompliteWindowEvent()
		{
			if (this.OnShowCompliteWindow != null)
			{
				this.OnShowCompliteWindow(this, EventArgs.Empty);
			}
		}
		#endregion

		#region ArriveDelta

		/// <summary>
		/// Positive while time remains before the reference moment and negative after it. Before
		/// any notice, delayed or unscheduled orders use WaitTimeStartCalc and others their arrive
		/// time. After a notice, unscheduled orders use the arrive time and scheduled ones the
		/// notice time. For example, a reference of 10:00 seen at 10:05 gives minus five minutes,
		/// or -300000 milliseconds.
		/// </summary>
		public TimeSpan ArriveDelta
		{
			get
			{
				if (timeOfNotification == DateTime.MinValue)
				{
					return ((OnOrderStateInfo.IsOrderDelayed || !OnOrderStateInfo.SpecifiedTimeOrder) ? OnOrderStateInfo.WaitTimeStartCalc : OnOrderStateInfo.ArriveTime) - TerminalTimeUtils.GetCurrentTime();
				}
				else
				{
					return ((!OnOrderStateInfo.SpecifiedTimeOrder) ? OnOrderStateInfo.ArriveTime : timeOfNotification) - TerminalTimeUtils.GetCurrentTime();
				}
			}
		}
		#endregion

		#region ProcessStopWaiting

		/// <summary>
		/// Обрабатывает остановку бесплатного и платного ожидания
		/// </summary>
		private void ProcessStopWaiting()
		{
			//Если ТАКСИ опаздал
			if (!onOrderStateInfo.IsOrderDelayed && OnOrderStateInfo.WaitTimeStartCalc != DateTime.MinValue && timeOfNotification != DateTime.MinValue)
			{
				// Milliseconds from now to the reference moment; it is negative once the reference
				// has passed.
				double delay = ArriveDelta.TotalMilliseconds;
				if (delay + MAX_DELAY < 0 && MathUtils.IsZero(OrderJournal.WaitMinutes))
				{
					// Paid waiting needs the delta to be past the free waiting allowance as well,
					// plus a waiting algorithm; if either is missing, paid minutes and waiting
					// cost are set to zero.
					if (delay + OnOrderStateInfo.FreeWaitTimeInMillisec < 0 && OnOrderStateInfo.WaitAlgorithm != null)
					{
						//Сколько миллисекунд таксист ожидал
						int waitMinutes = Math.Abs(Math.Abs(Convert.ToInt32(delay)));

						// Integer division gives whole free minutes: an allowance of 300000
						// milliseconds gives 5. A wait of 720000 milliseconds then gives (720000 -
						// 300000) / 60000 = 7 paid minutes.
						OrderJournal.WaitFreeMinutes = OnOrderStateInfo.FreeWaitTimeInMillisec / 60000;
						OrderJournal.WaitMinutes = Convert.ToInt32((waitMinutes - OnOrderStateInfo.FreeWaitTimeInMillisec) / 60000.0);

						if (OnOrderStateInfo.WaitAlgorithm != null)
						{
							bool isRounded = false;
							// Both counts are rounded with the waiting algorithm's RoundArg rule.
							// A rounded value replaces the stored count only when the rounder
							// reports through isRounded that it applied.
							double res = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(
												OnOrderStateInfo.FreeWaitTimeInMillisec / 60000.0,
												new RoundRule(
													-1,
													Convert.ToInt32(OnOrderStateInfo.WaitAlgorithm.RoundArg_RoundValue),
													OnOrderStateInfo.WaitAlgorithm.RoundArg_RuleType,
													0),
												out isRounded);
							if (isRounded)
							{
								OrderJournal.WaitFreeMinutes = Convert.ToInt32(res);
							}

							res = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(
												OrderJournal.WaitMinutes,
												new RoundRule(
													-1,
													Convert.ToInt32(OnOrderStateInfo.WaitAlgorithm.RoundArg_RoundValue),
													OnOrderStateInfo.WaitAlgorithm.RoundArg_RuleType,
													0),
												out isRounded);

							if (isRounded)
							{
								OrderJournal.WaitMinutes = Convert.ToInt32(res);
							}

							// The algorithm is given free plus paid minutes, so it sees the whole
							// waiting time; in the example above that is 7 + 5 = 12 minutes.
							OrderJournal.WaitCost = PricingAlgorithmTimeParamsHolderUtils.Calculate(OnOrderStateInfo.WaitAlgorithm, OrderJournal.WaitMinutes + OrderJournal.WaitFreeMinutes);
						}
						else
						{
							OrderJournal.WaitCost = 0;
						}

						TotalWaitMinutes = OrderJournal.WaitFreeMinutes + OrderJournal.WaitMinutes;
						OrderJournal.TotalCost = TotalCost;
						OrderJournal.SaveAsync();
					}
					else
					{
						OrderJournal.WaitMinutes = 0;
						OrderJournal.WaitCost = 0;
					}
				}
				else
				{
					// Paid minutes may already be recorded from earlier steps. Their cost is
					// computed from the count before rounding, and the rounding only changes the
					// stored count.
					if (!MathUtils.IsZero(OrderJournal.WaitMinutes))
					{
						if (OnOrderStateInfo.WaitAlgorithm != null)
						{
							OrderJournal.WaitCost = PricingAlgorithmTimeParamsHolderUtils.Calculate(OnOrderStateInfo.WaitAlgorithm, OrderJournal.WaitMinutes);
							bool isRounded = false;
							double res = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(
												OrderJournal.WaitMinutes,
												new RoundRule(
													-1,
													Convert.ToInt32(OnOrderStateInfo.WaitAlgorithm.RoundArg_RoundValue),
													OnOrderStateInfo.WaitAlgorithm.RoundArg_RuleType,
													0),
												out isRounded);
							if (isRounded)
							{
								OrderJournal.WaitMinutes = Convert.ToInt32(res);
							}
						}
						else
						{
							OrderJournal.WaitCost = 0;
						}

						TotalWaitMinutes = OrderJournal.WaitMinutes;
						OrderJournal.TotalCost = TotalCost;
						// TotalWaitMinutes was just set to the paid minutes, so this stores zero
						// free minutes.
						OrderJournal.WaitFreeMinutes = TotalWaitMinutes - OrderJournal.WaitMinutes;
						OrderJournal.SaveAsync();
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Handles the server's notice that the client was told to come out. It acts only in
		/// Waiting and only once per order. Scheduled orders start the waiting count at their
		/// arrive time, others at the notice time. The notice time also becomes the reference that
		/// ArriveDelta and ProcessStopWaiting use.
		/// </summary>
		public void ShowWithClientWindowEx(DateTime timeOfNotification)
		{
			if (this.CurrentOnOrderSubState == OnOrderSubState.Waiting && !this.isProcessedShowRealWaitingClientWindow)
			{
				this.isProcessedShowRealWaitingClientWindow = true;
				OnOrderStateInfo.WaitTimeStartCalc = OnOrderStateInfo.SpecifiedTimeOrder ? OnOrderStateInfo.ArriveTime : timeOfNotification;
				this.timeOfNotification = timeOfNotification;
				this.RaiseShowWaitingClientWindowEvent();
			}
		}

		/// <summary>
		/// Blocks completion while the time since the first WithClient entry is positive but under
		/// SessionParams.MinTimeWithClient seconds; 40 seconds against a limit of 60 shows a
		/// warning and returns false. Other commands, a zero limit, a missing timestamp or a
		/// negative interval all pass.
		/// </summary>
		public bool IsAllowCompliteOrderReally(TerminalCommandCodes commandCode)
		{
			if (commandCode == TerminalCommandCodes.CMD_Order_Complited && currentOnOrderSubState == OnOrderSubState.WithClient && SessionParams.MinTimeWithClient > 0)
			{
				if (withClientTimestamp != DateTime.MinValue)
				{
					var interval = (TerminalTimeUtils.GetCurrentTime() - withClientTimestamp).TotalSeconds;
					if (interval > 0 && interval < SessionParams.MinTimeWithClient)
					{
						RaiseShowWarning(ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_MINIMUM_TIME_WITH_CLIENT_WARNING));
						return false;
					}
				}
			}

			return true;
		}
		

		/// <summary>
		/// Изменяет под-состояние для заказа
		/// </summary>
		/// <param name="newSubState"></param>
		private void ChangeOnOrderSubState(TaxiExchangeTypes.Terminals.OnOrderSubState newSubState, bool sendJournalToServer)
		{
			try
			{
				switch (newSubState)
				{
					case TaxiExchangeTypes.Terminals.OnOrderSubState.TookOrder:
						RaiseShowTookOrderWindowEvent();
						OrderJournal.TookOrder = TerminalTimeUtils.GetCurrentTime();
						OrderJournal.SaveAsync();
						break;
					case TaxiExchangeTypes.Terminals.OnOrderSubState.HasLeft:
						RaiseShowHasLeftWindowEvent();
						OrderJournal.HasLeft = TerminalTimeUtils.GetCurrentTime();
						OrderJournal.SaveAsync();
						break;
					case TaxiExchangeTypes.Terminals.OnOrderSubState.Waiting:

						RaiseShowPreWaitingClientWindow();
						OrderJournal.WaitingClient = TerminalTimeUtils.GetCurrentTime();

						OrderJournal.SaveAsync();

						// Delayed or unscheduled orders start counting waiting now; scheduled
						// orders that are on time keep the arrive time set by the OnOrderStateInfo
						// setter.
						if (OnOrderStateInfo.IsOrderDelayed || !OnOrderStateInfo.SpecifiedTimeOrder)
						{
							OnOrderStateInfo.WaitTimeStartCalc = TerminalTimeUtils.GetCurrentTime();
						}

						break;
					case TaxiExchangeTypes.Terminals.OnOrderSubState.WithClient:

						// Only the first entry into WithClient is stored here; later entries leave
						// it so that the minimum-time rule counts from the first.
						if (this.withClientTimestamp == DateTime.MinValue)
						{
							withClientTimestamp = TerminalTimeUtils.GetCurrentTime();
						}

						// Only a move out of Waiting finalises waiting costs; going straight from
						// HasLeft to WithClient skips it, so the waiting figures stay as they
						// were.
						if (CurrentOnOrderSubState == OnOrderSubState.Waiting)
						{
							ProcessStopWaiting();
						}
						this.WithClientTimestamp = TerminalTimeUtils.GetCurrentTime();
						
						// The taxometer is seeded and started before any window is raised, so the
						// handlers called by RaiseShowTaxometerEvent read its initial interval and
						// price.
						if (CheckWithClientWindowType() == WithClientViewType.Taxometer && Taxometer != null)
						{
							this.InitTaxometer();
						}
						// Any waiting cost first raises the paid-waiting window, then the
						// taxometer or plain with-client window follows.
						if (OrderJournal.WaitCost > 0)
						{
							RaiseShowWaitCostClientWindowEvent();
						}
						if (CheckWithClientWindowType() == WithClientViewType.Taxometer)
						{
							RaiseShowTaxometerEvent();
						}
						else
						{
							RaiseShowWithClientEvent();
						}

						OrderJournal.WithClient = TerminalTimeUtils.GetCurrentTime();
						OrderJournal.SaveAsync();

						break;
					case OnOrderSubState.Complited:
						if (CurrentOnOrderSubState == OnOrderSubState.WithClient && Taxometer != null)
						{
							if (this.taxometerRecalcTimer != null)
							{
								this.taxometerRecalcTimer.Dispose();
								this.taxometerRecalcTimer = null;
							}
						}
						if (OnOrderStateInfo.IsWinTrip)
						{
							RaiseSignal(SignalForTerminal.WinTrip);
						}

						// Trip time is the time since the latest WithClient entry minus waiting
						// and idle minutes. For example, entry at 10:00, completion at 10:30, 5
						// waiting minutes and 3 idle minutes give 22 minutes.
						TimeMinutes = TerminalTimeUtils.GetCurrentTime() - WithClientTimestamp - (TimeSpan.FromMinutes((OrderJournal.WaitMinutes + OrderJournal.WaitFreeMinutes)) + IdleMinutes);

						// With a running taxometer, the final figures are written to the journal
						// and kept locally at completion; sending happens later, through
						// SendCompliteInfo(true) or the background check.
						if (Taxometer != null && СurrentWithClientWindowType == WithClientViewType.Taxometer)
						{
							SendCompliteInfo(false);
						}
						// When idle time has a cost, the journal total is refreshed so that it
						// includes the idle part.
						if (IdleCost > 0)
						{
							OrderJournal.TotalCost = TotalCost;
							OrderJournal.SaveAsync();
						}
						if (this.OnShowCompliteWindow != null)
						{
							this.OnShowCompliteWindow(this, EventArgs.Empty);
						}

						OrderJournal.OrderComlited = TerminalTimeUtils.GetCurrentTime();
						OrderJournal.SaveAsync();
						break;
					default:
						throw new NotSupportedException(string.Format("Переход в данное под-состояние не обрабатывается: {0}", newSubState));
				}
			}
			finally
			{
				this.CurrentOnOrderSubState = newSubState;
			}
		}

		private double idleCost;

		public double IdleCost
		{
			get
			{
				return idleCost;
			}
			set
			{
				if (this.idleCost != value)
				{
					this.idleCost = value;
				}
			}
		}

		/// <summary>
		/// Возникает при изменении стоимости, рассчитанной таксометром
		/// </summary>
		public event ChangedTaxometerPriceDelegate OnChangedTaxometerPrice;
		/// <summary>
		/// Возникает при изменении текущего инетрвала таксометра
		/// </summary>
		public event ChangedTaxometerIntervalTypeDelegate OnChangedTaxometerIntervalType;
		/// <summary>
		/// Возникает при изменении текущего значения интервала таксометра
		/// </summary>
		public event ChangedTaxometerIntervalValueDelegate OnChangedTaxometerIntervalValue;

		/// <summary>
		/// Ticks every 10 seconds while the taxometer screen is active. It is disposed by
		/// OnOrderStateReset, on completion, when the plain with-client screen is shown and before
		/// InitTaxometer creates a new one.
		/// </summary>
		private Timer taxometerRecalcTimer;

		/// <summary>
		/// Инициализирует таксометр
		/// </summary>
		private void InitTaxometer()
		{
			GlobalTypes.TestParams.ArgNotNull(this.Taxometer);

			if (this.taxometerRecalcTimer != null)
			{
				this.taxometerRecalcTimer.Dispose();
				this.taxometerRecalcTimer = null;
			}

			this.taxometerRecalcTimer = new Timer();
			this.taxometerRecalcTimer.Tick += new EventHandler(taxometerRecalcTimer_Tick);
			this.taxometerRecalcTimer.Interval = 10000;
			this.taxometerRecalcTimer.Enabled = true;

			this.Taxometer.Idle = Convert.ToInt32(this.IdleMinutes.TotalMinutes);
			this.Taxometer.PriceMinimal = Convert.ToInt32(OnOrderStateInfo.MinimalCost);
			this.Taxometer.BaseCost = Convert.ToInt32(GetFixMargins());
			this.Taxometer.ExternalCost = Convert.ToInt32(OrderJournal.WaitCost);

			this.Taxometer.OnChangedPrice += new ChangedTaxometerPriceDelegate(Taxometer_OnChangedPrice);
			this.Taxometer.OnChangedIntervalType += new ChangedTaxometerIntervalTypeDelegate(Taxometer_OnChangedIntervalType);
			this.Taxometer.OnChangedIntervalValue += new ChangedTaxometerIntervalValueDelegate(Taxometer_OnChangedIntervalValue);
			this.Taxometer.Init();
		}

		/// <summary>
		/// Forwards to the controller's event so the UI subscribes to the controller, whose
		/// subscriber lists OnOrderStateReset clears for each order.
		/// </summary>
		void Taxometer_OnChangedIntervalValue(TaxometerIntervalType currentIntervalType, object value)
		{
			if (this.OnChangedTaxometerIntervalValue != null)
			{
				this.OnChangedTaxometerIntervalValue(currentIntervalType, value);
			}
		}

		void Taxometer_OnChangedIntervalType(TaxometerIntervalType newIntervalType, object value)
		{
			if (this.OnChangedTaxometerIntervalType != null)
			{
				this.OnChangedTaxometerIntervalType(newIntervalType, value);
			}
		}

		void Taxometer_OnChangedPrice(int newPrice)
		{
			if (this.OnChangedTaxometerPrice != null)
			{
				this.OnChangedTaxometerPrice(newPrice);
			}
		}

        /// <summary>
        /// Возвращает список фиксированных ручных наценок
        /// </summary>
        public List<MarginInfoForManualAddingBase> BaseMargins
        {
            // Every manually added margin that is not a MarginInfoForManualAddingExtraOrDiscount;
            // a new list is built on each read, so changing it does not touch the journal.
            get
            {
                List<MarginInfoForManualAddingBase> miList = new List<MarginInfoForManualAddingBase>();
                if (OrderJournal.ManualAddedMargins != null)
                {
                    foreach (MarginInfoForManualAddingBase miAdding in OrderJournal.ManualAddedMargins)
                    {
                        if (!(miAdding is MarginInfoForManualAddingExtraOrDiscount))
                        {
                            miList.Add(miAdding);
                        }
                    }
                }

                return miList;
            }
        }

		/// <summary>
		/// Возвращает список наценок по времени / квиломтрам / доп.
		/// </summary>
		public List<MarginInfoForManualAddingBase> ExtraMargins
		{
			// Only ExtraOrDiscount margins whose Type is Extra; returns an empty list when the
			// journal has no manual margins.
			get
			{
				List<MarginInfoForManualAddingBase> miList = new List<MarginInfoForManualAddingBase>();
				if (OrderJournal.ManualAddedMargins != null)
				{
					foreach (MarginInfoForManualAddingBase miAdding in OrderJournal.ManualAddedMargins)
					{
						if (miAdding is MarginInfoForManualAddingExtraOrDiscount && ((MarginInfoForManualAddingExtraOrDiscount)miAdding).Type == MarginTypeForManualAdding.Extra)
						{
							miList.Add(miAdding);
						}
					}
				}

				return miList;
			}
		}

		/// <summary>
		/// Возвращает список скидок
		/// </summary>
		public List<MarginInfoForManualAddingBase> DiscountMargins
		{
			// Only ExtraOrDiscount margins whose Type is Discount; as with the other two lists, a
			// fresh list is built on each read.
			get
			{
				List<MarginInfoForManualAddingBase> miList = new List<MarginInfoForManualAddingBase>();
				if (OrderJournal.ManualAddedMargins != null)
				{
					foreach (MarginInfoForManualAddingBase miAdding in OrderJournal.ManualAddedMargins)
					{
						if (miAdding is MarginInfoForManualAddingExtraOrDiscount && ((MarginInfoForManualAddingExtraOrDiscount)miAdding).Type == MarginTypeForManualAdding.Discount)
						{
							miList.Add(miAdding);
						}
					}
				}

				return miList;
			}
		}

		/// <summary>
		/// Возвращает стоимость фиксированных наценок
		/// </summary>
		/// <returns></returns>
		public double GetFixMargins()
		{
			// Sum of the server's fixed margins, or 0 when there are none; InitTaxometer and
			// UpdateCurrentOrderPricing pass it to the taxometer as its base cost.
			double result = 0;
			if (OnOrderStateInfo.FixMargins != null)
			{
				foreach (MarginInfo mi in OnOrderStateInfo.FixMargins)
				{
					result += mi.Cost;
				}
			}
			return result;
		}

		/// <summary>
		/// Возвращает стоимость фиксированных наценок
		/// </summary>
		/// <returns></returns>
		private double GetOrderMarginsCost()
		{
			List<MarginInfoForManualAddingBase> miHandAddedTimeOrDistanceMarginsForReport = new List<MarginInfoForManualAddingBase>();
			List<MarginInfoForManualAddingBase> miHandAddedTimeOrDistanceMargins = new List<MarginInfoForManualAddingBase>();

			// The same sum of server fixed margins; TotalCost subtracts it from the taxometer cost
			// when a taxometer exists.
			double result = 0;
			if (OnOrderStateInfo.FixMargins != null)
			{
				foreach (MarginInfo mi in OnOrderStateInfo.FixMargins)
				{
					result += mi.Cost;
				}

			}
			return result;
		}

		/// <summary>
		/// Возвращает стоимость стоимость ручных накрутки, фиксированных накруток, бесплатного ожиания, исходя из baseCost
		/// </summary>
		/// <param name="baseCost"></param>
		/// <returns></returns>
		private double GetMarginsCost(double baseCost, bool fixBaseCost)
		{
			List<MarginInfoForManualAddingBase> miHandAddedTimeOrDistanceMarginsForReport = new List<MarginInfoForManualAddingBase>();
			List<MarginInfoForManualAddingBase> miHandAddedTimeOrDistanceMargins = new List<MarginInfoForManualAddingBase>();
			// Order matters: fixed amounts are added first, then each Extra margin and then each
			// other ExtraOrDiscount margin is applied to the running total through GetCost. For
			// example: base 400, server fix 50 gives 450, a manual fixed 20 gives 470, and an
			// extra whose GetCost returns 10% of its argument adds 47 for 517. With fixBaseCost
			// the server fixed margins are skipped, since the fixed cost stands in their place.
			double res = baseCost;

			if (!fixBaseCost && OnOrderStateInfo.FixMargins != null)
			{
				foreach (MarginInfo mi in OnOrderStateInfo.FixMargins)
				{
					res += mi.Cost;
				}
			}

			if (OrderJournal.ManualAddedMargins != null)
			{
				foreach (MarginInfoForManualAddingBase mi in OrderJournal.ManualAddedMargins)
				{
					if (mi is MarginInfoForManualAddingExtraOrDiscount)
					{
						if (((MarginInfoForManualAddingExtraOrDiscount)mi).Type == MarginTypeForManualAdding.Extra)
						{
							miHandAddedTimeOrDistanceMarginsForReport.Add(mi);
						}
						else
						{
							miHandAddedTimeOrDistanceMargins.Add((MarginInfoForManualAddingExtraOrDiscount)mi);
						}
					}
					else
					{
						res += mi.Cost;
					}
				}
			}

			foreach (MarginInfoForManualAddingExtraOrDiscount mi in miHandAddedTimeOrDistanceMarginsForReport)
			{
				res += mi.GetCost(res);
			}

			foreach (MarginInfoForManualAddingExtraOrDiscount miExtra in miHandAddedTimeOrDistanceMargins)
			{
				res += miExtra.GetCost(res);
			}

			return res;
		}
		
		/// <summary>
		/// Восстанавливает стоимость по таксометру
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void taxometerRecalcTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				taxometerRecalcTimer.Enabled = false;

				try
				{
					if (this.CurrentTerminalState == TerminalState.OnOrder
						&& this.CurrentOnOrderSubState == OnOrderSubState.WithClient
						&& Taxometer != null)
					{
						this.Taxometer.PeriodicalRecalc();
					}
				}
				finally
				{
					if (Taxometer != null)
					{
						taxometerRecalcTimer.Enabled = true;
					}
				}
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка при расчёте стоимости поездки по таксометру", ex);
			}
		}

		#region IdleStartTimestamp

		public DateTime IdleStartTimestamp
		{
			// Set when CMD_Stay is processed; IdleComplited measures the idle stop from this
			// moment.
			get;
			set;
		}

		#endregion

		/// <summary>
		/// Adds the time since IdleStartTimestamp to IdleMinutes and prices the whole accumulated
		/// idle time with IdleAlgorithm, so the cost is replaced rather than added to. For example,
		/// 4 earlier minutes plus 6 now are priced as 10. The window type must already be decided.
		/// The method then returns to the taxometer or plain with-client screen.
		/// </summary>
		public void IdleComplited()
		{
			IdleMinutes += ((TimeSpan)(TerminalTimeUtils.GetCurrentTime() - IdleStartTimestamp));
			if (OnOrderStateInfo.IdleAlgorithm != null)
			{
				if (this.IdleMinutes.TotalMinutes > 0)
				{
					IdleCost = PricingAlgorithmTimeParamsHolderUtils.Calculate(OnOrderStateInfo.IdleAlgorithm, IdleMinutes.TotalMinutes);
				}
				else
				{
					this.IdleCost = 0;
				}
			}

			TestParams.ArgTrue(this.CheckWithClientWindowType() != WithClientViewType.Unknown);

			if (CheckWithClientWindowType() == WithClientViewType.Taxometer)
			{
				RaiseShowTaxometerEvent();
			}
			else
			{
				RaiseShowWithClientEvent();
			}
		}

 		/// <summary>
        /// Возникает при изменении параметров таксометра
		/// </summary>
		public event ChangeTaxometerParamsDelegate OnChangeTaxometerParams;

		public delegate void ChangeTaxometerParamsDelegate(TaxometerOptionsOnTerminal newParams);
		/// <summary>
		/// Возникает при изменении параметров таксометра
		/// </summary>
		/// <param name="newParams"></param>
		private void RaiseChangeTaxometerParams(TaxometerOptionsOnTerminal newParams)
		{
			if (this.OnChangeTaxometerParams != null)
			{
				this.OnChangeTaxometerParams(newParams);
			}
		}

		/// <summary>
		/// Возникает при изменении расчёта стоимости
		/// </summary>
		public event EventHandler OnPricingChanged;
		/// <summary>
		/// Возникает при изменении расчёта стоимости
		/// </summary>
		private void RaisePricingChanged()
		{
			if (OnPricingChanged != null)
			{
				OnPricingChanged(this, EventArgs.Empty);
			}
		}

        /// <summary>
        /// Запрашивает ввод числового значения
        /// </summary>
        /// <param name="inputPrompt"></param>
        /// <param name="inputValue"></param>
        private bool QueryInputValue(string inputPrompt, ref double inputValue)
        {
            // The value is set to zero before asking. Without a UI method the result is false, and
            // callers treat that as a cancelled input.
            inputValue = 0;
            if (this.QueryInputValueMethod != null)
            {
                return this.QueryInputValueMethod(inputPrompt, ref inputValue);
            }
            return false;
        }

		/// <summary>
		/// Returns true when the command is fully handled here and ExecuteCommand must not send its
		/// own packet. Checks run in order: minimum time with the client, required connection,
		/// manual cost and free-area warning. After them come idle start and description, then
		/// post-completion margins, pricing and final commands, and last the transition table. The
		/// finally blocks send the command per OrderCommandProcessingInfo and check the journal
		/// even after an early return. The result is false unless a table row matched.
		/// </summary>
		private bool ProcessedCommandOnOrder(TerminalCommandCodes commandCode)
		{
			if (!IsAllowCompliteOrderReally(commandCode))
			{
				return true;
			}

			List<OrderCommandProcessingInfo> commandsInfo = SessionParams.OrderCommandProcessingInfo;

			// Only the first entry for this command is considered; a command needing a connection
			// is refused while offline.
			foreach (OrderCommandProcessingInfo info in commandsInfo)
			{
				if (info.CommanCode == commandCode)
				{
					if (info.NeedConnect && !this.IsConnectedToServer)
					{
						this.RaiseShowMessage("Невозможно выполнить команду", string.Format("Для выполнения данной операции требуется подключение к серверу.{0}Сейчас подключение отсутствует - попробуйте повторить операцию через некоторое время.", Environment.NewLine));
						return true;
					}
					else
					{
						break;
					}
				}
			}

			//Если меняем стоимость заказа
			if (commandCode == TerminalCommandCodes.SPECIAL_COMMAND_SET_MANUAL_COST)
			{
				double inputValue = this.TotalCost;
                if (QueryInputValue("Укажите итоговую стоимость заказа", ref inputValue))
				{
					// The entered cost is rounded by the session rule and must be at least
					// MinimalCostFromDriver; with a minimum of 300, 320 is accepted and a value
					// that rounds to 280 shows a warning.
					double roundedValue = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(inputValue, SessionParams.RoundTypePrice, Convert.ToInt32(SessionParams.RoundPrice));
					if (roundedValue.Equals(OnOrderStateInfo.MinimalCostFromDriver) || roundedValue > OnOrderStateInfo.MinimalCostFromDriver)
					{
						OrderJournal.DriverManualCost = roundedValue;
						OrderJournal.DriverSetCostManual = true;
						RaisePricingChanged();
					}
					else
					{
						this.RaiseShowMessage("Внимание", string.Format("Стоимость заказа не может быть меньше {0:0} руб", OnOrderStateInfo.MinimalCostFromDriver));
					}
				}
				return true;
			}

			if (commandCode == TerminalCommandCodes.CMD_WantSelectFreeArea)
			{
				if (!this.IsConnectedToServer)
				{
					this.RaiseShowWarning(string.Format("Связь отсутствует.{0}Вы не можете получать встречные заказы.", Environment.NewLine));
				}
			}

			bool isChanged = false;

			try
			{
				try
				{
					// This return runs through both finally blocks, so the command is still passed
					// to the server per its processing info and the journal is still checked.
					if (commandCode == TerminalCommandCodes.CMD_Stay)
					{
						this.IdleStartTimestamp = TerminalTimeUtils.GetCurrentTime();
						this.RaiseShowPaymentWaitingClientWindowEvent();
						return true;
					}

					if (commandCode == TerminalCommandCodes.CMD_GET_ORDER_DESCRIPTION)
					{
						if (CurrentOnOrderSubState != OnOrderSubState.Unknown)
						{
							this.RaiseShowMessage(Localizer.Instance.Translate("Описание заказа"), OnOrderStateInfo.Description);
						}
						return true;
					}

					//Если заказ выполнен
					if (CurrentOnOrderSubState == OnOrderSubState.Complited)
					{
						// Margins can be added only after completion and only when the server sent
						// a ManualMargins list in the session options.
						if ((commandCode == TerminalCommandCodes.CMD_AddMargins)
							&& SessionParams.OptionsFromServer != null
							&& SessionParams.OptionsFromServer.ContainsKey(TerminalOptionsFromServer.ManualMargins))
						{
							#region AddMargins

							TestParams.ArgNotNull(this.SelectManualAddedMarginInfo);

							List<MarginInfoForManualAdding> miListAdding =
								(List<MarginInfoForManualAdding>)SessionParams.OptionsFromServer[TerminalOptionsFromServer.ManualMargins];

							MarginInfoForManualAddingBase mi =
								this.SelectManualAddedMarginInfo("Наценки для добавления", miListAdding) as MarginInfoForManualAddingBase;

							if (mi != null)
							{
								// Fix, Discount and Extra margins are stored as clones, so the
								// server's list is not changed. Time and Distance ask for
								// kilometres or minutes and call the clone's GetCost with that
								// quantity before storing it.
								switch (mi.Type)
								{
									case MarginTypeForManualAdding.Fix:
									case MarginTypeForManualAdding.Discount:
									case MarginTypeForManualAdding.Extra:
										OrderJournal.ManualAddedMargins.Add(mi.Clone());
										OrderJournal.SaveAsync();
										break;
									case MarginTypeForManualAdding.Time:
									case MarginTypeForManualAdding.Distance:
	                                    double inputvalue = 0;
	                                    if (QueryInputValue((mi.Type == MarginTypeForManualAdding.Distance ? "Укажите количество километров" : "Укажите количество минут"), ref inputvalue))
										{
											MarginInfoForManualAddingTimeOrDistance miExtraForReport = (MarginInfoForManualAddingTimeOrDistance)mi.Clone();
	                                        miExtraForReport.GetCost(inputvalue);
											OrderJournal.ManualAddedMargins.Add(miExtraForReport);
											OrderJournal.SaveAsync();
										}
										break;
									default:
										throw new NotSupportedException("Данный тип наценок не поддерживается: " + mi.Type);
								}

								if (OnChangedManualAddedMarginsSet != null)
								{
									OnChangedManualAddedMarginsSet(this, EventArgs.Empty);
								}
							}
							// Pricing change is raised even when the selection was cancelled, so
							// the screen redraws either way.
							RaisePricingChanged();
							#endregion

							return true;
						}

	                    //Если убрают вручную добавленную наценку
	                    if (commandCode == TerminalCommandCodes.CMD_RemoveMargins)
	                    {
	                        // With no manual margins a warning is shown; otherwise the chosen one
	                        // is removed and the journal saved.
	                        if (OrderJournal.ManualAddedMargins == null || OrderJournal.ManualAddedMargins.Count == 0)
	                        {
	                            this.RaiseShowWarning("Нет вручную добавленных наценок.");
	                        }
	                        else if (SessionParams.OptionsFromServer != null && SessionParams.OptionsFromServer.ContainsKey(TerminalOptionsFromServer.ManualMargins))
	                        {
	                            #region RemoveMargins

	                            TestParams.ArgNotNull(this.SelectManualAddedMarginInfo);
	                            MarginInfoForManualAddingBase mi = this.SelectManualAddedMarginsInfo("Удалить наценку", OrderJournal.ManualAddedMargins);
	                            if (mi != null)
	                            {
	                                OrderJournal.ManualAddedMargins.Remove(mi);
	                                OrderJournal.SaveAsync();
	                            }
	                            #endregion
	                        }
	                        RaisePricingChanged();

	                        return true;
	                    }

						//Если расчёт стоимости
						if (commandCode == TerminalCommandCodes.CMD_Pricing)
						{
							this.RaiseShowPricingEvent();
							return true;
						}

						//Если выполненный заказ
						if (commandCode == TerminalCommandCodes.CMD_IFree || commandCode == TerminalCommandCodes.CMD_NOT_PAID
							|| commandCode == TerminalCommandCodes.CMD_Pause || commandCode == TerminalCommandCodes.CMD_Connected)
						{
							if (commandCode == TerminalCommandCodes.CMD_NOT_PAID && !this.IsConnectedToServer)
							{
								OrderJournal.NotPaid = TerminalTimeUtils.GetCurrentTime();
								OrderJournal.SaveAsync();
							}

							SendCompliteInfo(true);
							return commandCode == TerminalCommandCodes.CMD_IFree || commandCode == TerminalCommandCodes.CMD_NOT_PAID;
						}
					}

					// The transition table is used only when no branch above returned; the first
					// row matching command and current sub-state decides the new sub-state.
					for (int i = 0; i < fromStateToStateMap.Count; i++)
					{
						if (fromStateToStateMap[i].CommandCode == commandCode && fromStateToStateMap[i].CurrentState == CurrentOnOrderSubState)
						{
							ChangeOnOrderSubState(fromStateToStateMap[i].DestinationState, !IsConnectedToServer);
							isChanged = true;
							break;
						}
					}
				}
				finally
				{
					// Only the first processing entry for the command with SendToServer is used.
					// When connected, commands needing a connection go through ExecuteCommand. The
					// four final commands are sent through ExecuteCommandForce and the rest
					// silently, both on the thread pool. Offline, only CMD_IFree warns that
					// nothing was sent.
					foreach (OrderCommandProcessingInfo info in commandsInfo)
					{
						if (info.CommanCode == commandCode && info.SendToServer)
						{
							if (this.IsConnectedToServer)
							{
								if (info.NeedConnect)
								{
									ExecuteCommand(0, commandCode);
								}
								else
								{
									if (info.CommanCode == TerminalCommandCodes.CMD_IFree || info.CommanCode == TerminalCommandCodes.CMD_NOT_PAID
										|| info.CommanCode == TerminalCommandCodes.CMD_Pause || info.CommanCode == TerminalCommandCodes.CMD_Connected)
									{
										ExecuteCommandForce(commandCode);
									}
									else
									{
										ExecuteCommandSilent(commandCode);
									}
								}
							}
							else
							{
								if (info.CommanCode == TerminalCommandCodes.CMD_IFree)
								{
									this.RaiseShowWarning("Команда не отправлена, т.к. подключение к серверу отсутствует");
								}
							}

							break;
						}
					}
				}
			}
			finally
			{
				// After every command except CMD_IFree the journal is checked and sent if needed.
				if (commandCode != TerminalCommandCodes.CMD_IFree)
				{
					OrderJournal.CheckAndSend(this);
				}
			}

			return isChanged;
		}

		#region Journal

		/// <summary>
		/// Проверяет журнал и при необходимости отравляет его на сервер
		/// </summary>
		public void CheckAndSendOrderJournal()
		{
			// Runs TestOrderJournal on the thread pool; it returns at once if a check is already
			// running and sends only when CanSendFromTimer allows.
			ThreadPool.QueueUserWorkItem(TestOrderJournal);
		}

		#endregion

		#region OnShowPaymentWaitingClientWindow

		/// <summary>
		/// Возникает при показе окна "Ожидание клиента"
		/// </summary>
		public event EventHandler OnShowPaymentWaitingClientWindow;
		/// <summary>
		/// Возникает при показе окна "Ожидание клиента"
		/// </summary>
		private void RaiseShowPaymentWaitingClientWindowEvent()
		{
			if (this.OnShowPaymentWaitingClientWindow != null)
			{
				this.OnShowPaymentWaitingClientWindow(this, EventArgs.Empty);
			}
		}

		#endregion

		#region OnShowPricingWindow
		/// <summary>
		/// Возникает при показе окна "Расчёт стоимости"
		/// </summary>
		public event EventHandler OnShowPricingWindow;
		/// <summary>
		/// Возникает при показе окна "Расчёт стоимости"
		/// </summary>
		private void RaiseShowPricingEvent()
		{
			if (this.OnShowPricingWindow != null)
			{
				this.OnShowPricingWindow(this, EventArgs.Empty);
			}
		}

		#endregion

		/// <summary>
		/// Возвращает информацию о таксометре для текущего заказа или NULL, если таксометр не используется
		/// </summary>
		public TaxometerOptionsOnTerminal Taxometer
		{
			// A cast of the order's taxometer options. It is null when there is no order or no
			// options, so setting the options to null switches the taxometer off for the order.
			get
			{
				if (OnOrderStateInfo != null && OnOrderStateInfo.TaxometerOptions != null)
				{
					return (TaxometerOptionsOnTerminal)OnOrderStateInfo.TaxometerOptions;
				}
				return null;
			}
		}

		#region SendOrderJournalPartSerial

		public void SendOrderJournalPartSerial(List<OrderJournalPartInfoSerial> parts, double waitLat, double waitLon)
		{
			TaxiServerRepresenter.SendOrderJournalPart(parts, waitLat, waitLon);
		}

		#endregion

		#region IsDriverLate

		/// <summary>
		/// Проверяет, опаздывает ли водитель
		/// </summary>
		/// <param name="arriveDelta"></param>
		/// <returns></returns>
		public bool IsDriverLate(TimeSpan arriveDelta)
		{
			return (OnOrderStateInfo.FreeWaitTimeInMillisec < 0) || !(arriveDelta.TotalMilliseconds + MAX_DELAY > 0);
		}

		#endregion
		
		#region server_OnOrderJournalPartRecived

		void server_OnOrderJournalPartRecived(string idOrder, OrderJournalPart orderJournalPart)
		{
            OrderJournal.RecivedJournalData(this, orderJournalPart);
		}

		#endregion

		#region server_OnOrderPricingRecived

		private void ProcessRecivedGPSData_OnOrderState(GPSPacket gpsPacket)
		{
		}

		#endregion

        #region server_OnChangeOnOrderSubState

		/// <summary>
		/// A server request to move the order. It is refused with BadState unless the terminal is
		/// OnOrder with a known sub-state, and with UnknownOrder when the id differs, ignoring
		/// case. Completion from a taxometer ride goes through full command processing, so final
		/// figures and server sends happen as for the driver's own command; other moves are applied
		/// directly.
		/// </summary>
		void TaxiServerRepresenter_OnChangeOnOrderSubState(string idOrder, OnOrderSubState nextOnOrderSubState)
		{
			if (CurrentTerminalState != TerminalState.OnOrder || this.CurrentOnOrderSubState == OnOrderSubState.Unknown)
			{
				TaxiServerRepresenter.CantMoveToOnOrderSubState(MoveOnOrderSubStateErrorCode.BadState, OnOrderStateInfo.order_ident, CurrentOnOrderSubState);
				return;
			}

			if (!OnOrderStateInfo.order_ident.Equals(idOrder, StringComparison.CurrentCultureIgnoreCase))
			{
				TaxiServerRepresenter.CantMoveToOnOrderSubState(MoveOnOrderSubStateErrorCode.UnknownOrder, OnOrderStateInfo.order_ident, CurrentOnOrderSubState);
				return;
			}

			if (CurrentOnOrderSubState == OnOrderSubState.WithClient && IsTaxometer && nextOnOrderSubState == OnOrderSubState.Complited)
			{
				ProcessedCommandOnOrder(TerminalCommandCodes.CMD_Order_Complited);
			}
			else
			{
				ChangeOnOrderSubState(nextOnOrderSubState, true);
			}
		}

		#endregion

		#region server_OnCurrentOrderPricingChanged

		/// <summary>
		/// Replaces the order info with the server's new copy but keeps the existing taxometer
		/// object. It compares TotalCostEx before and after and alerts the driver when they differ
		/// by more than 1, so 500 to 502 alerts and 500 to 501 does not. It then switches between
		/// the taxometer and plain screens when the server turned the taxometer on or off.
		/// </summary>
		void UpdateCurrentOrderPricing(TaxiExchangeTypes.Terminals.OnOrderStateInfo onOrderStateInfo)
		{
			if (currentOnOrderSubState == OnOrderSubState.Complited)
			{
				return;
			}

			//Проверяем что пришла информация о текущем заказе на экране
			if (onOrderStateInfo == null || OnOrderStateInfo == null)
			{
				return;
			}

			if (onOrderStateInfo.order_ident != OnOrderStateInfo.order_ident)
			{
				return;
			}

			bool isTaxometerActive = false;

			if (Taxometer != null)
			{
				// The running taxometer figure is captured first so that the old cost is computed
				// from the latest taxometer total.
				OrderJournal.TaxometerCost = this.TaxometerPrice = Taxometer.TotalCost;
				isTaxometerActive = true;
			}

			double oldCost = TotalCostEx;

			TaxometerOptionsOnTerminal taxometerParams = Taxometer;
			TaxometerOptionsOnTerminal newTaxometerParams = onOrderStateInfo.TaxometerOptions != null ? new TaxometerOptionsOnTerminal(onOrderStateInfo.TaxometerOptions) : null;
			bool wasNull = onOrderStateInfo.TaxometerOptions == null;

			// The field is written directly so the property setter does not move the waiting start
			// or touch the journal id; the old taxometer instance is attached to the new info.
			this.onOrderStateInfo = new Max.TerminalTypes.OnOrderStateInfoOnTerminal(onOrderStateInfo);
			this.onOrderStateInfo.TaxometerOptions = taxometerParams;
			OrderJournal.IsTaxometer = onOrderStateInfo.TaxometerOptions != null;
			// The journal's taxometer cost is cleared and then captured again below if a taxometer
			// remains after the update.
			OrderJournal.TaxometerCost = 0;
			OrderJournal.СostFromServer = this.OnOrderStateInfo.Cost;
			if (onOrderStateInfo.TaxometerOptions != null)
			{
				if (Taxometer != null)
				{
					Taxometer.PriceMinimal = Convert.ToInt32(OnOrderStateInfo.MinimalCost);
					Taxometer.BaseCost = Convert.ToInt32(GetFixMargins());
					Taxometer.UpdateParams(onOrderStateInfo.TaxometerOptions);
					RaiseChangeTaxometerParams(Taxometer);
					Taxometer.UpdateExteralInfo();
				}
			}

			if (Taxometer != null)
			{
				OrderJournal.TaxometerCost = this.TaxometerPrice = Taxometer.TotalCost;
				isTaxometerActive = true;
			}
			double newCost = TotalCostEx;

			if (Math.Abs(newCost - oldCost) > 1)
			{
				this.RaiseSignal(SignalForTerminal.MESSAGE);
				this.RaiseShowMessage("Внимание", "Оператором изменена стоимость заказа");
			}

			// If the server sent no taxometer options they are dropped from the order; if it sent
			// some and none were attached, the newly built options are used.
			if (wasNull)
			{
				OnOrderStateInfo.TaxometerOptions = null;
			}
			else if (OnOrderStateInfo.TaxometerOptions == null)
			{
				OnOrderStateInfo.TaxometerOptions = newTaxometerParams;
			}

			// A taxometer turned off resets the window type and shows the plain screen unless the
			// new decision is still Taxometer. A taxometer turned on resets the type and, when
			// Taxometer is chosen, starts it and shows its screen. Otherwise, outside the
			// taxometer screen, only the order description is updated.
			if (isTaxometerActive && onOrderStateInfo.TaxometerOptions == null)
			{
				this.СurrentWithClientWindowType = WithClientViewType.Unknown;
				if (CheckWithClientWindowType() != WithClientViewType.Taxometer)
				{
					RaiseShowWithClientEvent();
				}
			}
			else if (!isTaxometerActive && OnOrderStateInfo.TaxometerOptions != null)
			{
				this.СurrentWithClientWindowType = WithClientViewType.Unknown;
				if (CheckWithClientWindowType() == WithClientViewType.Taxometer)
				{
					InitTaxometer();
					RaiseShowTaxometerEvent();
				}
			}
			else if (СurrentWithClientWindowType != WithClientViewType.Taxometer)
			{
				RaiseOnChangedOrderDescription(OnOrderStateInfo.Description);
			}
		}

		#region OnChangedOrderDescription

		public delegate void OnChangedOrderDescriptionDelegate(string description);
		public event OnChangedOrderDescriptionDelegate OnChangedOrderDescription;
		private void RaiseOnChangedOrderDescription(string description)
		{
			if (this.OnChangedOrderDescription != null)
			{
				this.OnChangedOrderDescription(description);
			}
		}

		#endregion

		#endregion

		#region OnSoundSignal

		public event OnChangedStateDelegate OnChangeState;
		public event OnChangeStateReasonDelegate OnChangeStateReason;
		public event OnSignalDelegate OnSignal;

		#endregion

		#region CurrentTerminalState

		private TerminalState currentTerminalState;

		public TerminalState CurrentTerminalState
		{
			get { return currentTerminalState; }
			set
            {
                // The setter only assigns a different value; ChangeState reads the previous value
                // before calling it to tell transitions apart.
                if (this.currentTerminalState != value)
                {
                    this.currentTerminalState = value;
                }
			}
		}

		#endregion

		#region SetInitialState

		/// <summary>
		/// Reports Unknown as the previous state, -1 as the confirm code and no signal, so
		/// subscribers see a plain first transition.
		/// </summary>
		public void SetInitialState(TerminalState initialState)
		{
			CurrentTerminalState = initialState;
			if (this.OnChangeState != null)
			{
				this.OnChangeState(TerminalState.Unknown, new TerminalChangeStateInfo(initialState, -1, "", SignalForTerminal.None));
			}
		}

		#endregion

		/// <summary>
		/// Main handler for the server's state changes. It resets or fills order data on entering
		/// or staying in OnOrder and clears it on leaving. It handles Disconnected and GPS,
		/// confirms the operation when asked and notifies the UI. It also passes on the reason and
		/// raises the attached signal.
		/// </summary>
		private void ChangeState(TerminalChangeStateInfo changeStateInfo)
		{
			TerminalState prevState = CurrentTerminalState;
			CurrentTerminalState = changeStateInfo.State;

			if (CurrentTerminalState == TerminalState.OnOrder)
			{
				// Once the order is Complited, further OnOrder messages do not touch order data
				// and OnChangeState is not raised; that lasts until the terminal leaves OnOrder.
				if (currentOnOrderSubState != OnOrderSubState.Complited)
				{
					// Entering OnOrder from another state starts a fresh order; updates within
					// OnOrder keep the accumulated waiting and idle figures.
					if (prevState != TerminalState.OnOrder)
					{
						OnOrderStateReset();
					}

					OnOrderSubState prevOnOrderSubState = this.CurrentOnOrderSubState;

					// The first info goes through the property setter, which sets the waiting
					// start and the journal id; later updates are copied into the same object, so
					// anything holding it sees the new values.
					if (this.OnOrderStateInfo == null)
					{
						OnOrderStateInfo = new Max.TerminalTypes.OnOrderStateInfoOnTerminal(((TerminalChangeStateInfo_OnOrder)changeStateInfo).OnOrderStateInfo);
					}
					else
					{
						OnOrderStateInfo.CopyFromOther(((TerminalChangeStateInfo_OnOrder)changeStateInfo).OnOrderStateInfo);
					}


					if (prevState != TerminalState.OnOrder)
					{
						// Checked only on entry into OnOrder: an arrive time 6 minutes in the past
						// gives 6 > 5, so the order is treated as delayed.
						OnOrderStateInfo.IsOrderDelayed = (TerminalTimeUtils.GetCurrentTime() - OnOrderStateInfo.ArriveTime).TotalMinutes > MaxDelayMinutes;
					}

					// The sub-state moves only when the server's initial sub-state differs from
					// the current one, and the journal is then checked for sending.
					if (prevOnOrderSubState != OnOrderStateInfo.OnOrderInitialState)
					{
						ChangeOnOrderSubState(OnOrderStateInfo.OnOrderInitialState, !IsConnectedToServer);
						OrderJournal.CheckAndSend(this);

					}
				}
			}
			else
			{
				//Переход в один из не "В заказе" состояний - сбрасываем информацию о заказе

				if (prevState == TerminalState.OnOrder)
				{
					// Leaving OnOrder resets the order and drops its info, after which Taxometer
					// returns null.
					OnOrderStateReset();
					if (this.OnOrderStateInfo != null)
					{
						this.onOrderStateInfo = null;
					}
				}

				//Выход из состояния ANY_LIST(3)
				if (prevState == TerminalState.CustomSelect)
				{
					// Leaving the custom select state stops its periodic refresh timer.
					this.ResetCustomSelectUpdateRequest();
				}

				// Entering Disconnected sends a disconnect only on the transition itself, then
				// stops the long-operation timer and GPS. Any other non-order state starts GPS,
				// with errors logged.
				if (CurrentTerminalState == TerminalState.Disconnected)
				{
					try
					{
						if (prevState != TerminalState.Disconnected)
						{
							Disconnect();
						}
						StopTimerForLongOperation();
						StopGps();
					}
					catch (Exception ex)
					{
						ClientExceptionUtils.Process("Ошибка при переходе в состояние \"Отключен\"", ex);
					}
				}
				else
				{
					try
					{
						StartGps();
					}
					catch (Exception ex)
					{
						ClientExceptionUtils.Process("Ошибка при запуске GPS", ex);
					}
				}
			}

			// A confirm code of -1 means the server asked for no confirmation.
			if (changeStateInfo.ConfirmCode != -1)
			{
				TaxiServerRepresenter.ConfirmOperation(changeStateInfo.ConfirmCode);
			}


			if (this.OnChangeState != null)
			{
				if (CurrentTerminalState != TerminalState.OnOrder || currentOnOrderSubState != OnOrderSubState.Complited)
				{
					this.OnChangeState(prevState, changeStateInfo);

					// After the UI handled the change, a taxometer attached to the order is
					// recalculated and its external info refreshed.
					if (CurrentTerminalState == TerminalState.OnOrder && OnOrderStateInfo != null && OnOrderStateInfo.TaxometerOptions != null)
					{
						((TaxometerOptionsOnTerminal)OnOrderStateInfo.TaxometerOptions).Recalc();
						(OnOrderStateInfo.TaxometerOptions as TaxometerOptionsOnTerminal).UpdateExteralInfo();
					}
				}
			}

			if (!string.IsNullOrEmpty(changeStateInfo.Reason) && this.OnChangeStateReason != null)
			{
				this.OnChangeStateReason(changeStateInfo.Reason);
			}

			// RaiseSignal ignores None and suppresses repeats of the same signal within 5 seconds.
			RaiseSignal(changeStateInfo.Signal);
		}

		#region DisconnectFromServer

		void server_OnDisconnectFromServer(object sender, EventArgs e)
		{
			// Monitoring is stopped first; the Disconnected transition is made only if the
			// terminal is not already in that state.
			StopTerminalMonitoring();
			if (this.CurrentTerminalState != TerminalState.Disconnected)
			{
				ChangeState(new TerminalChangeStateInfo(TerminalState.Disconnected, -1, "", SignalForTerminal.None));
			}
		}

		#endregion

		#region OnUpdateFileDataRecived, OnUpdateFileDataPartRecived, QueryUpdate

		/// <summary>
		/// Expected part count from the update header; every received part must report the same
		/// total.
		/// </summary>
		private int totalUpdateFileDataParts;
		/// <summary>
		/// File name from the header; it must be a bare name without directory parts before any
		/// part is accepted.
		/// </summary>
		private string updateFileName;
		/// <summary>
		/// One slot per part, indexed by part number, so parts may arrive in any order.
		/// </summary>
		private List<byte[]> recivedUpdateFileData;
		/// <summary>
		/// Number of parts received so far; reaching the total triggers writing and unpacking.
		/// </summary>
		private int updatePacketCounter;

		/// <summary>
		/// Запрашивает обновление
		/// </summary>
		public void QueryUpdate()
		{
			// Sent with SendPacket, which throws when the server is not connected, unlike
			// StartUpdate's silent send.
			SendPacket(new PacketFrom_ManualRequestUpdate());
		}

		/// <summary>
		/// The checks before the try throw to the caller instead of being logged. Each part is
		/// stored by index, and the counter then either triggers assembly or re-arms the 60-second
		/// timeout. On the last part, the file is written in slot order and the archive unpacked
		/// into Updates. Then the application is told to close and Updater.exe is started.
		/// </summary>
		void server_OnUpdateFileDataPartRecived(int idPart, int totalParts, byte[] partData)
		{
			if (string.IsNullOrEmpty(updateFileName))
			{
				throw new ArgumentException("Не указано имя файла-обновления");
			}

			// The name must equal its own file-name part: "a.zip" passes and "x/a.zip" is
			// rejected.
			if (!updateFileName.Equals(System.IO.Path.GetFileName(updateFileName)))
			{
				throw new ArgumentException("Имя файла-обновления указано неверно");
			}

			if (recivedUpdateFileData == null)
			{
				throw new ArgumentException("Не создан буфер для хранения файла-обновления");
			}

			if (totalParts != totalUpdateFileDataParts)
			{
				throw new Exception("totalParts != totalUpdateFileDataParts");
			}

			if (idPart >= totalParts)
			{
				throw new Exception("idPart >= totalParts");
			}

			try
			{
				recivedUpdateFileData[idPart] = partData;
				updatePacketCounter++;

				if (updatePacketCounter == totalUpdateFileDataParts)
				{
					StopTimerUpdateMonitor();

					string filePath = System.IO.Path.Combine(PlatformUtils.GetAppPath(), updateFileName);

					if (System.IO.File.Exists(filePath))
					{
						System.IO.File.Delete(filePath);
					}

					using (System.IO.FileStream fs = System.IO.File.Create(filePath))
					{
						foreach (byte[] data in recivedUpdateFileData)
						{
							fs.Write(data, 0, data.Length);
						}

						fs.Flush();
					}
					#region Распаковываем zip-архив
					string unarjFolderPath = PlatformUtils.GetAppPath();
					unarjFolderPath = System.IO.Path.Combine(unarjFolderPath, "Updates");

					if (System.IO.Directory.Exists(unarjFolderPath))
					{
						System.IO.Directory.Delete(unarjFolderPath, true);
					}

					System.IO.Directory.CreateDirectory(unarjFolderPath);

					// Every entry is checked before ExtractAll, so nothing is extracted when any
					// path is rejected.
					using (Ionic.Zip.ZipFile objZipFile = new Ionic.Zip.ZipFile(filePath))
					{
						foreach (Ionic.Zip.ZipEntry entry in objZipFile)
						{
							if (!IsEntryInsideFolder(entry.FileName))
							{
								throw new Exception("Обновление выполнить невозможно - архив содержит недопустимый путь: " + entry.FileName);
							}
						}
						objZipFile.ExtractAll(unarjFolderPath);
					}
					#endregion

					RaiseOnCloseAppEvent();
					
					string updateFilePath = System.IO.Path.Combine(unarjFolderPath, "Updater.exe");

					if (!System.IO.File.Exists(updateFilePath))
					{
						throw new Exception("Обновление выполнить невозможно - отсутствует программа обновления");
					}
					
					// The updater receives the quoted application folder and the quoted full path
					// of Max.exe in that folder.
					Process.Start(updateFilePath,
						string.Format(@"""{0}"" {1}",
							PlatformUtils.GetAppPath(),	@""""+System.IO.Path.Combine(PlatformUtils.GetAppPath(), "Max.exe")+@""""));
				}
				else
				{
					ResetTimerUpdateMonitor();
				}
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка при загрузке обновления", ex);
			}
		}

		/// <summary>
		/// Accepts a relative entry path that stays within the target folder. "bin/a.dll" passes. A
		/// leading slash or backslash, any colon, a rooted path or any ".." segment is rejected.
		/// Examples: "/a", "C:x" and "a/../../b". An empty name passes.
		/// </summary>
		private static bool IsEntryInsideFolder(string entryName)
		{
			if (string.IsNullOrEmpty(entryName))
			{
				return true;
			}

			if (entryName[0] == '/' || entryName[0] == '\\' || entryName.IndexOf(':') >= 0 || System.IO.Path.IsPathRooted(entryName))
			{
				return false;
			}

			foreach (string segment in entryName.Split('/', '\\'))
			{
				if (segment.Trim() == "..")
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Prepares for a new download: stores the part count and name and fills the buffer with
		/// one null slot per part.
		/// </summary>
		private void server_OnUpdateFileDataRecived(string fileName, int filePartsCount)
		{
			this.totalUpdateFileDataParts = filePartsCount;
			recivedUpdateFileData = new List<byte[]>();
			for (int i = 0; i < filePartsCount; i++)
			{
				recivedUpdateFileData.Add(null);
			}
			this.updateFileName = fileName;
		}

		#endregion
		
		#region OnNeedUpdate

		/// <summary>
		/// Возникает при попытки обновления, в процессе отработки подключения, когда конфигурация сервера ещё неизвестна
		/// </summary>
		public event EventHandler OnNeedUpdate;

		void server_OnNeedUpdate(object sender, EventArgs e)
		{
			if (this.OnNeedUpdate != null)
			{
				OnNeedUpdate(this, EventArgs.Empty);
			}
		}
		#endregion

		#region Мониторинг обновления

		/// <summary>
		/// One-shot timeout armed by StartUpdate and after every non-final part; firing cancels the
		/// update with a message.
		/// </summary>
		private System.Threading.Timer timerUpdateMonitor;

		object syncObj_TimerUpdateMonitor = new object();

		private void StopTimerUpdateMonitor()
		{
			lock (syncObj_TimerUpdateMonitor)
			{
				if (timerUpdateMonitor != null)
				{
					timerUpdateMonitor.Dispose();
				}
			}
		}

		private void ResetTimerUpdateMonitor()
		{
			lock (syncObj_TimerUpdateMonitor)
			{
				if (timerUpdateMonitor != null)
				{
					timerUpdateMonitor.Dispose();
				}
				// A due time of 60000 with an Infinite period makes the timer fire once, 60
				// seconds after the last reset.
				timerUpdateMonitor = new System.Threading.Timer(TimerUpdateMonitor, null, 60000, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread; the lock keeps it from interleaving with a reset or stop
		/// from the receiving thread.
		/// </summary>
		private void TimerUpdateMonitor(object state)
		{
			lock (syncObj_TimerUpdateMonitor)
			{
				if (timerUpdateMonitor != null)
				{
					timerUpdateMonitor.Dispose();
					timerUpdateMonitor = null;
				}

				RaiseUpdateCanceledByTimeoutEvent();

				RaiseShowMessage("Ошибка", "Сервер не отвечает.");
			}
		}

		public event EventHandler OnUpdateCanceledByTimeout;

		public void RaiseUpdateCanceledByTimeoutEvent()
		{
			if (this.OnUpdateCanceledByTimeout != null)
			{
				this.OnUpdateCanceledByTimeout(this, EventArgs.Empty);
			}
		}
		#endregion

		#region StartUpdate

		/// <summary>
		/// Начинает операцию обновления
		/// </summary>
		public void StartUpdate()
		{
			// The request is sent silently and the timeout armed; any error is logged instead of
			// thrown.
			try
			{
				TaxiServerRepresenter.ExecCommand(new CommandForServerSocket_SendDataSilent(new PacketFrom_ManualRequestUpdate()));

				ResetTimerUpdateMonitor();
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка при запросе обновления", ex);
			}
		}	

		#endregion

		#region SendInputValues

		/// <summary>
		/// Отправляет на сервер введённые значения
		/// </summary>
		/// <param name="idOperation">Идентификатор операции</param>
		/// <param name="inputValues">Значения</param>
		public void SendInputValues(bool needAnswer, int idOperation, List<InputValueInfo> inputValues)
		{
			// needAnswer chooses between a normal and a silent send; errors, including a missing
			// connection, are logged.
			try
			{
				PacketInputValuesResult packet = new PacketInputValuesResult(idOperation, inputValues);
				if (needAnswer)
				{
					SendPacket(packet);
				}
				else
				{
					SendPacketSilent(packet);
				}
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка при отправке введённых значений на сервер", ex);
			}
		}

		#endregion

		#region server_OnInputValuesRequest

		void server_OnInputValuesRequest(int operationId, string caption, bool showCancelButton, string textOk, string textCancel, bool needAnswer, List<InputValueInfo> inputValuesInfo)
		{
			this.RaiseShowInputQueryWindow(operationId, caption, showCancelButton, textOk, textCancel, needAnswer, inputValuesInfo);
		}

		/// <summary>
		/// Возникает при необходимости отображения окна, с помощью которого можно ввести однин или несколько значений
		/// </summary>
		public event InputValuesRequestDeleagte OnShowInputQueryWindow;
		private void RaiseShowInputQueryWindow(int operationId, string caption, bool showCancelButton, string textOk, string textCancel, bool needAnswer, List<InputValueInfo> inputValuesInfo)
		{
			if (this.OnShowInputQueryWindow != null)
			{
				this.OnShowInputQueryWindow(operationId, caption, showCancelButton, textOk, textCancel, needAnswer, inputValuesInfo);
			}
		}

		#endregion

		#region server_OnCurrentOrderPricingChanged

		void server_OnCurrentOrderPricingChanged(SignalForTerminal signal, TaxiExchangeTypes.Terminals.OnOrderStateInfo onOrderStateInfo)
		{
			UpdateCurrentOrderPricing(onOrderStateInfo);
		}

		#endregion

		#region server_OnPing

		void server_OnPing(object sender, EventArgs e)
		{
			// TestConnection compares this time with the server's PingCheckInterval to decide that
			// the connection is lost.
			this.LastPingTimestamp = TerminalTimeUtils.GetCurrentTime();
		}

		#endregion

		#region OnShowWaitingClient

		void server_OnShowWaitingClient(object sender, DateTime timeOfNotification)
		{
			this.ShowWithClientWindowEx(timeOfNotification);
		}

		#endregion

		#region server_OnSignal

		void server_OnSignal(SignalForTerminal signal)
		{
			RaiseSignal(signal);
		}
		
		#endregion

		#region server_OnAlertConfirm

		/// <summary>
		/// The confirmation flag arrives as the sender. True sets both alert states to Signal and
		/// plays Asterisk, and false sets them to Normal and plays Beep. A sender of any other type
		/// is ignored.
		/// </summary>
		void server_OnAlertConfirm(object sender, EventArgs e)
		{
			try
			{
				if (sender is bool)
				{
					bool confirmed = (bool)sender;

					if (confirmed)
					{
						TerminalAlertingState = TerminalAlertingStateEnum.Signal;
						TerminalAlertState = TerminalAlertStateEnum.Signal;
						if (SystemSounds.Asterisk != null)
						{
							SystemSounds.Asterisk.Play();
						}
					}
					else
					{
						TerminalAlertingState = TerminalAlertingStateEnum.Normal;
						TerminalAlertState = TerminalAlertStateEnum.Normal;
						if (SystemSounds.Beep != null)
						{
							SystemSounds.Beep.Play();
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionUtils.Process(ex);
			}
		}

		#endregion

		#region RequestData

		#region ListInfo

		/// <summary>
		/// Asks the server for a whole table by id; the table id enum is cast to int for the
		/// packet.
		/// </summary>
		public void RequestTable(TerminalTableId idTable)
		{
			PacketRequestTableData packet = new PacketRequestTableData();
			packet.TablesData.Add(new TerminalTableDataInfo_Table((int)idTable));
			this.SendPacket(packet);
		}

		#endregion
		/// <summary>
		/// Запрашивает строку таблицы
		/// </summary>
		/// <param name="idTable">Идентификатор таблицы</param>
		/// <param name="idRow">Идентификатор строки</param>
		public void RequestRow(TerminalTableId idTable, string idRow)
		{
			PacketRequestTableData packet = new PacketRequestTableData();
			packet.TablesData.Add(new TerminalTableDataInfo_Row((int)idTable, idRow));
			this.SendPacket(packet);
		}

		#endregion

		#region OnCustomListUpdate

		public event CustomListUpdateDelegate OnCustomListUpdate;
		void server_OnCustomListUpdate(short listId, string defultItem, IdStringUniqueCollection listItems)
		{
			if (this.OnCustomListUpdate != null)
			{
				this.OnCustomListUpdate(listId, defultItem, listItems);
			}
		}
		#endregion

		#region OnRecivedStandartMessages

		public event EventHandler OnRecivedStandartMessages;
		#region OnStandartMessagesRecived

		void server_OnStandartMessagesRecived(List<string> standartMessages)
		{
			// The flag and list are stored before subscribers are told, so handlers can read
			// StandartMessages.
			RecivedStandartMessages = true;
			StandartMessages = standartMessages;
			if (this.OnRecivedStandartMessages != null)
			{
				OnRecivedStandartMessages(this, EventArgs.Empty);
			}
		}

		#endregion

		#region StandartMessages

		public List<string> StandartMessages
		{
			get;
			set;
		}

		#endregion

		#region RecivedStandartMessages

		public bool RecivedStandartMessages
		{
			get;
			set;
		} 
		#endregion

		#endregion

		#region OnUpdateCustomSelectList

		public event OnUpdateCustomSelectDelegate OnUpdateCustomSelectList;

		void server_OnUpdateCustomSelectList(SignalForTerminal signalForTerminal, List<CustomListItem> updateItems)
		{
			// The signal is raised before the list update is passed on.
			RaiseSignal(signalForTerminal);

			if (this.OnUpdateCustomSelectList != null)
			{
				OnUpdateCustomSelectList(updateItems);
			}
		}

		#endregion

		#region OnMessageFromServer

		public event OnMessageFromServerDelegate OnMessageFromServer;
		void server_OnMessageFromServer(string caption, string message, int confirmCode, int readCode, int showInterval)
		{
			// A subscriber is required here; ArgNotNull is checked before the usual null test.
			TestParams.ArgNotNull(OnMessageFromServer);

			if (this.OnMessageFromServer != null)
			{
				this.OnMessageFromServer(caption, message, confirmCode, readCode, showInterval);
			}
		}

		#endregion

		#region OnUpdateCurrentInfo

		void server_OnUpdateCurrentInfo(TerminalState state, string info, List<byte> subStates)
		{
			if (this.OnUpdateCurrentInfo != null)
			{
				this.OnUpdateCurrentInfo(state, info, subStates);
			}
		}

		public event OnUpdateCurrentInfoDelegate OnUpdateCurrentInfo;

		#endregion

		#region OnShowCustomList

		public event OnShowCustomListDelegate OnShowCustomList;

		#endregion

		#region OnShowCustomGrid

		public event OnShowCustomListDelegate OnShowCustomGrid;

		#endregion

		#region CustomSelectUpdate

		#region Timer

		private Timer timerCustomSelectUpdateRequest;

		#endregion

		/// <summary>
		/// Id of the custom list to refresh, shared by CheckCurrentView,
		/// StartCustomSelectUpdateRequest and the tick.
		/// </summary>
		private int requestIdList;

		/// <summary>
		/// Called when the terminal leaves the custom select state.
		/// </summary>
		private void ResetCustomSelectUpdateRequest()
		{
			if (this.timerCustomSelectUpdateRequest != null)
			{
				this.timerCustomSelectUpdateRequest.Dispose();
				this.timerCustomSelectUpdateRequest = null;
			}
		}

		/// <summary>
		/// Both arguments must be positive. Repeating the same list id with a timer running does
		/// nothing. A new id is stored, and a timer ticking every 1000 milliseconds is created only
		/// when none exists, so a running timer simply moves to the new list.
		/// </summary>
		private void StartCustomSelectUpdateRequest(int idList, int requestIntervalSec)
		{
			TestParams.ArgPositive(idList, requestIntervalSec);

			if (timerCustomSelectUpdateRequest != null)
			{
				if (idList == requestIdList)
				{
					return;
				}
			}

			requestIdList = idList;

			if (this.timerCustomSelectUpdateRequest == null)
			{
				if (requestIntervalSec > 0)
				{
					timerCustomSelectUpdateRequest = new Timer();
                    timerCustomSelectUpdateRequest.Interval = FIRST_CUSTOM_SELECT_UPDATE_QUERY_MAX_DELAY;
					timerCustomSelectUpdateRequest.Tick += new EventHandler(timerCustomSelectUpdateRequest_Tick);
					timerCustomSelectUpdateRequest.Enabled = true;
				}
			}
		}

		public void CustomSelectClosed(int idList)
		{
		}

		DateTime lastSendQueryTimestamp = DateTime.MinValue;

		/// <summary>
		/// When a different list with a positive id is shown, that list becomes the one to refresh
		/// and a refresh check runs at once.
		/// </summary>
		public void CheckCurrentView(BaseCustomizingViewDescriptor viewDescriptor)
		{
			if (viewDescriptor is CustomizingListViewDescriptor && ((CustomizingListViewDescriptor)viewDescriptor).ListId > 0)
			{
				if (((CustomizingListViewDescriptor)viewDescriptor).ListId != requestIdList)
				{
					requestIdList = ((CustomizingListViewDescriptor)viewDescriptor).ListId;
					CallCustomSelectUpdateRequest();
				}
			}
		}

		bool isFirstRepaint = true;
		/// <summary>
		/// Sends a refresh query only for the list on screen that matches requestIdList and has a
		/// positive interval. The first call only stamps the time. Later calls send once more than
		/// RefreshQueryInterval seconds have passed since the last query, so with 30 seconds and
		/// one tick a second the query goes out about every 31 ticks.
		/// </summary>
		private void CallCustomSelectUpdateRequest()
		{
			BaseCustomizingViewDescriptor viewDescriptor = Program.statesController.CurrentRepresenterForTerminalState.GetCurrentViewDescriptor();
			if (viewDescriptor is CustomizingListViewDescriptor)
			{
				CustomizingListViewDescriptor customListViewDescriptor = (CustomizingListViewDescriptor)viewDescriptor;
				if (customListViewDescriptor.RefreshQueryInterval > 0 && requestIdList > 0)
				{
					if (customListViewDescriptor.ListId == requestIdList)
					{
						if (isFirstRepaint)
						{
							lastSendQueryTimestamp = DateTime.UtcNow;
							isFirstRepaint = false;
						}
						else if (Math.Abs((DateTime.UtcNow - lastSendQueryTimestamp).TotalSeconds) > customListViewDescriptor.RefreshQueryInterval)
						{
							TaxiServerRepresenter.ExecCommand(new CommandForServerSocket_SendDataSilent(new PacketCustomListRefreshQuery((short)requestIdList)));
							lastSendQueryTimestamp = DateTime.UtcNow;
						}
					}
				}
			}
		}

		void timerCustomSelectUpdateRequest_Tick(object sender, EventArgs e)
		{
			try
			{
				CallCustomSelectUpdateRequest();
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка при запросе обновления списка", ex);
			}
		}

		/// <summary>
		/// An empty or missing sub-state list, or any state other than OnOrder, matches. Otherwise
		/// the current sub-state's byte value must be in the list.
		/// </summary>
		private bool ContainsSubState(List<byte> showInSubStates)
		{
			if (showInSubStates == null || showInSubStates.Count == 0)
			{
				return true;
			}
			if (CurrentTerminalState != TerminalState.OnOrder)
			{
				return true;
			}
			return showInSubStates.Contains((byte)CurrentOnOrderSubState);
		}
		/// <summary>
		/// The list is shown only for its own state and sub-states, or for any state when
		/// ShowInState is Unknown. The refresh timer starts whenever an interval is set, even if
		/// the list was not shown.
		/// </summary>
		void server_OnShowCustomList(CustomizingListViewDescriptor customListDescriptor)
		{
			if (this.OnShowCustomList != null)
			{
				if (customListDescriptor.ShowInState == TerminalState.Unknown || (CurrentTerminalState == customListDescriptor.ShowInState && ContainsSubState(customListDescriptor.ShowInSubStates)))
				{
					this.OnShowCustomList(customListDescriptor);
				}
			}

			if (customListDescriptor.RefreshQueryInterval > 0)
			{
				StartCustomSelectUpdateRequest(customListDescriptor.ListId, customListDescriptor.RefreshQueryInterval);
			}
		}

		void server_OnShowCustomGrid(CustomizingListViewDescriptor customListDescriptor)
		{
			if (this.OnShowCustomGrid != null)
			{
				if (customListDescriptor.ShowInState == TerminalState.Unknown || (CurrentTerminalState == customListDescriptor.ShowInState && ContainsSubState(customListDescriptor.ShowInSubStates)))
				{
					this.OnShowCustomGrid(customListDescriptor);
				}
			}

			if (customListDescriptor.RefreshQueryInterval > 0)
			{
				StartCustomSelectUpdateRequest(customListDescriptor.ListId, customListDescriptor.RefreshQueryInterval);
			}
		}

		#endregion

        #region OnConnectionFailed

        /// <summary>
        /// After raising the failure event, the server list is rotated and a connection to the new
        /// first server is started. If no server can be read, a message is shown. Either way a
        /// background connection check is queued; its busy flag makes a second queued check return
        /// at once.
        /// </summary>
        void server_OnConnectionFailed(object sender, EventArgs e)
        {
            if (this.isCanceledConnecting)
            {
                return;
            }

            RiseConnectionFailEvent();
            RotateServers();
            string server;
            int port;
            string stopReason;
            if (GetServerAndPort(out server, out port, out stopReason))
            {
                ((ServerRepresenter)TaxiServerRepresenter).ExecCommand(new CommandForServerSocket_Connect(server, port));
            }
            else
            {
                this.RaiseShowMessage("Ошибка подключения", string.Format("Не смогли получить адрес и порт сервера:{0}{1}", Environment.NewLine, stopReason));
            }
            
			ThreadPool.QueueUserWorkItem(TestConnection);
		}

        #endregion

		#region RaiseAlert

		/// <summary>
		/// Toggles the alert between Normal and Signal and waits for the server's confirmation. The
		/// new state is sent as the operation id, 0 or 1, in a silent packet on the thread pool.
		/// </summary>
		public void RaiseAlert()
		{
			TerminalAlertState = TerminalAlertState == TerminalAlertStateEnum.Signal ? TerminalAlertStateEnum.Normal : TerminalAlertStateEnum.Signal;
			TerminalAlertingState = TerminalAlertingStateEnum.WaitConfirm;
			PacketWithSelectedCommandCode packet = new PacketWithSelectedCommandCode(TerminalCommandCodes.CMD_Alert);
			packet.OperationId = (int)this.TerminalAlertState;
			SendPacketSilentAsync(packet);
		}

		#region terminalAlertState


		private TerminalAlertStateEnum terminalAlertState;

		public TerminalAlertStateEnum TerminalAlertState
		{
			get { return terminalAlertState; }
			set
			{
				if (this.terminalAlertState != value)
				{
					this.terminalAlertState = value;
				}
			}
		}

		#endregion

		#region terminalAlertState

		private TerminalAlertingStateEnum terminalAlertingState;

		public TerminalAlertingStateEnum TerminalAlertingState
		{
			get { return terminalAlertingState; }
			set
			{
				if (this.terminalAlertingState != value)
				{
					this.terminalAlertingState = value;
				}
			}
		}

		#endregion

		#region TerminalAlertStateEnum
		public enum TerminalAlertStateEnum
		{
			Normal = 0,
			Signal = 1
		}
		#endregion

		#region TerminalAlertingStateEnum
		public enum TerminalAlertingStateEnum
		{
			Normal = 0,
			WaitConfirm = 1,
			Signal = 2,
		}
		#endregion

		#endregion

		#region ExecuteCommand, ListItemSelected

		/// <summary>
		/// Static, so every controller instance shares one throttle on command processing.
		/// </summary>
		public static DateTime lastProcessCommandTimestamp = DateTime.MinValue;

		/// <summary>
		/// Выполняет команду
		/// </summary>
		/// <param name="commandCode"></param>
		public void ExecuteCommand(int idOperation, TerminalCommandCodes commandCode)
		{
			if (commandCode == TerminalCommandCodes.CMD_Map_RouteTo_AddrFrom || commandCode == TerminalCommandCodes.CMD_Map_ShowRoute_AddrTo)
			{
				this.RaiseShowMessage(ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_WARNING), "Доступно только в андроид");
				return;
			}
			
			if (lastProcessCommandTimestamp != DateTime.MinValue)
			{
				if ((TerminalTimeUtils.GetCurrentTime() - lastProcessCommandTimestamp).TotalMilliseconds < TerminalTimeUtils.COMMANDS_TIMEOUT_MILLISEC)
				{
					return;
				}
			}

			try
			{
				if (CurrentTerminalState != TerminalState.OnOrder || !ProcessedCommandOnOrderEx(commandCode))
				{
					PacketWithSelectedCommandCode packet = new PacketWithSelectedCommandCode(commandCode);
					packet.OperationId = idOperation;
					SendPacket(packet);
				}
			}
			finally
			{
				lastProcessCommandTimestamp = TerminalTimeUtils.GetCurrentTime();
			}
		}

		/// <summary>
		/// Long-operation events bracket the work, and DoEvents lets the UI show that state before
		/// processing starts.
		/// </summary>
		private bool ProcessedCommandOnOrderEx(TerminalCommandCodes commandCode)
		{
			this.RaiseStartLongOperation();
            Application.DoEvents();
			try
			{
				return ProcessedCommandOnOrder(commandCode);
			}
			finally
			{
				this.RaiseStopLongOperation();
			}
		}

		private void SendPacketAsync(TaxiPacket packet)
		{
			ThreadPool.QueueUserWorkItem(SendPacketFromAsync, packet);
		}

		/// <summary>
		/// Errors are logged here because this runs on a thread-pool thread, where an unhandled
		/// exception would end the process.
		/// </summary>
		private void SendPacketFromAsync(object state)
		{
			try
			{
				if (state is TaxiPacket)
				{
					SendPacket((TaxiPacket)state);
				}
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка при асинхронной отправке пакета", ex);
			}
		}

		private void SendPacketSilentAsync(TaxiPacket packet)
		{
			ThreadPool.QueueUserWorkItem(SendPacketSilentFromAsync, packet);
		}

		private void SendPacketSilentFromAsync(object state)
		{
			try
			{
				if (state is TaxiPacket)
				{
					SendPacketSilent((TaxiPacket)state);
				}
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка при асинхронной отправке \"тихого\" пакета", ex);
			}
		}

		private void ExecuteCommandForce(TerminalCommandCodes commandCode)
		{
			PacketWithSelectedCommandCode packet = new PacketWithSelectedCommandCode(commandCode);
			SendPacketAsync(packet);
		}

		private void ExecuteCommandSilent(TerminalCommandCodes commandCode)
		{
			PacketWithSelectedCommandCode packet = new PacketWithSelectedCommandCode(commandCode);
			SendPacketSilentAsync(packet);
		}

		/// <summary>
		/// In OnOrder the selection is sent silently; otherwise it goes through SendPacket, which
		/// throws when not connected.
		/// </summary>
		public void ListItemSelected(short idList, List<string> idListItem, TerminalCommandCodes selectedCommandCode)
		{
			if (CurrentTerminalState == TerminalState.OnOrder)
			{
				SendPacketSilent(new PacketClientSelectListItem(idList, idListItem, (byte)selectedCommandCode));
			}
			else
			{
				SendPacket(new PacketClientSelectListItem(idList, idListItem, (byte)selectedCommandCode));
			}
		}

		public void ListItemSelected(string idListItem)
		{
			SendPacket(new PacketCustomSelectResult(idListItem));
		}

		public void QueryStandartMessages()
		{
			SendPacket(new PacketQueryStandartMessages());
		}

		public void SendMessage(string message)
		{
			SendPacketSilent(new PacketMessageToServer(message));
		}

		public void SendErrorMessage(string message)
		{
			SendPacketSilent(new PacketFrom_ErrorMsg(message));
		}

		public void SendGPSData(double lat, double lon, double avgSpeed, int direction)
		{
			// Positions are sent only when the session options ask for GPS data.
			if (SessionParams.IsSendGPSData)
			{
				SendPacketSilent(new PacketGps_Data(lat, lon, avgSpeed, direction));
			}
		}

		public void SendOfferMessage(string message)
		{
			SendPacketSilent(new PacketFrom_OfferMsg(message));
		}

		public void RequestResource(ResourceItemType resourceType, int resourceId)
		{
			PacketGetResource packet = new PacketGetResource();
			// The resource id is converted with Convert.ToInt16, which throws OverflowException
			// above 32767 or below -32768.
			packet.Resources.Add(new ResourceItemHandler(Convert.ToInt16(resourceId)) { Type = resourceType });
			SendPacketAsync(packet);
		}

		/// <summary>
		/// Attaches the current position to CMD_Order_Rode and CMD_Alert packets while GPS is
		/// active. It throws when the server is not connected unless the terminal is in
		/// Disconnected, and otherwise queues a normal send.
		/// </summary>
		private void SendPacket(TaxiPacket packet)
		{
			if (packet is PacketWithSelectedCommandCode)
			{
				switch (((PacketWithSelectedCommandCode)packet).CommandCode)
				{
					case TerminalCommandCodes.CMD_Order_Rode:
					case TerminalCommandCodes.CMD_Alert:
						if (GPSEnvironment.IsActiveGPS)
						{
							packet.Lat = GPSEnvironment.CurrentLocation.Lat;
							packet.Lon = GPSEnvironment.CurrentLocation.Lon;
						}
						break;
				}
			}

			if (!TaxiServerRepresenter.IsConnected && CurrentTerminalState != TerminalState.Disconnected)
			{
				throw new WMException_NoServerConnection("Связь с сервером отсутствует");
			}

			TaxiServerRepresenter.ExecCommand(new CommandForServerSocket_SendData(packet));
		}

		private void SendPacketSilent(TaxiPacket packet)
		{
			// Same connection rule as SendPacket, but only CMD_Alert gets a position and the send
			// is silent.
			if (!TaxiServerRepresenter.IsConnected && CurrentTerminalState != TerminalState.Disconnected)
			{
				throw new WMException_NoServerConnection("Связь с сервером отсутствует");
			}

			if (packet is PacketWithSelectedCommandCode)
			{
				if (((PacketWithSelectedCommandCode)packet).CommandCode == TerminalCommandCodes.CMD_Alert)
				{
					if (GPSEnvironment.IsActiveGPS)
					{
						packet.Lat = GPSEnvironment.CurrentLocation.Lat;
						packet.Lon = GPSEnvironment.CurrentLocation.Lon;
					}
				}
			}

			TaxiServerRepresenter.ExecCommand(new CommandForServerSocket_SendDataSilent(packet));
		}

		#endregion

		/// <summary>
		/// Last time each signal was raised or suppressed, used for the 5-second suppression in
		/// RaiseSignal.
		/// </summary>
		private SortedList<SignalForTerminal, DateTime> signalTimestamps = new SortedList<SignalForTerminal, DateTime>();

		/// <summary>
		/// Возникает при подаче сигнала
		/// </summary>
		/// <param name="signal"></param>
		public void RaiseSignal(SignalForTerminal signal)
		{
			if (signal != SignalForTerminal.None)
			{
				if (this.OnSignal != null)
				{
					if (signalTimestamps.ContainsKey(signal))
					{
						if ((DateTime.UtcNow - signalTimestamps[signal]).TotalSeconds < 5)
						{
							signalTimestamps[signal] = DateTime.UtcNow;
							return;
						}
					}

					this.OnSignal(signal);
					signalTimestamps[signal] = DateTime.UtcNow;

					CheckTerminalInterfaceInfo();
				}
			}
		}

		/// <summary>
		/// Clears login, password and servers. It restores font sizes to 9, the new-order melody
		/// defaults, colour scheme 0 and an empty GPS port. The options are then saved, and
		/// base.ResetOptions runs last.
		/// </summary>
		public override void ResetOptions()
		{
			this.Options.SetValue("login", "");
			this.Options.SetValue("password", "");
			this.Options.SetValue("servers", "");
			
			this.Options.SetValue("interface_menu_font_size", Convert.ToInt32(9f));
			
			this.Options.SetValue("play_melody_for_new_order", true);
			this.Options.SetValue("file_melody_for_new_order", "");
			this.Options.SetValue("melody_volume_for_new_order", 5);
			this.Options.SetValue("interface_list_font_size", 9);
			this.Options.SetValue("interface_menu_font_size", 9);
			this.Options.SetValue("interface_title_font_size", 9);
			
			StyleProvider.MenuFontSize = 9;
			StyleProvider.TitleFontSize = 9;
			StyleProvider.ListFontSize = 9;

			Options.SetValue("color_scheme", 0);

			StyleProvider.Instance = TerminalColorSchemes.GetStyleProvider(Style.Default);
			Options.SetValue("gps_comm_port", "");
			Options.SaveOptions();

			base.ResetOptions();
		}

		/// <summary>
		/// Read lazily from the options and read again while empty; the setter compares ignoring
		/// case, saves and raises OnChangedGPSCommPort.
		/// </summary>
		public string GPSCommPort
		{
			get
			{
				if (string.IsNullOrEmpty(gpsCommPort))
				{
					gpsCommPort = Options.GetValue("gps_comm_port", "") as string;
				}

				return gpsCommPort;
			}
			set
			{
				if (!gpsCommPort.Equals(value, StringComparison.CurrentCultureIgnoreCase))
				{
					gpsCommPort = value;
					Options.SetValue("gps_comm_port", value);
					Options.SaveOptions();

					if (this.OnChangedGPSCommPort != null)
					{
						this.OnChangedGPSCommPort(this, EventArgs.Empty);
					}
				}
			}
		}

		string gpsCommPort;

		/// <summary>
		/// The getter re-reads the option on every access and refreshes the field, so the setter
		/// compares against the last value read.
		/// </summary>
		public bool UseAlternativeCommConnection
		{
			get
			{
				useAlternativeCommConnection = Options.GetValue_Boolean("gps_comm_alt_conn", false);
				return useAlternativeCommConnection;
			}
			set
			{
				if (useAlternativeCommConnection != value)
				{
					useAlternativeCommConnection = value;
					Options.SetValue("gps_comm_alt_conn", value);
					Options.SaveOptions();
					if (this.OnChangedGPSCommPort != null)
					{
						this.OnChangedGPSCommPort(this, EventArgs.Empty);
					}
				}
			}
		}
		bool useAlternativeCommConnection;

		/// <summary>
		/// StartGps checks this option before gps_comm_alt_conn, so when it is set the
		/// external-library device is used regardless of the other flag.
		/// </summary>
		public bool UseAlternativeCommConnectionCE
		{
			get
			{
				useAlternativeCommConnectionCE = Options.GetValue_Boolean("gps_comm_alt_conn_ce", false);
				return useAlternativeCommConnectionCE;
			}
			set
			{
				if (useAlternativeCommConnectionCE != value)
				{
					useAlternativeCommConnectionCE = value;
					Options.SetValue("gps_comm_alt_conn_ce", value);
					Options.SaveOptions();
					if (this.OnChangedGPSCommPort != null)
					{
						this.OnChangedGPSCommPort(this, EventArgs.Empty);
					}
				}
			}
		}
		bool useAlternativeCommConnectionCE;


		/// <summary>
		/// Defaults to "4800" when not stored; StartGps reads the same key as an int with the same
		/// default.
		/// </summary>
		public string CommBaudRate
		{
			get
			{
				if (string.IsNullOrEmpty(commBaudRate))
				{
					this.commBaudRate = Options.GetValue("gps_comm_baud_rate", "4800") as string;
				}

				return commBaudRate;
			}
			set
			{
				if (!commBaudRate.Equals(value, StringComparison.CurrentCultureIgnoreCase))
				{
					commBaudRate = value;
					Options.SetValue("gps_comm_baud_rate", value);
					Options.SaveOptions();
					
					if (this.OnChangedGPSCommPort != null)
					{
						this.OnChangedGPSCommPort(this, EventArgs.Empty);
					}
				}
			}
		}

		string commBaudRate;

		public event EventHandler OnChangedGPSCommPort;

		#region OnChangedPlayMelodyForNewOrder

		/// <summary>
		/// Возникает при запуске или полной остановке мелодии при появлении нового заказа
		/// </summary>
		public event EventHandler OnChangedPlayMelodyForNewOrder;

		#endregion
		#region OnChangedFileMelodyForNewOrder

		/// <summary>
		/// Возникает при смене файла с мелодией нового заказа
		/// </summary>
		public event EventHandler OnChangedFileMelodyForNewOrder;

		#endregion
		#region OnChangedMelodyVolumeForNewOrder

		/// <summary>
		/// Возникает при смене громкости мелодии
		/// </summary>
		public event EventHandler OnChangedMelodyVolumeForNewOrder;

		#endregion
		#region OnChangedNewOrderSignal

		/// <summary>
		/// Возникает при смене настроек звукового оповещения о новом заказе
		/// </summary>
		public event EventHandler OnChangedNewOrderSignal;
		
		public void RaiseChangedNewOrderSignalEvent()
		{
			if (this.OnChangedNewOrderSignal != null)
			{
				this.OnChangedNewOrderSignal(this, EventArgs.Empty);
			}
		}

		#endregion

		#region GetAvalibleGPSSources

		/// <summary>
		/// Возвращает список доступных GPS-источников
		/// </summary>
		/// <returns></returns>
		public List<string> GetAvalibleGPSSources()
		{
            // A fixed list of 20 names, COM0 to COM19; the ports are not probed.
            List<string> avalibleSources = new List<string>();
            avalibleSources.Add("COM0");
            avalibleSources.Add("COM1");
            avalibleSources.Add("COM2");
            avalibleSources.Add("COM3");
            avalibleSources.Add("COM4");
            avalibleSources.Add("COM5");
            avalibleSources.Add("COM6");
            avalibleSources.Add("COM7");
            avalibleSources.Add("COM8");
            avalibleSources.Add("COM9");
            avalibleSources.Add("COM10");
            avalibleSources.Add("COM11");
            avalibleSources.Add("COM12");
            avalibleSources.Add("COM13");
            avalibleSources.Add("COM14");
            avalibleSources.Add("COM15");
            avalibleSources.Add("COM16");
            avalibleSources.Add("COM17");
            avalibleSources.Add("COM18");
            avalibleSources.Add("COM19");

			return avalibleSources;
		}
		#endregion

        #region GetAvalibleCommBaudRates

        /// <summary>
        /// Fixed list of offered baud rates; the first entry matches the default used by
        /// CommBaudRate and StartGps.
        /// </summary>
        public List<string> GetAvalibleCommBaudRates()
        {
            List<string> avalibleSources = new List<string>();
            avalibleSources.Add("4800");
            avalibleSources.Add("9600");
            avalibleSources.Add("19200");
            avalibleSources.Add("38400");
            avalibleSources.Add("57600");
            avalibleSources.Add("115200");

            return avalibleSources;
        }
        #endregion

		#region PlaySoundOnNewOrder

		/// <summary>
		/// Позволяет выбрать, нужно ли проигрывать мелодию при поступлении нового заказа
		/// </summary>
		public bool PlaySoundOnNewOrder
		{
			// Read straight from the options each time; the setter writes only a changed value and
			// raises the general signal event before the melody event.
			get
			{
                return Options.GetValue_Boolean("play_melody_for_new_order", true);
            }
			set
			{
				if (value != Options.GetValue_Boolean("play_melody_for_new_order", true))
				{
					Options.SetValue("play_melody_for_new_order", value);

					if (this.OnChangedNewOrderSignal != null)
					{
						this.OnChangedNewOrderSignal(this, EventArgs.Empty);
					}

					if (this.OnChangedPlayMelodyForNewOrder != null)
					{
						this.OnChangedPlayMelodyForNewOrder(this, EventArgs.Empty);
					}
				}
			}
		}

		#endregion

		#region Скрытие серверов и пароля

		#region HideServers

		/// <summary>
		/// Позволяет управлять признаком скрытия серверов
		/// </summary>
		public bool HideServers
		{
			// Also written by server_OnConnect when the server sends HideServerAddress.
			get
			{
				return Options.GetValue_Boolean("OPTION_HIDE_SERVER_ADDRESS", false);
			}
			set
			{
				if (value != Options.GetValue_Boolean("OPTION_HIDE_SERVER_ADDRESS", false))
				{
					Options.SetValue("OPTION_HIDE_SERVER_ADDRESS", value);
				}
			}
		}

		#endregion

		#region HideLogin

		/// <summary>
		/// Позволяет управлять признаком скрытия логина
		/// </summary>
		public bool HideLogin
		{
			get
			{
				return Options.GetValue_Boolean("OPTION_HIDE_LOGIN", false);
			}
			set
			{
				if (value != Options.GetValue_Boolean("OPTION_HIDE_LOGIN", false))
				{
					Options.SetValue("OPTION_HIDE_LOGIN", value);
				}
			}
		}

		#endregion

		#region HidePassword

		/// <summary>
		/// Позволяет управлять признаком скрытия пароля
		/// </summary>
		public bool HidePassword
		{
			get
			{
                return Options.GetValue_Boolean("OPTION_HIDE_PASSWORD", false);
			}
			set
			{
				if (value != Options.GetValue_Boolean("OPTION_HIDE_PASSWORD", false))
				{
					Options.SetValue("OPTION_HIDE_PASSWORD", value);
				}
			}
		}

		#endregion
		#endregion

		#region Управление прослушиванием и мелодиями для сигналов
		/// <summary>
		/// Each signal has its own key built from its numeric value, so signal 3 reads
		/// "PLAY_SOUND_FOR_3"; a missing key counts as enabled.
		/// </summary>
		public bool IsExecSignal(byte signal)
		{
			return Options.GetValue_Boolean("PLAY_SOUND_FOR_" + signal, true);
		}

		public void SetExecSignal(byte signal, bool value)
		{
			Options.SetValue("PLAY_SOUND_FOR_" + signal, value);
		}

		public string GetSignalFile(byte signal)
		{
            // The melody key works the same way with "MELODY_", and a missing key gives an empty
            // string.
            return (string)Options.GetValue("MELODY_" + signal, (string)string.Empty);
		}

		public void SetSignalFile(byte signal, string value)
		{
			Options.SetValue("MELODY_" + signal, value);
		}

		#region Громкость
		/// <summary>
		/// Название файла, с которым воспроизводится мелодия оповещения о новом заказе
		/// </summary>
		public string SoundFileNameForNewOrder
		{
			get
			{
                return Options.GetValue("file_melody_for_new_order", (string)string.Empty).ToString();
			}
			set
			{
				// Only a changed file name is written, and both the general signal event and the
				// file event are raised.
				if (value != Options.GetValue("file_melody_for_new_order", (string)string.Empty).ToString())
				{
					Options.SetValue("file_melody_for_new_order", value);
					if (this.OnChangedNewOrderSignal != null)
					{
						this.OnChangedNewOrderSignal(this, EventArgs.Empty);
					}

					if (this.OnChangedFileMelodyForNewOrder != null)
					{
						this.OnChangedFileMelodyForNewOrder(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Громкость мелодии оповещения о новом заказе
		/// </summary>
		public int SoundVolumeForNewOrder
		{
			get
			{
                return Options.GetValue_Int32("melody_volume_for_new_order", MAX_MELODY_VOLUME);
			}
			set
			{
				if (value != Options.GetValue_Int32("melody_volume_for_new_order", MAX_MELODY_VOLUME))
				{
					Options.SetValue("melody_volume_for_new_order", value);

					if (this.OnChangedNewOrderSignal != null)
					{
						this.OnChangedNewOrderSignal(this, EventArgs.Empty);
					}

					if (this.OnChangedMelodyVolumeForNewOrder != null)
					{
						this.OnChangedMelodyVolumeForNewOrder(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Максимальная громкость мелодии
		/// </summary>
		public int SoundVolumeForNewOrderMax
		{
			get
			{
				return MAX_MELODY_VOLUME;
			}
		}
		#endregion
		#endregion

		#region Переподключение к серверу

		#region ResetConnection, ConnectToServer

		/// <summary>
		/// Created by ResetConnectionTimerByTimout and released by CancelConnectionTimerByTimout;
		/// it drives repeated reconnect attempts.
		/// </summary>
		private Timer resetConnectionTimerByTimout;

		/// <summary>
		/// Set by CancelConnecting and cleared by ConnectToServer; the failure handler and the
		/// timer tick stop acting while it is set.
		/// </summary>
		private bool isCanceledConnecting;

        /// <summary>
        /// Any previous timer is released first so only one reconnect timer ticks.
        /// </summary>
        private void ResetConnectionTimerByTimout()
        {
			CancelConnectionTimerByTimout();

            resetConnectionTimerByTimout = new Timer();
            resetConnectionTimerByTimout.Interval = RESET_CONNECTION_TIMOUT_MS;
            resetConnectionTimerByTimout.Tick += new EventHandler(resetConnectionTimerByTimout_Tick);
            resetConnectionTimerByTimout.Enabled = true;
        }

        #region OnInitConnectionFail

        /// <summary>
        /// Возникает при неудаче начального подключения
        /// </summary>
        public event EventHandler OnInitConnectionFail;

        /// <summary>
        /// The finally block stops the reconnect timer even if a subscriber throws.
        /// </summary>
        void server_OnInitConnectionFail(object sender, EventArgs e)
        {
            try
            {
                if (this.OnInitConnectionFail != null)
                {
                    this.OnInitConnectionFail(this, EventArgs.Empty);
                }
            }
            finally
            {
                CancelConnectionTimerByTimout();
            }
        }

        #endregion

        private void CancelConnectionTimerByTimout()
        {
            if (resetConnectionTimerByTimout != null)
            {
                resetConnectionTimerByTimout.Dispose();
                resetConnectionTimerByTimout = null;
            }
        }

        /// <summary>
        /// Order of steps: force the socket closed, reset the session and send a disconnect, and
        /// optionally rotate to the next server. Then the failure is reported and ConnectToServer
        /// runs, which re-arms the 30-second timer.
        /// </summary>
        private void ResetConnectionInternal(bool doRotateServers)
        {
			TaxiServerRepresenter.DisconnectForce();
			Disconnect();
            if (doRotateServers)
            {
				RotateServers();
            }
            RiseConnectionFailEventInternal();
            this.ConnectToServer();
        }
		public void ResetConnection()
		{
			// Only closes the current connection through the representer; errors are logged.
			try
			{
					((ServerRepresenter)TaxiServerRepresenter).CloseConnectionInternal();
			}
			catch (Exception ex)
			{
				ExceptionUtils.Process("ResetConnection. Ошибка при отключении", ex);
			}
		}

        /// <summary>
        /// The timer is disabled while working. A cancelled connect returns before the inner
        /// finally, so the timer stays off. Otherwise a reconnect with server rotation runs when
        /// not connected, and the timer is switched back on.
        /// </summary>
        private void resetConnectionTimerByTimout_Tick(object sender, EventArgs e)
        {
            try
            {
                resetConnectionTimerByTimout.Enabled = false;
                if (isCanceledConnecting)
                {
                    return;
                }
                try
                {
					try
					{
						if (!Server.IsConnected)
						{
						    ResetConnectionInternal(true);
						}
					}
					catch (Exception ex)
					{
						ExceptionUtils.Process("ResetConnectionByTimout. Ошибка при запуске очередной попытки подключения", ex);
					}
                }
                finally
                {
                    resetConnectionTimerByTimout.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                ClientExceptionUtils.Process("Ошибка в методе переподключения к серверу", ex);
            }
        }

        public void CancelConnecting()
        {
            try
            {
                // The flag is set before the timer is cancelled and the socket forced closed, so a
                // failure event raised meanwhile is ignored.
                isCanceledConnecting = true;
                CancelConnectionTimerByTimout();
				TaxiServerRepresenter.DisconnectForce();
            }
            catch (Exception ex)
            {
                ClientExceptionUtils.Process("Ошибка при отмене подключения к серверу", ex);
            }
        }

        /// <summary>
        /// Clears the cancel flag, arms the reconnect timer, disconnects and connects to the first
        /// configured server. Unlike the failure handler, it throws when no server can be read.
        /// </summary>
        public void ConnectToServer()
        {
            this.isCanceledConnecting = false;
            this.ResetConnectionTimerByTimout();
			Disconnect();
            string server;
            int port;
            string stopReason;
            if (GetServerAndPort(out server, out port, out stopReason))
            {
                ((ServerRepresenter)TaxiServerRepresenter).ExecCommand(new CommandForServerSocket_Connect(server, port));
            }
            else
            {
                throw new Exception(string.Format("Не смогли получить адрес и порт сервера:{0}{1}", Environment.NewLine, stopReason));
            }
        }

        #endregion

        #region server_OnConnect

		/// <summary>
		/// A non-result command fails the ArgTrue check. On success, session options are stored,
		/// the server list is merged and the hide flags and device logging applied. The journal is
		/// cleared, monitoring and GPS started, success handled and Monitor run. A denial passes
		/// the server's description on.
		/// </summary>
		void server_OnConnect(CommandFromServer commandFromServer)
		{
            if (!(commandFromServer is CommandFromServerTaxi_ConnectResult))
            {
                TestParams.ArgTrue((commandFromServer is CommandFromServerTaxi_ConnectResult));
            }

			if (((CommandFromServerTaxi_ConnectResult)commandFromServer).IsConnected)
			{
				LastPingTimestamp = TerminalTimeUtils.GetCurrentTime();
				CommandFromServerTaxi_ConnectSuccess connectSuccess = (CommandFromServerTaxi_ConnectSuccess)commandFromServer;
				SessionParams.SetSessionOptions(connectSuccess.IdDriver, connectSuccess.IdSession, connectSuccess.OptionsFromServer);

				// The stored list is replaced when it is empty, when the counts differ, or when
				// any new entry, trimmed and ignoring case, is missing from it. The same set in
				// another order keeps the current, possibly rotated order: "b:1,a:1" stays when
				// "a:1,b:1" arrives.
				if (connectSuccess.OptionsFromServer.ContainsKey(TerminalOptionsFromServer.ServersList))
				{
					string newServersInfo = connectSuccess.OptionsFromServer[TerminalOptionsFromServer.ServersList] as string;
					if (!string.IsNullOrEmpty(newServersInfo))
					{
						string currentServersInfo = Options.GetValue("servers", "") as string;
						if (string.IsNullOrEmpty(currentServersInfo))
						{
							Options.SetValue("servers", newServersInfo);
						}
						else
						{
							string[] newServers = newServersInfo.Split(',');
							for (int i = 0; i < newServers.Length; i++)
							{
								newServers[i] = newServers[i].Trim();
							}

							string[] currentServers = currentServersInfo.Split(',');
							for (int i = 0; i < currentServers.Length; i++)
							{
								currentServers[i] = currentServers[i].Trim();
							}

							if (currentServers.Length != newServers.Length)
							{
								Options.SetValue("servers", newServersInfo);
							}
							else
							{
								bool isNewChanged = false;
								for (int i = 0; i < newServers.Length; i++)
								{
									isNewChanged = true;
									for (int j = 0; j < currentServers.Length; j++)
									{
										if (newServers[i].Equals(currentServers[j], StringComparison.CurrentCultureIgnoreCase))
										{
											isNewChanged = false;
											break;
										}
									}

									if (isNewChanged)
									{
										break;
									}
								}
								if (isNewChanged)
								{
									Options.SetValue("servers", newServersInfo);
								}
							}
						}
					}
				}
				if (connectSuccess.OptionsFromServer.ContainsKey(TerminalOptionsFromServer.HideLogin))
				{
					Options.SetValue("OPTION_HIDE_LOGIN", connectSuccess.OptionsFromServer[TerminalOptionsFromServer.HideLogin]);
				}

				if (connectSuccess.OptionsFromServer.ContainsKey(TerminalOptionsFromServer.HidePassword))
				{
					Options.SetValue("OPTION_HIDE_PASSWORD", connectSuccess.OptionsFromServer[TerminalOptionsFromServer.HidePassword]);
				}

				if (connectSuccess.OptionsFromServer.ContainsKey(TerminalOptionsFromServer.HideServerAddress))
				{
					Options.SetValue("OPTION_HIDE_SERVER_ADDRESS", connectSuccess.OptionsFromServer[TerminalOptionsFromServer.HideServerAddress]);
				}
				// Device logging is disabled when the server sends no DeviceLogEnable or sends it
				// as false; any other value enables it.
				if (!connectSuccess.OptionsFromServer.ContainsKey(TerminalOptionsFromServer.DeviceLogEnable) || (connectSuccess.OptionsFromServer[TerminalOptionsFromServer.DeviceLogEnable] is bool) && (!(bool)connectSuccess.OptionsFromServer[TerminalOptionsFromServer.DeviceLogEnable]))
				{
					GlobalTypesWM.Diagnostics.Logger.disableLog = true;
				}
				else
				{
					GlobalTypesWM.Diagnostics.Logger.disableLog = false;
				}

				// Unsent journal data was passed with the login command in server_OnPromptConnect;
				// once the server accepts, the journal is cleared and saved empty.
				OrderJournal.ResetJournal();
				timeOfNotification = DateTime.MinValue;
				OrderJournal.Save(null);

				InitTerminalMonitoring();
				try
				{
					StartGps();
				}
				catch (Exception ex)
				{
					ClientExceptionUtils.Process("Ошибка при запуске GPS", ex);
				}
				ProcessOnSuccessConnect();

				Monitor();
			}
			else
			{
				ProcessOnDeniedConnect(((CommandFromServerTaxi_ConnectDenied)commandFromServer).Description);
			}
		}
		#endregion

		#region server_OnPromptConnect

		/// <summary>
		/// The base controller's Server cast to the taxi representer; the constructor and Dispose
		/// use it to attach and detach handlers.
		/// </summary>
		private TaxiServerRepresenter TaxiServerRepresenter
		{
			get
			{
				return (TaxiServerRepresenter)Server;
			}
		}

		void server_OnPromptConnect(CommandFromServer commandFromServer)
		{
			// Login and unsent journal data are sent only from Disconnected; TestConnection's
			// forced reconnect passes the credentials in its own call.
			if (CurrentTerminalState == TerminalState.Disconnected)
			{
				//2. Здесь отсылаем аутентификационную информацию на сервер
				((ServerRepresenter)TaxiServerRepresenter).ExecCommand(new CommandForServer_TaxiConnect(Options.GetValue("login", "") as string, Options.GetValue("password", "") as string, OrderJournal.GetUnsendData()));
			}
			ThreadPool.QueueUserWorkItem(TestConnection);
		}

        #endregion

		#region OnSuccessConnect, OnDeniedConnect

		public event ClientControllerEventHandler OnSuccessConnect;
		public event ClientControllerEventHandler OnDeniedConnect;

		/// <summary>
		/// Cancels the reconnect timer, tells subscribers, and starts periodic GPS sending when the
		/// session asks for it.
		/// </summary>
		private void ProcessOnSuccessConnect()
		{
            CancelConnectionTimerByTimout();
			if (OnSuccessConnect != null)
			{
				OnSuccessConnect(ClientControllerEvent.Empty);
			}

			if (SessionParams.IsSendGPSData)
			{
				StartSendGPSData(SessionParams.SendGPSDataInterval);
			}
		}

		private void ProcessOnDeniedConnect(string description)
		{
            CancelConnectionTimerByTimout();
			if (OnDeniedConnect != null)
			{
				OnDeniedConnect(new ClientControllerEventWithDescription(description));
			}
		}

		#endregion
		
        #region OnConnectionFail

		public event ClientControllerEventHandler OnConnectionFail;

		/// <summary>
		/// Does nothing after CancelConnecting; otherwise it raises the failure event and queues a
		/// connection check.
		/// </summary>
		private void RiseConnectionFailEvent()
		{
		    if (isCanceledConnecting)
			{
                return;
			}

            RiseConnectionFailEventInternal();
			
            ThreadPool.QueueUserWorkItem(TestConnection);
		}
        private void RiseConnectionFailEventInternal()
        {
            if (OnConnectionFail != null)
            {
                OnConnectionFail(ClientControllerEvent.Empty);
            }
        }

		#endregion

		/// <summary>
		/// Uses only the first comma-separated entry, in the form host:port or host. "srv:5000"
		/// gives srv and 5000, and "srv" gives port 0. "srv:" and "a:b:c" are rejected. "srv:x"
		/// fails to parse, and its reason is logged and returned.
		/// </summary>
		bool GetServerAndPort(out string server, out int port, out string stopReason)
		{
			string serversInfo = Options.GetValue("servers", "") as string;

			server = "";
			port = 0;
			stopReason = "";

			if (string.IsNullOrEmpty(serversInfo) || string.IsNullOrEmpty(serversInfo.Trim()))
			{
				stopReason = "В настройках не указан адрес сервера и порт по которым требуется подключаться";
				return false;
			}

			string[] servers = serversInfo.Split(',');

			if (servers == null || servers.Length == 0)
			{
				stopReason = "В настройках не указан адрес сервера и порт по которым требуется подключаться";
				return false;
			}

			string serverPort = servers[0];

			string[] serverAndPort = serverPort.Trim().Split(':');
			if (serverAndPort == null || serverAndPort.Length == 0 || serverAndPort.Length > 2 || string.IsNullOrEmpty(serverAndPort[0]) || (serverAndPort.Length > 1 && (string.IsNullOrEmpty(serverAndPort[1]))))
			{
				stopReason = "В настройках не указан адрес сервера и/или порт по которым требуется подключаться";
				return false;
			}

			try
			{
                if (serverAndPort.Length == 2)
                {
                    port = int.Parse(serverAndPort[1]);
                }
                else if (serverAndPort.Length == 1)
                {

                    port = 0;
                }
                else
                {
                    throw new ArgumentException("Порт сервера указан неверно");
                }
			}
			catch (Exception ex)
			{
				stopReason = string.Format("Порт, по которому требуется подключиться, указан неверно (адрес сервера: {0})", serverPort);
				ExceptionUtils.Process(stopReason, ex);
				return false;
			}

			server = serverAndPort[0];

			return true;
		}

		#region RotateServers, Disconnect

		/// <summary>
		/// Moves the last entry to the front, so "a,b,c" becomes "c,a,b". Since connections use the
		/// first entry, servers are tried in the order a, c, b. Entries are kept untrimmed, and a
		/// single entry is left as is.
		/// </summary>
		public void RotateServers()
		{
			string serversInfo = Options.GetValue("servers", "") as string;
			if (string.IsNullOrEmpty(serversInfo) || string.IsNullOrEmpty(serversInfo.Trim()))
			{
				return;
			}

			string[] servers = serversInfo.Split(',');

			if (servers.Length <= 1)
			{
				return;
			}

			string lastServer = servers[servers.Length - 1];
			for (int i = servers.Length - 1; i >= 1; i--)
			{
				servers[i] = servers[i - 1];
			}
			serversInfo = lastServer;
			for (int i = 1; i < servers.Length; i++)
			{
				serversInfo += "," + servers[i];
			}

			Options.SetValue("servers", serversInfo);
			Options.SaveOptions();
		}

		public void Disconnect()
		{
			// Session parameters are cleared before the disconnect command is queued.
			SessionParams.Reset();
			Server.ExecCommand(new CommandForServer_Disconnect());
		}

		#endregion
		#endregion

		#region GPS

		/// <summary>
		/// Guards creation, disposal and device start of the GPS manager; Monitor locks allow
		/// StartGps to call StopGps while holding it.
		/// </summary>
		private object syncGPS = new object();
		private DeviceManager gpsDeviceManager;
		/// <summary>
		/// Time of the last packet passed to TerminalGPSHost, used to forward packets at a limited
		/// rate.
		/// </summary>
		private DateTime lastRecivegGPSDataTimestamp;
		/// <summary>
		/// Makes GPS start errors log once until a start succeeds.
		/// </summary>
		private bool hasConnectGPSError;

		/// <summary>
		/// Управляет GPS-устройствами
		/// </summary>
		private DeviceManager GpsDeviceManager
		{
			// Created lazily under the lock with the NMEA packet factory and the three handlers;
			// StopGps sets it to null, so the next access builds a new one.
			get
			{
				lock (syncGPS)
				{
					if (gpsDeviceManager == null)
					{
						gpsDeviceManager = new DeviceManager(new GPSPacketsFactoryNMEA());
						gpsDeviceManager.OnRecivedGPSData += new OnRecivedGPSDataDelegate(gpsDeviceManager_OnRecivedGPSData);
						gpsDeviceManager.OnDeviceStopped += new OnDeviceDelegate(gpsDeviceManager_OnDeviceStopped);
						gpsDeviceManager.OnDeviceStarted += new OnDeviceDelegate(gpsDeviceManager_OnDeviceStarted);
					}
				}

				return gpsDeviceManager;
			}
		}

		void gpsDeviceManager_OnDeviceStarted(Device foundDevice)
		{
			ThreadPool.QueueUserWorkItem(TestGPS);
		}

		public GPSDeviceState GPSState
		{
			get
			{
				if (gpsDeviceManager == null)
				{
					return GPSDeviceState.Unknown;
				}
				return gpsDeviceManager.DeviceState;
			}
		}

		void gpsDeviceManager_OnDeviceStopped(Device foundDevice)
		{
			// A stopped device queues a GPS check and tries to start a device again at once.
			ThreadPool.QueueUserWorkItem(TestGPS);
			StartGps();
		}

		#region OnRecivedGPSData

		void gpsDeviceManager_OnRecivedGPSData(GPSPacket gpsPacket)
		{
			// A packet is forwarded only when more than AVG_SPEED_CALC_INTERVAL_SEC have passed
			// since the last forwarded one; packets in between are dropped.
			if ((TerminalTimeUtils.GetCurrentTime() - lastRecivegGPSDataTimestamp).TotalSeconds > GPSEnvironment.AVG_SPEED_CALC_INTERVAL_SEC)
			{
				TerminalGPSHost.ProcessGPSData(gpsPacket);
				lastRecivegGPSDataTimestamp = TerminalTimeUtils.GetCurrentTime();
			}
		}

		public void ProcessGPSDataFromMainThread(GPSPacket gpsPacket)
		{
			ProcessRecivedGPSData_OnOrderState(gpsPacket);
		}

		#endregion

		/// <summary>
		/// Disposes the manager under the lock and sets the field to null in finally, so a failing
		/// dispose still leaves it empty; errors are logged.
		/// </summary>
		public void StopGps()
		{
			try
			{
				lock (syncGPS)
				{
					if (gpsDeviceManager != null)
					{
						try
						{
							gpsDeviceManager.Dispose();
						}
						finally
						{
							gpsDeviceManager = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionUtils.Process("Ошибка при остановке устройства", ex);
			}
		}

		#region StartGps

		public void StartGps()
		{
			StartGps((string)this.Options.GetValue("gps_comm_port", ""), this.Options.GetValue_Int32("gps_comm_baud_rate", 4800));
		}

		/// <summary>
		/// An empty port name does nothing, and "COM3" becomes "COM3:". Nothing is done while the
		/// manager is being disposed or already has an active device. Otherwise the old manager is
		/// stopped and a new device is started on a fresh manager, with the device type chosen by
		/// the two alternative-connection options. Errors are logged once until a start succeeds.
		/// </summary>
		public void StartGps(string comPortName, int boudRate)
		{
			if (string.IsNullOrEmpty(comPortName))
			{
				return;
			}

			if (!comPortName.EndsWith(":"))
			{
				comPortName = string.Format("{0}:", comPortName);
			}

			try
			{
				lock (syncGPS)
				{
					if (GpsDeviceManager.IsDisposing)
					{
						return;
					}

					if (GpsDeviceManager.HasActiveDevice)
					{
						return;
					}

					StopGps();

					if (!string.IsNullOrEmpty(comPortName))
					{
                        Device newDevice;

                        if (!Options.GetValue_Boolean("gps_comm_alt_conn_ce", false))
                        {
                            if (!Options.GetValue_Boolean("gps_comm_alt_conn", false))
                            {
                                newDevice = new SerialDevice(comPortName, boudRate);
                            }
                            else
                            {
                                newDevice = new SerialDeviceInternal(comPortName, boudRate);
                            }
                        }
                        else
                        {
                            newDevice = new SerialDeviceWithExternalLib(ExtractCommPortNum(comPortName), boudRate);
                        }

                        GpsDeviceManager.StartDevice(newDevice);
                        hasConnectGPSError = false;
                	}
				}
			}
			catch (Exception ex)
			{
				if (!hasConnectGPSError)
				{
					ExceptionUtils.Process("Ошибка при запуске GPS-устройства", ex);
					hasConnectGPSError = true;
				}
			}
		}

		/// <summary>
		/// Drops the first three characters and a trailing colon and parses the rest, so "COM12:"
		/// gives 12; a trimmed name of three characters or fewer gives 0.
		/// </summary>
		private int ExtractCommPortNum(string comPortName)
		{
			if (string.IsNullOrEmpty(comPortName))
			{
				return 0;
			}

			if (comPortName.Trim().Length <= 3)
			{
				return 0;
			}

			string tmpComPortNum = comPortName.Trim().Remove(0, 3);
			if (tmpComPortNum.EndsWith(":"))
			{
				tmpComPortNum = tmpComPortNum.TrimEnd(':');
			}

			return int.Parse(tmpComPortNum, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowTrailingWhite);
		}
		#endregion

		#region SearchAreaByGPS

		private Timer timerSearchAreaByGPS;
		/// <summary>
		/// Step 0 starts GPS until it is active, step 1 waits for a position, and step 2 means the
		/// position was sent.
		/// </summary>
		private int searchAreaByGPSStep;
		private DateTime startSearchAreaByGpsTimestamp;
		
		#region OnBreakSearchAreaByGps

		public event EventHandler OnBreakSearchAreaByGps;
		private void RaiseBreakSearchAreaByGps()
		{
			if (OnBreakSearchAreaByGps != null)
			{
				OnBreakSearchAreaByGps(this, EventArgs.Empty);
			}
		}

		#endregion

		#region OnNextStepSearchAreaByGps

		public delegate void MessageHandler(string message);

		public event MessageHandler OnNextStepSearchAreaByGps;
		private void RaiseNextStepSearchAreaByGps(string message)
		{
			if (OnNextStepSearchAreaByGps != null)
			{
				OnNextStepSearchAreaByGps(message);
			}
		}

		#endregion

		#region OnUpdateWaitingGpsSearchAreaByGps

		public event MessageHandler OnUpdateWaitingGpsSearchAreaByGps;
		private void RaiseUpdateWaitingGpsSearchAreaByGps(string message)
		{
			if (OnUpdateWaitingGpsSearchAreaByGps != null)
			{
				OnUpdateWaitingGpsSearchAreaByGps(message);
			}
		}
		
		#endregion

		#region CancelSearchAreaByGPS

		public void CancelSearchAreaByGPS()
		{
			if (this.timerSearchAreaByGPS != null)
			{
				this.timerSearchAreaByGPS.Dispose();
				this.timerSearchAreaByGPS = null;
			}
		}

		#endregion

		#region BeginSearchAreaByGPS

		/// <summary>
		/// Счётчик ожидания данных с GPS
		/// </summary>
		static byte searchAreaByGPSWaiteCoordsCounter = 0;

		/// <summary>
		/// Replaces any running search timer, restarts from step 0 and records the start time used
		/// for the 60-second limit.
		/// </summary>
		public void BeginSearchAreaByGPS()
		{
			if (this.timerSearchAreaByGPS != null)
			{
				this.timerSearchAreaByGPS.Dispose();
			}

			searchAreaByGPSStep = 0;
			startSearchAreaByGpsTimestamp = TerminalTimeUtils.GetCurrentTime();

			this.timerSearchAreaByGPS = new Timer();
			this.timerSearchAreaByGPS.Interval = GpsSearchAreaTimerInterval;
			this.timerSearchAreaByGPS.Tick += new EventHandler(timerSearchAreaByGPS_Tick);
			this.timerSearchAreaByGPS.Enabled = true;
		}

		#endregion

		/// <summary>
		/// After 60 seconds from the start, each tick reports failure. Before that, step 0 starts
		/// GPS until it is active and step 1 waits for a location. Once one is present, a packet
		/// carrying its coordinates is sent and the timer is released. Errors are logged.
		/// </summary>
		void timerSearchAreaByGPS_Tick(object sender, EventArgs e)
		{
			try
			{
				if (Math.Abs((TerminalTimeUtils.GetCurrentTime() - startSearchAreaByGpsTimestamp).TotalMilliseconds) > GpsSearchAreaMaxTimeInterval)
				{
					this.RaiseBreakSearchAreaByGps();
					this.RaiseShowWarning("Район определить не удалось");
				}
				else
				{

					if (searchAreaByGPSStep == 0)
					{
						if (this.GPSState != GPSDeviceState.Active)
						{
							this.RaiseNextStepSearchAreaByGps("Запускаем GPS...");
							StartGps();
						}
						else
						{
							this.RaiseNextStepSearchAreaByGps("GPS запущен...");
							searchAreaByGPSStep++;
							this.RaiseNextStepSearchAreaByGps("Ожидаем данные с GPS-устройства");
						}
					}
					else if (searchAreaByGPSStep == 1)
					{
						if (++searchAreaByGPSWaiteCoordsCounter >= 5)
						{
							searchAreaByGPSWaiteCoordsCounter = 0;
						}

						GPSWM.Location currentLocation = GPSEnvironment.CurrentLocation;
						if (!currentLocation.IsEmpty)
						{
							TaxiPacket packet = new TaxiPacket();
							packet.Type = 7;
							packet.Lat = currentLocation.Lat;
							packet.Lon = currentLocation.Lon;
							this.SendPacket(packet);

							searchAreaByGPSStep++;
							this.RaiseNextStepSearchAreaByGps("Отправляем данные GPS на сервер");
							CancelSearchAreaByGPS();
						}
						else
						{
							// PadRight on an empty string gives as many dots as the counter, so
							// the waiting text grows by one dot per tick and starts over.
							this.RaiseUpdateWaitingGpsSearchAreaByGps("Ожидаем данные с GPS-устройства" + "".PadRight(searchAreaByGPSWaiteCoordsCounter, '.'));
						}
					}
				}
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("Ошибка при автоматическом определении района", ex);
			}
		}

		#endregion

		#region TerminalGPSHost

		public ITerminalGPSHost TerminalGPSHost
		{
			get;
			set;
		}
		#endregion

		#region Monitor

		/// <summary>
		/// Besides the base checks, this updates the connection and GPS icons and queues
		/// connection, GPS and journal checks on the thread pool.
		/// </summary>
		protected override void Monitor()
		{
			base.Monitor();
			Max.Controls.TerminalContainerForm.ConnectionImage.Image = IsConnectedToServer ? Max.Properties.Resources.Connection : Max.Properties.Resources.NoConnection;
			Max.Controls.TerminalContainerForm.GPSImage.Image = this.GPSState == GPSDeviceState.Unknown ? Max.Properties.Resources.NoSattelites : (this.GPSState == GPSDeviceState.Active ? Max.Properties.Resources.GpsTurnedOn : Max.Properties.Resources.Sattelites);
			ThreadPool.QueueUserWorkItem(TestConnection);
			ThreadPool.QueueUserWorkItem(TestGPS);
			ThreadPool.QueueUserWorkItem(TestOrderJournal);
		}

		private void CheckTerminalInterfaceInfo()
		{
			// RaiseSignal can run on thread-pool threads, so the call is posted to the main form's
			// thread before the icon is touched.
			if (Program.mainForm.InvokeRequired)
			{
				Program.mainForm.BeginInvoke(new Max.Communications.EmptyParamsDelegate(this.CheckTerminalInterfaceInfo));
				return;
			}

			Max.Controls.TerminalContainerForm.ConnectionImage.Image = IsConnectedToServer ? Max.Properties.Resources.Connection : Max.Properties.Resources.NoConnection;
			Max.Controls.TerminalContainerForm.IsDisconnectedState = (!IsConnectedToServer);
		}

		bool isInTestOrderJournal;
		object syncTestOrderJournal = new object();
		bool hasTestOrderJournalError;
		/// <summary>
		/// The busy flag is read before taking the lock, so a second concurrent call returns
		/// instead of waiting. The journal is sent only when CanSendFromTimer allows, and an error
		/// is logged once until a later check succeeds.
		/// </summary>
		private void TestOrderJournal(object stateInfo)
		{
			try
			{
				if (isInTestOrderJournal)
				{
					return;
				}

				lock (syncTestOrderJournal)
				{
					isInTestOrderJournal = true;
					try
					{
						if (OrderJournal.CanSendFromTimer())
						{
							OrderJournal.CheckAndSend(this);
						}
						hasTestOrderJournalError = false;
					}
					finally
					{
						isInTestOrderJournal = false;
					}
				}
			}
			catch (Exception ex)
			{
				if (!hasTestOrderJournalError)
				{
					ExceptionUtils.Process("Ошибка при отправке информации журнала на сервер", ex);
					hasTestOrderJournalError = true;
				}
			}
		}
		/// <summary>
		/// Starts false, so the first check that finds GPS active raises GPS_RESTORE.
		/// </summary>
		bool lastGpsState = false;
		bool isInTestGPS;
		bool hasTestGPSError;

		object syncTestGPS = new object();

		/// <summary>
		/// Runs a light GPS check and tries to start a device, with the same busy-flag and log-once
		/// rules as the journal check. The finally raises GPS_RESTORE or GPS_LOST when the active
		/// state changed since the previous check.
		/// </summary>
		private void TestGPS(object stateInfo)
		{
			try
			{
				if (isInTestGPS)
				{
					return;
				}

				lock (syncTestGPS)
				{
					isInTestGPS = true;
					try
					{
						GPSEnvironment.LightCheckGPS();
						StartGps();

						hasTestGPSError = false;
					}
					finally
					{
						isInTestGPS = false;
					}
				}
			}
			catch (Exception ex)
			{
				if (!hasTestGPSError)
				{
					ExceptionUtils.Process("Ошибка в процессе подключения GPS-приёмника", ex);
					hasTestGPSError = true;
				}
			}
			finally
			{
				try
				{
					if (lastGpsState != GPSEnvironment.IsActiveGPS)
					{
						lastGpsState = GPSEnvironment.IsActiveGPS;
						RaiseSignal(lastGpsState ? SignalForTerminal.GPS_RESTORE : SignalForTerminal.GPS_LOST);
					}
				}
				catch (Exception ex)
				{
					ExceptionUtils.Process("Ошибка в методе TestGPS", ex);
				}
			}
		}

		bool lastConnectionState = false;
		bool isInTestConnection;
		object syncConnections = new object();
		bool hasTestConnectionError;
		/// <summary>
		/// When not connected and not in Disconnected, a silent forced reconnect is made. It
		/// carries the login, the current sub-state, the order ident and the cost CRC. When
		/// connected, a missing ping time is set to now. If the server's PingCheckInterval in
		/// seconds has passed since the last ping, the connection is marked lost, so with 30 and a
		/// ping 40 seconds ago the next check reconnects.
		/// </summary>
		private void TestConnection(object stateInfo)
		{
			try
			{
				if (isInTestConnection)
				{
					return;
				}

				lock (syncConnections)
				{
					isInTestConnection = true;
					try
					{
						if (!this.IsConnectedToServer && this.CurrentTerminalState != TerminalState.Disconnected)
						{
							// Clearing the ping time makes the watchdog start from the first check
							// after the reconnect instead of from a stale ping.
							LastPingTimestamp = DateTime.MinValue;
							string server;
							int serverPort;
							string stopReason;

							if (GetServerAndPort(out server, out serverPort, out stopReason))
							{
								this.TaxiServerRepresenter.NeedSilentConnect = true;
								try
								{
									TaxiServerRepresenter.DoConnectForce(server, serverPort, Options.GetValue("login", "") as string, Options.GetValue("password", "") as string, -1, CurrentOnOrderSubState,
										OnOrderStateInfo != null ? OnOrderStateInfo.OrderIdent : string.Empty,
										OnOrderStateInfo != null ? OnOrderStateInfo.OrderCostCRC : 0);
								}
								finally
								{
									TaxiServerRepresenter.NeedSilentConnect = false;
								}
								hasTestConnectionError = false;
							}
							else
							{
								throw new Exception(string.Format("Не смогли получить адрес и порт сервера:{0}{1}", Environment.NewLine, stopReason));
							}
						}
						else
						{
							if (LastPingTimestamp == DateTime.MinValue)
							{
								LastPingTimestamp = TerminalTimeUtils.GetCurrentTime();
							}

							if (LastPingTimestamp != DateTime.MinValue)
							{
								object objCheckInterval;
								if (SessionParams.OptionsFromServer.TryGetValue(TerminalOptionsFromServer.PingCheckInterval, out objCheckInterval))
								{
									if (objCheckInterval is byte)
									{

										if (Math.Abs((TerminalTimeUtils.GetCurrentTime() - LastPingTimestamp).TotalSeconds) > Convert.ToInt32(objCheckInterval))
										{
											Server.IsConnected = false;
										}
									}
								}
							}
						}
					}
					finally
					{
						isInTestConnection = false;
					}
				}
			}
			catch (Exception ex)
			{
				if (!hasTestConnectionError)
				{
					ExceptionUtils.Process("Ошибка в процессе восстановления связи с сервером", ex);
					hasTestConnectionError = true;
				}
			}
			finally
			{
				try
				{
					// On a change of connection state the matching signal is raised, and on
					// restore the journal is sent at once.
					if (lastConnectionState != IsConnectedToServer)
					{
						lastConnectionState = IsConnectedToServer;
						RaiseSignal(lastConnectionState ? SignalForTerminal.CONNECTION_RESTORE : SignalForTerminal.CONNECTION_LOST);

						if (lastConnectionState)
						{
							OrderJournal.CheckAndSend(this);
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionUtils.Process("Ошибка в методе TestConnection", ex);
				}
			}
		}

		#region LastPingTimestamp

		private DateTime LastPingTimestamp
		{
			get;
			set;
		}

		#endregion

		#endregion

		#endregion

		#region Dispose

		/// <summary>
		/// Detaches every server handler the constructor attached, clears the input window
		/// subscribers and disposes the GPS manager. base.Dispose runs in finally even if a step
		/// throws.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				TaxiServerRepresenter.OnPromptConnect -= new ServerEventHandler(server_OnPromptConnect);
				TaxiServerRepresenter.OnConnect -= new ServerEventHandler(server_OnConnect);
				TaxiServerRepresenter.OnChangeState -= new OnChangeStateDelegate(ChangeState);
                TaxiServerRepresenter.OnConnectionFailed -= new EventHandler(server_OnConnectionFailed);
				TaxiServerRepresenter.OnDisconnectFromServer -= new EventHandler(server_OnDisconnectFromServer);
				TaxiServerRepresenter.OnPing -= new EventHandler(server_OnPing);
				TaxiServerRepresenter.OnShowCustomList -= new OnShowCustomListDelegate(server_OnShowCustomList);
                TaxiServerRepresenter.OnShowCustomGrid -= new OnShowCustomListDelegate(server_OnShowCustomGrid);
				TaxiServerRepresenter.OnUpdateCurrentInfo -= new OnUpdateCurrentInfoDelegate(server_OnUpdateCurrentInfo);
				TaxiServerRepresenter.OnMessageFromServer -= new OnMessageFromServerDelegate(server_OnMessageFromServer);
				TaxiServerRepresenter.OnUpdateCustomSelectList -= new OnUpdateCustomSelectListDelegate(server_OnUpdateCustomSelectList);
				TaxiServerRepresenter.OnOrderJournalPartRecived -= new OnOrderJournalPartRecivedDelegate(server_OnOrderJournalPartRecived);
				TaxiServerRepresenter.OnStandartMessagesRecived -= new StandartMessagesRecivedDelegate(server_OnStandartMessagesRecived);
				TaxiServerRepresenter.OnUpdateFileDataRecived -= new UpdateFileDataRecivedDelegate(server_OnUpdateFileDataRecived);
				TaxiServerRepresenter.OnUpdateFileDataPartRecived -= new UpdateFileDataPartRecivedDelegate(server_OnUpdateFileDataPartRecived);
				TaxiServerRepresenter.OnNeedUpdate -= new EventHandler(server_OnNeedUpdate);
				TaxiServerRepresenter.OnChangeOnOrderSubState -= new ChangeOnOrderSubStateDelegate(TaxiServerRepresenter_OnChangeOnOrderSubState);
				TaxiServerRepresenter.OnCustomListUpdate -= new CustomListUpdateDelegate(server_OnCustomListUpdate);
                TaxiServerRepresenter.OnInitConnectionFail -= new EventHandler(server_OnInitConnectionFail);
				TaxiServerRepresenter.OnSignal -= new RaiseSignalDeleagte(server_OnSignal);
				TaxiServerRepresenter.OnAlertConfirm -= new EventHandler(server_OnAlertConfirm);
				TaxiServerRepresenter.OnShowWaitingClient -= new Max.Communications.TaxiServerRepresenter.EventHandlerClientNotifiedToExit(server_OnShowWaitingClient);
				TaxiServerRepresenter.OnInputValuesRequest -= new InputValuesRequestDeleagte(server_OnInputValuesRequest);
				TaxiServerRepresenter.OnCurrentOrderPricingChanged -= new CurrentOrderPricingChangedDelegate(server_OnCurrentOrderPricingChanged);

                this.OnShowInputQueryWindow = null;

                try
                {
					if (this.GpsDeviceManager != null)
						this.GpsDeviceManager.Dispose();
				}
				catch (Exception ex)
				{
                    ExceptionUtils.Process("Ошибка при уничтожении контроллера DriverTerminalClientController", ex);
				}
			}
			finally
			{
				base.Dispose();
			}
		}

		#endregion
    }


}
