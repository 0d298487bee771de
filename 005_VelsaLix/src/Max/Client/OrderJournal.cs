/*
 * Keeps one order's progress journal: a timestamp for each stage plus the fare details at the end,
 * stored in static state that is shared by every caller. Each stage has a set, sent and saved
 * flag. Setters mark a stage pending, GetNextUnsendData finds pending stages in a fixed order,
 * CheckAndSend sends them in one batch, and RecivedJournalData marks the acknowledged stage and
 * all earlier stages as saved. Save writes the whole state to a TerminalOptions file, or removes
 * the file when nothing is pending, so Load can restore an order in progress. ResetJournal clears
 * everything before the next order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GlobalTypesWM;
using VelsaLix.Terminals;
using System.Threading;
using GPSWM;
using TaxiExchangeTypes.Terminals;
using GlobalTypesWM.Options;

namespace Max.Client
{
	public static class OrderJournal
	{
		/// <summary>
		/// Backing list for ManualAddedMargins. ResetJournal sets it to null, so the property
		/// getter is the place that recreates it.
		/// </summary>
		static List<MarginInfoForManualAddingBase> manualAddedMargins = new List<MarginInfoForManualAddingBase>();
		/// <summary>
		/// Each VAR_ constant is a storage key. Save and Load join Resources.EmptyStringValue with
		/// the number to form the key, so changing a number makes journals saved under the old key
		/// unreadable.
		/// </summary>
		static byte VAR_ID_ORDER = 0;
		static byte VAR_TOOK_ORDER = 1;
		static byte VAR_SET_TOOK_ORDER = 2;
		static byte VAR_SENT_TOOK_ORDER = 3;
		static byte VAR_SAVE_TOOK_ORDER = 4;
		static byte VAR_HAS_LEFT = 5;
		static byte VAR_SET_HAS_LEFT = 6;
		static byte VAR_SENT_HAS_LEFT = 7;
		static byte VAR_SAVE_HAS_LEFT = 8;
		static byte VAR_WAITING_CLIENT = 9;
		static byte VAR_SET_WAITING_CLIENT = 10;
		static byte VAR_SENT_WAITING_CLIENT = 11;
		static byte VAR_SAVE_WAITING_CLIENT = 12;
		static byte VAR_WITH_CLIENT = 13;
		static byte VAR_SET_WITH_CLIENT = 14;
		static byte VAR_SENT_WITH_CLIENT = 15;
		static byte VAR_SAVE_WITH_CLIENT = 16;
		static byte VAR_ORDER_COMLITED = 17;
		static byte VAR_SET_ORDER_COMLITED = 18;
		static byte VAR_SENT_ORDER_COMLITED = 19;
		static byte VAR_SAVE_ORDER_COMLITED = 20;
		static byte VAR_SENT_COMPLITE_INFO = 21;
		static byte VAR_SAVED_COMPLITE_INFO = 22;
		static byte VAR_TOTAL_COST = 24;
		static byte VAR_WAIT_COST = 25;
		static byte VAR_WAIT_FREE_MINUTES = 26;
		static byte VAR_WAIT_MINUTES = 27;
		static byte VAR_IS_TAXOMETER = 28;
		static byte VAR_TAXOMETER_COST = 29;
		static byte VAR_СOST_FROM_SERVER = 30;
		static byte VAR_SET_COMPLITE_INFO = 31;
		static byte VAR_TAXOMETER_TIME = 32;
		static byte VAR_TAXOMETER_DISTANCE = 33;
		static byte VAR_TAXOMETER_IDLE = 34;
		static byte VAR_PAYMENT_WAIT_MINUTES = 35;
		static byte VAR_TIME_MINUTES = 36;
		static byte VAR_NOT_PAID = 37;
		static byte VAR_SET_NOT_PAID = 38;
		static byte VAR_SENT_NOT_PAID = 39;
		static byte VAR_SAVE_NOT_PAID = 40;
		static byte VAR_DRIVER_SET_COST_MANUAL = 41;
		static byte VAR_DRIVER_MANUAL_COST = 42;
		static byte VAR_WIN_TRIP_DISCOUNT = 43;
		static byte VAR_LAT = 44;
		static byte VAR_LON = 45;

		/// <summary>
		/// True only while CheckAndSend holds the lock and is sending. It lets other callers return
		/// without waiting, and it blocks a nested call on the same thread.
		/// </summary>
		static bool isSendingJournalPart = false;
		static object syncCheckAndSend = new object();
		/// <summary>
		/// Starts at DateTime.MinValue, so CanSendFromTimer returns true until the first successful
		/// send.
		/// </summary>
		private static DateTime lastSendTimestamp = DateTime.MinValue;
		/// <summary>
		/// Minimum gap in seconds that CanSendFromTimer requires since the last successful send.
		/// </summary>
		private const int ORDER_JOURNAL_CHECK_INTERVAL_SEC = 15;
		public static List<MarginInfoForManualAddingBase> ManualAddedMargins
		{
			// Returns a new empty list when the field is null, for example after ResetJournal.
			// Callers therefore never get null from this property.
			get { 
				if (manualAddedMargins == null)
				{
					manualAddedMargins = new List<MarginInfoForManualAddingBase>();
				}
				
				return manualAddedMargins; }
			private set
			{
				// Assigns only when the reference differs. Setting the same list again does
				// nothing.
				if (manualAddedMargins != value)
				{
					manualAddedMargins = value;
				}
			}
		}

		public static void ResetJournal()
		{
			// Clears the current list before the field is set to null below. Any caller still
			// holding the old list reference sees it emptied.
			if (ManualAddedMargins != null)
			{
				ManualAddedMargins.Clear();
			}
			// Resets every stage to DateTime.MinValue with its three flags false, so
			// GetNextUnsendData reports nothing pending until a setter runs again. This method
			// does not touch the store; the next Save finds nothing pending and removes the file.
			IdOrder = Client.Resources.EmptyStringValue;
			tookOrder = DateTime.MinValue;
			setTookOrder = false;
			sentTookOrder = false;
			savedTookOrder = false;
			hasLeft = DateTime.MinValue;
			setHasLeft = false;
			sentHasLeft = false;
			savedHasLeft = false;
			waitingClient = DateTime.MinValue;
			setWaitingClient = false;
			sentWaitingClient = false;
			savedWaitingClient = false;
			withClient = DateTime.MinValue;
			setWithClient = false;
			sentWithClient = false;
			savedWithClient = false;
			notPaid = DateTime.MinValue;
			setNotPaid = false;
			sentNotPaid = false;
			savedNotPaid = false;
			orderComlited = DateTime.MinValue;
			setOrderComplited = false;
			sentOrderComplited = false;
			savedOrderComplited = false;
			setCompliteInfo = false;
			sentCompliteInfo = false;
			savedCompliteInfo = false;
			compliteInfoActivatedOnLoad = false;
			manualAddedMargins = null;
			TotalCost = 0;
			WaitCost = 0;
			WaitFreeMinutes = 0;
			WaitMinutes = 0;
			IdleMinutes = 0;
			TimeMinutes = 0;
			IsTaxometer = false;
			TaxometerCost = 0;
			TaxometerTimeSec = 0;
			TaxometerDistance = 0;
			TaxometerIdleSec = 0;
			СostFromServer = 0;
			DriverSetCostManual = false;
			DriverManualCost = 0;
			WinTripDiscount = 0;
			LatWait = 0;
			LonWait = 0;
		}

		private static TerminalOptions orderJournalStore;
		/// <summary>
		/// Creates the file-backed store on first use and reuses it afterwards. Save, Load and
		/// GetUnsendData all go through this one instance.
		/// </summary>
		private static TerminalOptions OrderJournalStore
		{
			get
			{
				if (orderJournalStore == null)
				{
					orderJournalStore = new TerminalOptions(@"OrderJournalStore.dat");
				}
				return orderJournalStore;
			}
		}

		public static string IdOrder { get; set; }

		private static DateTime tookOrder;
		private static bool setTookOrder;
		private static bool sentTookOrder;
		private static bool savedTookOrder;
		public static DateTime TookOrder
		{
			get { return tookOrder; }
			// Each stage setter follows the same rule. A new value marks the stage set and clears
			// sent and saved, so the stage is sent again even if an older value was already
			// acknowledged. Assigning the current value changes no flags.
			set
			{
				if (tookOrder != value)
				{
					tookOrder = value;
					setTookOrder = true;
					sentTookOrder = false;
					savedTookOrder = false;
				}
			}
		}

		/// <summary>
		/// Departure stage, second in the sending order.
		/// </summary>
		private static DateTime hasLeft;
		private static bool setHasLeft;
		private static bool sentHasLeft;
		private static bool savedHasLeft;
		public static DateTime HasLeft
		{
			get { return hasLeft; }
			set
			{
				if (hasLeft != value)
				{
					hasLeft = value;
					setHasLeft = true;
					sentHasLeft = false;
					savedHasLeft = false;
				}
			}
		}

		private static DateTime waitingClient;
		private static bool setWaitingClient;
		private static bool sentWaitingClient;
		private static bool savedWaitingClient;
		/// <summary>
		/// Waiting-for-client stage. This setter also records the position.
		/// </summary>
		public static DateTime WaitingClient
		{
			get { return waitingClient; }
			set
			{
				if (waitingClient != value)
				{
					waitingClient = value;
					setWaitingClient = true;
					sentWaitingClient = false;
					savedWaitingClient = false;
					// The position is captured only when GPS is active. Otherwise LatWait and
					// LonWait keep whatever they held before. SendJournalDataSerial sends these
					// two values with every batch, not only with this stage.
					if (GPSEnvironment.IsActiveGPS)
					{
						LatWait = GPSEnvironment.CurrentLocation.Lat;
						LonWait = GPSEnvironment.CurrentLocation.Lon;
					}
				}
			}
		}
		
		private static DateTime notPaid;
		private static bool setNotPaid;
		private static bool sentNotPaid;
		private static bool savedNotPaid;
		/// <summary>
		/// Not-paid stage. It is checked after WithClient and before Finish.
		/// </summary>
		public static DateTime NotPaid
		{
			get { return notPaid; }
			set
			{
				if (notPaid != value)
				{
					notPaid = value;
					setNotPaid = true;
					sentNotPaid = false;
					savedNotPaid = false;
				}
			}
		}

		private static DateTime withClient;
		private static bool setWithClient;
		private static bool sentWithClient;
		private static bool savedWithClient;
		public static DateTime WithClient
		{
			get { return withClient; }
			set
			{
				if (withClient != value)
				{
					withClient = value;
					setWithClient = true;
					sentWithClient = false;
					savedWithClient = false;
				}
			}
		}

		private static DateTime orderComlited;
		private static bool setOrderComplited;
		private static bool sentOrderComplited;
		private static bool savedOrderComplited;
		/// <summary>
		/// Completion timestamp, sent as the Finish part.
		/// </summary>
		public static DateTime OrderComlited
		{
			get { return orderComlited; }
			set
			{
				if (orderComlited != value)
				{
					orderComlited = value;
					setOrderComplited = true;
					sentOrderComplited = false;
					savedOrderComplited = false;
				}
			}
		}

		/// <summary>
		/// Set only by Load when a saved journal had completion set but no fare details. It is
		/// passed to the server inside the completion info.
		/// </summary>
		static bool compliteInfoActivatedOnLoad;

		static bool setCompliteInfo;
		static bool sentCompliteInfo;
		static bool savedCompliteInfo;
		/// <summary>
		/// There is no timestamp for this part. Setting it to either true or false clears sent and
		/// saved, but GetNextUnsendData treats it as pending only while it is true.
		/// </summary>
		public static bool IsSetCompliteInfo
		{
			get { return setCompliteInfo; }
			set
			{
				if (setCompliteInfo != value)
				{
					setCompliteInfo = value;
					sentCompliteInfo = false;
					savedCompliteInfo = false;
				}
			}
		}
		/// <summary>
		/// These cost and taxometer values carry no flags of their own. They are persisted by Save
		/// and sent only inside the completion info, so change them before IsSetCompliteInfo is set
		/// if they must go with that send.
		/// </summary>
		public static double TotalCost { get; set; }
		public static double WaitCost { get; set; }
		public static int WaitFreeMinutes { get; set; }
		public static int WaitMinutes { get; set; }

		public static bool IsTaxometer { get; set; }
		public static double TaxometerCost { get; set; }
		public static int IdleMinutes { get; set; }
		public static int TimeMinutes { get; set; }
		public static bool DriverSetCostManual { get; set; }
		public static double DriverManualCost { get; set; }
		public static double WinTripDiscount { get; set; }
		public static double TaxometerTimeSec { get; set; }
		public static double TaxometerDistance { get; set; }
		public static double TaxometerIdleSec { get; set; }
		public static double СostFromServer { get; set; }

		/// <summary>
		/// Runs Save on a thread-pool thread, so this returns before the file is written. Save
		/// catches and logs its own errors, so a failure is not seen by the caller.
		/// </summary>
		public static void SaveAsync()
		{
			ThreadPool.QueueUserWorkItem(new WaitCallback(Save));
		}

		/// <summary>
		/// The state parameter exists only to match WaitCallback and is ignored.
		/// </summary>
		public static void Save(object state)
		{
			try
			{
				// With nothing pending, the stored journal is removed rather than rewritten. A
				// stored file therefore exists only while at least one stage is set and neither
				// sent nor saved.
				if (HasUnsendData(OrderJournalPart.Unknown) == OrderJournalPart.Unknown)
				{
					OrderJournalStore.Remove();
					return;
				}

				// Writes the private fields directly, including all three flags for each stage, so
				// that Load can restore exactly which stages still need sending.
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_ID_ORDER, IdOrder);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_TOOK_ORDER, tookOrder);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SET_TOOK_ORDER, setTookOrder);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SENT_TOOK_ORDER, sentTookOrder);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SAVE_TOOK_ORDER, savedTookOrder);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_HAS_LEFT, hasLeft);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SET_HAS_LEFT, setHasLeft);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SENT_HAS_LEFT, sentHasLeft);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SAVE_HAS_LEFT, savedHasLeft);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_WAITING_CLIENT, waitingClient);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SET_WAITING_CLIENT, setWaitingClient);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SENT_WAITING_CLIENT, sentWaitingClient);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SAVE_WAITING_CLIENT, savedWaitingClient);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_WITH_CLIENT, withClient);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SET_WITH_CLIENT, setWithClient);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SENT_WITH_CLIENT, sentWithClient);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SAVE_WITH_CLIENT, savedWithClient);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_NOT_PAID, notPaid);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SET_NOT_PAID, setNotPaid);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SENT_NOT_PAID, sentNotPaid);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SAVE_NOT_PAID, savedNotPaid);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_ORDER_COMLITED, orderComlited);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SET_ORDER_COMLITED, setOrderComplited);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SENT_ORDER_COMLITED, sentOrderComplited);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SAVE_ORDER_COMLITED, savedOrderComplited);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SET_COMPLITE_INFO, setCompliteInfo);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SENT_COMPLITE_INFO, sentCompliteInfo);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_SAVED_COMPLITE_INFO, savedCompliteInfo);

				// Margins use their own count and indexed keys instead of VAR_ constants. Load
				// reads them at the same point in its sequence.
				SaveManualAddedMargin(OrderJournalStore);

				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_TOTAL_COST, TotalCost);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_WAIT_COST, WaitCost);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_WAIT_FREE_MINUTES, WaitFreeMinutes);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_WAIT_MINUTES, WaitMinutes);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_IS_TAXOMETER, IsTaxometer);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_TAXOMETER_COST, TaxometerCost);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_TAXOMETER_TIME, TaxometerTimeSec);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_TAXOMETER_DISTANCE, TaxometerDistance);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_TAXOMETER_IDLE, TaxometerIdleSec);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_СOST_FROM_SERVER, СostFromServer);
				// IdleMinutes is stored under the VAR_PAYMENT_WAIT_MINUTES key. Load reads it back
				// from the same key.
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_PAYMENT_WAIT_MINUTES, IdleMinutes);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_TIME_MINUTES, TimeMinutes);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_DRIVER_SET_COST_MANUAL, DriverSetCostManual);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_DRIVER_MANUAL_COST, DriverManualCost);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_WIN_TRIP_DISCOUNT, WinTripDiscount);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_LAT, LatWait);
				OrderJournalStore.SetValue(Resources.EmptyStringValue + VAR_LON, LonWait);

				// Nothing reaches the file until SaveOptions runs. An exception in any SetValue
				// above skips this call, and the catch logs it.
				OrderJournalStore.SaveOptions();
			}
			catch (Exception ex)
			{
                ExceptionUtils.Process("Ошибка при сохранении журанала по заказу", ex);
			}
		}

		public static double LatWait { get; set; }
		public static double LonWait { get; set; }

		/// <summary>
		/// Writes the count and then three keys per margin. For two margins the keys are MAM0_ID,
		/// MAM0_BASE, MAM0_VAL, MAM1_ID, MAM1_BASE and MAM1_VAL. Keys left over from a longer
		/// earlier list stay in the store, but LoadManualAddedMargin reads only up to the stored
		/// count.
		/// </summary>
		private static void SaveManualAddedMargin(TerminalOptions journalStore)
		{
			if (ManualAddedMargins != null)
			{
				journalStore.SetValue("ManualAddedMarginsCount", ManualAddedMargins.Count);
				int i = 0;
				foreach (var m in ManualAddedMargins)
				{
					journalStore.SetValue(string.Format("MAM{0}_ID", i), m.Id);
					journalStore.SetValue(string.Format("MAM{0}_BASE", i), m.BaseValue);
					journalStore.SetValue(string.Format("MAM{0}_VAL", i), m.Cost);
					++i;
				}
			}
		}

		private static void LoadManualAddedMargin(TerminalOptions orderJournalStore)
		{
			// A missing count reads as 0.
			int count = orderJournalStore.GetValue_Int32("ManualAddedMarginsCount", 0);
			// With a count of 0 the in-memory list is left as it is, neither cleared nor replaced.
			if (count > 0)
			{
				// This null check never succeeds, because the getter never returns null. The else
				// branch clears the existing list.
				if (ManualAddedMargins == null)
				{
					ManualAddedMargins = new List<MarginInfoForManualAddingBase>();
				}
				else
				{
					ManualAddedMargins.Clear();
				}

				for (int i = 0; i < count; ++i)
				{
					// A missing id reads as -1, and missing amounts read as 0, so an incomplete
					// entry is still added rather than skipped.
					int id = orderJournalStore.GetValue_Int32(string.Format("MAM{0}_ID", i), -1);
					double baseVal = orderJournalStore.GetValue_Double(string.Format("MAM{0}_BASE", i), 0);
					double val = orderJournalStore.GetValue_Double(string.Format("MAM{0}_VAL", i), 0);
					ManualAddedMargins.Add(new MarginInfoForManualAddingBase(id, baseVal, val, false));
				}
			}
		}

		/// <summary>
		/// Overwrites all in-memory state from the store, using defaults for missing keys. Stage
		/// fields are assigned directly rather than through the setters, so the stored flags
		/// survive; the setters would have reset sent and saved. GetUnsendData calls this first, so
		/// any unsaved in-memory changes are lost there.
		/// </summary>
		public static void Load()
		{
			IdOrder = OrderJournalStore.GetValue_String(Resources.EmptyStringValue + VAR_ID_ORDER, Resources.EmptyStringValue);
			tookOrder = OrderJournalStore.GetValue_DateTime(Resources.EmptyStringValue + VAR_TOOK_ORDER, DateTime.MinValue);
			setTookOrder = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SET_TOOK_ORDER, false);
			sentTookOrder = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SENT_TOOK_ORDER, false);
			savedTookOrder = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SAVE_TOOK_ORDER, false);
			hasLeft = OrderJournalStore.GetValue_DateTime(Resources.EmptyStringValue + VAR_HAS_LEFT, DateTime.MinValue);
			setHasLeft = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SET_HAS_LEFT, false);
			sentHasLeft = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SENT_HAS_LEFT, false);
			savedHasLeft = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SAVE_HAS_LEFT, false);
			waitingClient = OrderJournalStore.GetValue_DateTime(Resources.EmptyStringValue + VAR_WAITING_CLIENT, DateTime.MinValue);
			setWaitingClient = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SET_WAITING_CLIENT, false);
			sentWaitingClient = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SENT_WAITING_CLIENT, false);
			savedWaitingClient = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SAVE_WAITING_CLIENT, false);
			withClient = OrderJournalStore.GetValue_DateTime(Resources.EmptyStringValue + VAR_WITH_CLIENT, DateTime.MinValue);
			setWithClient = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SET_WITH_CLIENT, false);
			sentWithClient = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SENT_WITH_CLIENT, false);
			savedWithClient = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SAVE_WITH_CLIENT, false);
			notPaid = OrderJournalStore.GetValue_DateTime(Resources.EmptyStringValue + VAR_NOT_PAID, DateTime.MinValue);
			setNotPaid = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SET_NOT_PAID, false);
			sentNotPaid = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SENT_NOT_PAID, false);
			savedNotPaid = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SAVE_NOT_PAID, false);
			orderComlited = OrderJournalStore.GetValue_DateTime(Resources.EmptyStringValue + VAR_ORDER_COMLITED, DateTime.MinValue);
			setOrderComplited = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SET_ORDER_COMLITED, false);
			sentOrderComplited = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SENT_ORDER_COMLITED, false);
			savedOrderComplited = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SAVE_ORDER_COMLITED, false);
			setCompliteInfo = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SET_COMPLITE_INFO, false);
			sentCompliteInfo = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SENT_COMPLITE_INFO, false);
			savedCompliteInfo = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_SAVED_COMPLITE_INFO, false);

			LoadManualAddedMargin(OrderJournalStore);

			TotalCost = OrderJournalStore.GetValue_Double(Resources.EmptyStringValue + VAR_TOTAL_COST, 0);
			WaitCost = OrderJournalStore.GetValue_Double(Resources.EmptyStringValue + VAR_WAIT_COST, 0);
			WaitFreeMinutes = OrderJournalStore.GetValue_Int32(Resources.EmptyStringValue + VAR_WAIT_FREE_MINUTES, 0);
			WaitMinutes = OrderJournalStore.GetValue_Int32(Resources.EmptyStringValue + VAR_WAIT_MINUTES, 0);
			IsTaxometer = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_IS_TAXOMETER, false);
			TaxometerCost = OrderJournalStore.GetValue_Double(Resources.EmptyStringValue + VAR_TAXOMETER_COST, 0);
			TaxometerTimeSec = OrderJournalStore.GetValue_Double(Resources.EmptyStringValue + VAR_TAXOMETER_TIME, 0);
			TaxometerDistance = OrderJournalStore.GetValue_Double(Resources.EmptyStringValue + VAR_TAXOMETER_DISTANCE, 0);
			TaxometerIdleSec = OrderJournalStore.GetValue_Double(Resources.EmptyStringValue + VAR_TAXOMETER_IDLE, 0);
			СostFromServer = OrderJournalStore.GetValue_Double(Resources.EmptyStringValue + VAR_СOST_FROM_SERVER, 0);
			IdleMinutes = OrderJournalStore.GetValue_Int32(Resources.EmptyStringValue + VAR_PAYMENT_WAIT_MINUTES, 0);
			TimeMinutes = OrderJournalStore.GetValue_Int32(Resources.EmptyStringValue + VAR_TIME_MINUTES, 0);
			DriverSetCostManual = OrderJournalStore.GetValue_Boolean(Resources.EmptyStringValue + VAR_DRIVER_SET_COST_MANUAL, false);
			DriverManualCost = OrderJournalStore.GetValue_Double(Resources.EmptyStringValue + VAR_DRIVER_MANUAL_COST, 0);
			WinTripDiscount = OrderJournalStore.GetValue_Double(Resources.EmptyStringValue + VAR_WIN_TRIP_DISCOUNT, 0);
			LatWait = OrderJournalStore.GetValue_Double(Resources.EmptyStringValue + VAR_LAT, 0);
			LonWait = OrderJournalStore.GetValue_Double(Resources.EmptyStringValue + VAR_LON, 0);

			// A journal loaded with completion set but fare details not set is sent with the
			// loaded cost values anyway. compliteInfoActivatedOnLoad goes to the server with those
			// details to mark this case. ResetJournal clears the flag before the next order.
			if (setOrderComplited && !setCompliteInfo)
			{
				// Also unlike the setter, sent and saved keep their loaded values here. Since both
				// read false unless stored, the fare details become pending.
				compliteInfoActivatedOnLoad = true;
				setCompliteInfo = true;
			}
		}

		/// <summary>
		/// Passing Unknown returns the first pending part. Passing a part returns only parts that
		/// come after it.
		/// </summary>
		private static OrderJournalPart HasUnsendData(OrderJournalPart part)
		{
			return GetNextUnsendData(part);
		}
        
		/// <summary>
		/// Checks the stages in a fixed order and returns the first one that is set, not sent, not
		/// saved, and whose part the argument compares below. A part equal to the argument is never
		/// returned, so the loops in SendJournalDataSerial and GetUnsendData cannot add the same
		/// part twice. Example: TookOrder is saved, while HasLeft and WithClient are set and
		/// unsent. An Unknown argument returns HasLeft; HasLeft then returns WithClient; WithClient
		/// then returns Unknown.
		/// </summary>
		private static OrderJournalPart GetNextUnsendData(OrderJournalPart orderJournalPart)
		{
			if (setTookOrder && !sentTookOrder && !savedTookOrder && orderJournalPart < OrderJournalPart.TookOrder)
			{
				return OrderJournalPart.TookOrder;
			}

			if (setHasLeft && !sentHasLeft && !savedHasLeft && orderJournalPart < OrderJournalPart.HasLeft)
			{
				return OrderJournalPart.HasLeft;
			}

			if (setWaitingClient && !sentWaitingClient && !savedWaitingClient && orderJournalPart < OrderJournalPart.WaitingClient)
			{
				return OrderJournalPart.WaitingClient;
			}

			if (setWithClient && !sentWithClient && !savedWithClient && orderJournalPart < OrderJournalPart.WithClient)
			{
				return OrderJournalPart.WithClient;
			}

			if (setNotPaid && !sentNotPaid && !savedNotPaid && orderJournalPart < OrderJournalPart.OrderNotPaid)
			{
				return OrderJournalPart.OrderNotPaid;
			}

			if (setOrderComplited && !sentOrderComplited && !savedOrderComplited && orderJournalPart < OrderJournalPart.Finish)
			{
				return OrderJournalPart.Finish;
			}

			// The completion info comes after Finish in this order, so it is reported only after
			// every earlier pending stage.
			if (setCompliteInfo && !sentCompliteInfo && !savedCompliteInfo && orderJournalPart < OrderJournalPart.OrderComplited)
			{
				return OrderJournalPart.OrderComplited;
			}

			return OrderJournalPart.Unknown;
		}

		/// <summary>
		/// Called when the server accepts a part. That part and every earlier stage are marked
		/// saved, whatever their own flags say. Example: acknowledging WithClient marks WithClient,
		/// WaitingClient, HasLeft and TookOrder as saved, but a pending NotPaid stays pending.
		/// </summary>
		public static void RecivedJournalData(DriverTerminalClientController clientController, OrderJournalPart orderJournalPart)
		{
			switch (orderJournalPart)
			{
				case OrderJournalPart.OrderComplited:
					savedCompliteInfo = true;
					savedOrderComplited = true;
					savedNotPaid = true;
					savedWithClient = true;
					savedWaitingClient = true;
					savedHasLeft = true;
					savedTookOrder = true;
					break;
				case OrderJournalPart.Finish:
					savedOrderComplited = true;
					savedNotPaid = true;
					savedWithClient = true;
					savedWaitingClient = true;
					savedHasLeft = true;
					savedTookOrder = true;
					break;
				case OrderJournalPart.OrderNotPaid:
					savedNotPaid = true;
					savedWithClient = true;
					savedWaitingClient = true;
					savedHasLeft = true;
					savedTookOrder = true;
					break;
				case OrderJournalPart.WithClient:
					savedWithClient = true;
					savedWaitingClient = true;
					savedHasLeft = true;
					savedTookOrder = true;
					break;
				case OrderJournalPart.WaitingClient:
					savedWaitingClient = true;
					savedHasLeft = true;
					savedTookOrder = true;
					break;
				case OrderJournalPart.HasLeft:
					savedHasLeft = true;
					savedTookOrder = true;
					break;
				case OrderJournalPart.TookOrder:
					savedTookOrder = true;
					break;
				case OrderJournalPart.Unknown:
				default:
					// Unknown and any unlisted part throw before anything is saved or sent.
					throw new Exception("RecivedJournalData. Указанный тип данных журнала по заказу не поддреживается: " + orderJournalPart);
			}

			// Saves synchronously before sending again. If nothing is pending now, this removes
			// the stored file.
			Save(null);

			// Sends whatever is still pending, such as a stage set while the last batch was in
			// flight.
			CheckAndSend(clientController);
		}

		public static bool CanSendFromTimer()
		{
			// The absolute value means a clock moved backwards also counts as elapsed time.
			// Example: with the last send at 10:00:00, 10:00:10 gives 10 and returns false;
			// 10:00:20 gives 20 and returns true.
			return Math.Abs((TerminalTimeUtils.GetCurrentTime() - lastSendTimestamp).TotalSeconds) > ORDER_JOURNAL_CHECK_INTERVAL_SEC;
		}
		
		public static void CheckAndSend(DriverTerminalClientController driverTerminalClientController)
		{
            // This check without the lock lets a thread return at once, without waiting, while
            // another send is running.
            if (isSendingJournalPart)
            {
                return;
            }

			lock (syncCheckAndSend)
			{
                // Monitor locks are reentrant, so a nested call on the same thread, for example
                // through RecivedJournalData, gets past the lock. This flag is what stops that
                // nested call from starting a second send.
                if (isSendingJournalPart)
                {
                    return;
                }

				try
				{
					isSendingJournalPart = true;

					OrderJournalPart archorderJournalPart = HasUnsendData(OrderJournalPart.Unknown);

					// With nothing pending, no request is made and lastSendTimestamp stays
					// unchanged.
					if (archorderJournalPart != OrderJournalPart.Unknown)
					{
						try
						{
							SendJournalDataSerial(archorderJournalPart, driverTerminalClientController);
							// Updated only after a successful send. The catch below logs a failure
							// and leaves every flag as it was, so the same parts stay pending for
							// the next attempt.
							lastSendTimestamp = TerminalTimeUtils.GetCurrentTime();
						}
						catch (Exception exSendData)
						{
                            ExceptionUtils.Process(string.Format("Не смогли отправитъ информацию из журнала ({0}) на сервер", archorderJournalPart), exSendData);
						}
					}
				}
				finally
				{
					// Cleared in finally so that an exception cannot leave sending blocked for
					// good.
					isSendingJournalPart = false;
				}

			}
		}

		/// <summary>
		/// Collects the given part and every later pending part into one list, then makes a single
		/// call with the wait position. Timestamp parts carry their stage time. The completion part
		/// carries DateTime.MinValue and the fare snapshot from GetCompliteInfo.
		/// </summary>
		private static void SendJournalDataSerial(OrderJournalPart needSendInfo, DriverTerminalClientController driverTerminalClientController)
		{
			System.Collections.Generic.List<OrderJournalPartInfoSerial> orderJournalPartList = new List<OrderJournalPartInfoSerial>();

			while (needSendInfo != OrderJournalPart.Unknown)
			{
				switch (needSendInfo)
				{
					case OrderJournalPart.TookOrder: orderJournalPartList.Add(new OrderJournalPartInfoSerial(IdOrder, OrderJournalPart.TookOrder, tookOrder)); break;
					case OrderJournalPart.HasLeft: orderJournalPartList.Add(new OrderJournalPartInfoSerial(IdOrder, OrderJournalPart.HasLeft, hasLeft)); break;
					case OrderJournalPart.WaitingClient: orderJournalPartList.Add(new OrderJournalPartInfoSerial(IdOrder, OrderJournalPart.WaitingClient, waitingClient)); break;
					case OrderJournalPart.WithClient: orderJournalPartList.Add(new OrderJournalPartInfoSerial(IdOrder, OrderJournalPart.WithClient, withClient)); break;
					case OrderJournalPart.OrderNotPaid: orderJournalPartList.Add(new OrderJournalPartInfoSerial(IdOrder, OrderJournalPart.OrderNotPaid, notPaid)); break;
					case OrderJournalPart.Finish: orderJournalPartList.Add(new OrderJournalPartInfoSerial(IdOrder, OrderJournalPart.Finish, orderComlited)); break;
					case OrderJournalPart.OrderComplited: orderJournalPartList.Add(new OrderJournalPartInfoSerial(IdOrder, OrderJournalPart.OrderComplited, DateTime.MinValue, GetCompliteInfo())); break;
					// An unsupported part throws before anything is sent. CheckAndSend catches and
					// logs it.
					default: throw new Exception("SendJournalDataSerial. Указанный тип данных журнала по заказу не поддреживается: " + needSendInfo);
				}

				// Passing the part just added is what moves the loop forward and ends it.
				needSendInfo = GetNextUnsendData(needSendInfo);
			}

            driverTerminalClientController.SendOrderJournalPartSerial(orderJournalPartList, LatWait, LonWait);
		}

		/// <summary>
		/// Builds a snapshot of the current fare values and margins, including
		/// compliteInfoActivatedOnLoad, at the moment the batch is assembled.
		/// </summary>
		private static OrderJournalComplitedInfo GetCompliteInfo()
		{
			return new OrderJournalComplitedInfo(ManualAddedMargins, TotalCost, WaitCost, WaitFreeMinutes, WaitMinutes, IsTaxometer, TaxometerCost, СostFromServer, TaxometerTimeSec, TaxometerDistance, TaxometerIdleSec, IdleMinutes, TimeMinutes, compliteInfoActivatedOnLoad, DriverSetCostManual, DriverManualCost, WinTripDiscount);
		}

		/// <summary>
		/// Builds one per-part object for GetUnsendData. For the completion part, margins are
		/// copied into ManualAddedMarginInfo items.
		/// </summary>
		private static OrderJournalPartInfoBase GetOrderJournalPartInfo(OrderJournalPart part)
		{
			switch (part)
			{
				case OrderJournalPart.TookOrder: return new OrderJournalPartInfo(OrderJournalPart.TookOrder, IdOrder, TookOrder);
				case OrderJournalPart.HasLeft: return new OrderJournalPartInfo(OrderJournalPart.HasLeft, IdOrder, HasLeft);
				case OrderJournalPart.WaitingClient: return new OrderJournalPartInfo(OrderJournalPart.WaitingClient, IdOrder, WaitingClient);
				case OrderJournalPart.WithClient: return new OrderJournalPartInfo(OrderJournalPart.WithClient, IdOrder, WithClient);
				case OrderJournalPart.OrderNotPaid: return new OrderJournalPartInfo(OrderJournalPart.OrderNotPaid, IdOrder, NotPaid);
				case OrderJournalPart.Finish: return new OrderJournalPartInfo(OrderJournalPart.Finish, IdOrder, OrderComlited);
				case OrderJournalPart.OrderComplited:
					List<ManualAddedMarginInfo> addMarginList = new List<ManualAddedMarginInfo>();
					if (ManualAddedMargins != null && ManualAddedMargins.Count > 0)
					{
						foreach (var m in ManualAddedMargins)
						{
							// Convert.ToInt32 rounds a double to the nearest integer, and halves
							// go to the even neighbour: a BaseValue of 2.5 becomes 2 and 3.5
							// becomes 4.
							addMarginList.Add(new ManualAddedMarginInfo(m.Id, Convert.ToInt32(m.BaseValue), m.Cost));
						}
					}
					return new OrderJournalPartCompliteInfo(OrderJournalPart.OrderComplited, IdOrder, addMarginList, TotalCost, WaitCost, WaitFreeMinutes, WaitMinutes, IsTaxometer, TaxometerCost, TaxometerTimeSec, TaxometerDistance, TaxometerIdleSec, СostFromServer, IdleMinutes, compliteInfoActivatedOnLoad, DriverSetCostManual, DriverManualCost, WinTripDiscount);
				case OrderJournalPart.Unknown:
				default: throw new Exception("SendJournalData. Указанный тип данных журнала по заказу не поддреживается: " + part);
			}
		}

		/// <summary>
		/// Returns null, not an empty dictionary, when nothing is pending. Each key appears at most
		/// once, because every step passes the last part found.
		/// </summary>
		public static Dictionary<OrderJournalPart, OrderJournalPartInfoBase> GetUnsendData()
		{
			// Reloads from the store before collecting, so the result reflects the saved journal
			// and replaces the current in-memory state.
			Load();

			OrderJournalPart orderJournalPart = HasUnsendData(OrderJournalPart.Unknown);
			Dictionary<OrderJournalPart, OrderJournalPartInfoBase> res = null;

			while (orderJournalPart != OrderJournalPart.Unknown)
			{
				if (res == null)
				{
					res = new Dictionary<OrderJournalPart, OrderJournalPartInfoBase>();
				}

				res.Add(orderJournalPart, GetOrderJournalPartInfo(orderJournalPart));
				orderJournalPart = HasUnsendData(orderJournalPart);
			}

			return res;
		}
	}
}
