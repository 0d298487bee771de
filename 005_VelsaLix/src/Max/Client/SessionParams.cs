/*
 * Holds the driver and session identifiers and the option dictionary sent by the server as
 * process-wide static state, which the typed properties below read on demand. SetSessionOptions
 * replaces the whole set and applies the server time delta. Reset returns it to an empty state.
 * Both drop the cached order command list so it is rebuilt from the current options. Most getters
 * return a default when a key is missing, but the two rounding getters throw instead.
 */
using System;
using System.Collections.Generic;
using VelsaLix.Terminals;
using TaxiGlobalTypes.Terminals;
using VelsaLix;
using GlobalTypesWM;
using TaxiExchangeTypes.Terminals;
using RepositoryApp.RoundRules;

namespace Max.Client
{
	public static class SessionParams
	{
		#region Fields

		/// <summary>
		/// May be null until first read, or after SetSessionOptions is given null; the
		/// OptionsFromServer getter handles that by creating an empty dictionary.
		/// </summary>
		private static Dictionary<TerminalOptionsFromServer, object> optionsFromServer;
		/// <summary>
		/// Cache for OrderCommandProcessingInfo; null means the list must be derived again from the
		/// options.
		/// </summary>
		private static List<OrderCommandProcessingInfo> orderCommandProcessingInfo;

		public static Dictionary<TerminalOptionsFromServer, object> OptionsFromServer
		{
			get
			{
				if (optionsFromServer == null)
				{
					optionsFromServer = new Dictionary<TerminalOptionsFromServer, object>();
				}
				return optionsFromServer;
			}
		}

		public static int IdDriver
		{
			get;
			set;
		}

		public static int IdSession
		{
			get;
			set;
		}

		#endregion

		#region Methods
		/// <summary>
		/// Stores the given dictionary itself, so a later Reset clears the caller's instance too.
		/// The time delta must be a boxed long, because unboxing with (long) fails for any other
		/// numeric type; for example 1500 becomes a TimeOffset of 1.5 seconds.
		/// </summary>
		public static void SetSessionOptions(int idDriver, int idSession, Dictionary<TerminalOptionsFromServer, object> optionsFromServer)
		{
			IdDriver = idDriver;
			IdSession = idSession;
			SessionParams.optionsFromServer = optionsFromServer;
			orderCommandProcessingInfo = null;

			if (OptionsFromServer.ContainsKey(TerminalOptionsFromServer.CurrentDomainTimeDelta))
			{
				TerminalTimeUtils.TimeOffset = TimeSpan.FromMilliseconds((long)OptionsFromServer[TerminalOptionsFromServer.CurrentDomainTimeDelta]);
			}
		}

		/// <summary>
		/// Both identifiers become -1 here; before any set they are 0.
		/// </summary>
		public static void Reset()
		{
			IdDriver = -1;
			IdSession = -1;
			OptionsFromServer.Clear();
			orderCommandProcessingInfo = null;
		}

		/// <summary>
		/// The first read after a set or reset caches either the server's list or a new empty list.
		/// That same list is then returned until the next SetSessionOptions or Reset, even if the
		/// dictionary changes in the meantime.
		/// </summary>
		public static List<OrderCommandProcessingInfo> OrderCommandProcessingInfo
		{
			get
			{
				if (orderCommandProcessingInfo == null)
				{
					if (OptionsFromServer.ContainsKey(TerminalOptionsFromServer.OnOrderCommandProcessingInfo))
					{
						orderCommandProcessingInfo = (List<OrderCommandProcessingInfo>)OptionsFromServer[TerminalOptionsFromServer.OnOrderCommandProcessingInfo];
					}
					else
					{
						orderCommandProcessingInfo = new List<OrderCommandProcessingInfo>();
					}
				}
				return orderCommandProcessingInfo;
			}
		}

		public static bool UseTaxometerEvenNoGPS
		{
			get
			{
				return (OptionsFromServer.ContainsKey(TerminalOptionsFromServer.UseTaxometerEvenNoGPS)) &&
					(bool)(OptionsFromServer[TerminalOptionsFromServer.UseTaxometerEvenNoGPS]);
			}
		}

		public static bool IsSendGPSData
		{
			get
			{
				return (OptionsFromServer.ContainsKey(TerminalOptionsFromServer.SendGpsData)) &&
					(bool)(OptionsFromServer[TerminalOptionsFromServer.SendGpsData]);
			}
		}

		/// <summary>
		/// Returns 0 when the server sent no interval; a stored value must be a boxed int.
		/// </summary>
		public static int SendGPSDataInterval
		{
			get
			{
				if (OptionsFromServer.ContainsKey(TerminalOptionsFromServer.SendGpsDataInterval))
				{
					return (int)(OptionsFromServer[TerminalOptionsFromServer.SendGpsDataInterval]);
				}
				return 0;
			}
		}

		/// <summary>
		/// Returns null, not an empty list, when the key is absent.
		/// </summary>
		public static List<MarginInfoForManualAdding> MarginsForManualAdding
		{
			get
			{
				if (OptionsFromServer.ContainsKey(TerminalOptionsFromServer.ManualMargins))
				{
					return (List<MarginInfoForManualAdding>)(OptionsFromServer[TerminalOptionsFromServer.ManualMargins]);
				}
				return null;
			}
		}

		/// <summary>
		/// Unlike the flag getters, a missing key is an error here, so the session options must be
		/// loaded before any price is rounded.
		/// </summary>
		public static RuleType RoundTypePrice
		{
			get
			{
				if (OptionsFromServer.ContainsKey(TerminalOptionsFromServer.RoundOrderCostType))
				{
					return (RuleType)(OptionsFromServer[TerminalOptionsFromServer.RoundOrderCostType]);
				}
				throw new Exception("Способ округления итоговой стоимости заказа отсутствует в параметрах сессии");
			}
		}

		public static double RoundPrice
		{
			get
			{
				if (OptionsFromServer.ContainsKey(TerminalOptionsFromServer.RoundOrderCostValue))
				{
					return (double)(OptionsFromServer[TerminalOptionsFromServer.RoundOrderCostValue]);
				}
				throw new Exception("Величина округления итоговой стоимости заказа отсутствует в параметрах сессии");
			}
		}

		/// <summary>
		/// Returns false when the key is missing, its value is null, or the value is not a List of
		/// command codes.
		/// </summary>
		public static bool NeedHideCommand(TerminalCommandCodes command)
		{
			object buttonCodes;
			return OptionsFromServer.TryGetValue(TerminalOptionsFromServer.HideButtonCodes, out buttonCodes) &&
				buttonCodes != null && 
				buttonCodes is List<TerminalCommandCodes> && 
				((List<TerminalCommandCodes>)buttonCodes).Contains(command);
		}

		public static bool HideAutodistribTime()
		{
			object hide;
			return OptionsFromServer.TryGetValue(TerminalOptionsFromServer.HideAutodistribTime, out hide)
				&& (bool)hide;
		}

		public static int MinTimeWithClient
		{
			get
			{
				// Convert.ToInt32 accepts any convertible numeric value, unlike the direct
				// unboxing casts used above.
				if (OptionsFromServer.ContainsKey(TerminalOptionsFromServer.MinTimeWithClient))
				{
					return Convert.ToInt32(OptionsFromServer[TerminalOptionsFromServer.MinTimeWithClient]);
				}
				return 0;
			}	
		}

		#endregion
	}
}
