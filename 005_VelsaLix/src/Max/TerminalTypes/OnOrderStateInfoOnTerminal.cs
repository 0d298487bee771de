/*
 * Terminal-side order state. It extends OnOrderStateInfo with a delayed flag, a start time for the
 * wait calculation and a free-wait figure for the taxometer. The copy constructor forwards every
 * field of a received object to the full constructor. The full constructor hands the first 25
 * values to the base class and stores the cost CRC, discount, virtual-data and ZCP values itself.
 * It then replaces TaxometerOptions with a TaxometerOptionsOnTerminal built from it. Later updates
 * go through CopyFromOther, which refreshes fields in place. When the options object is already
 * the terminal type, CopyFromOther updates its parameters instead of swapping the object.
 */
using VelsaLix.Java.Packets;
using TaxiExchangeTypes.Terminals;
using System;

namespace Max.TerminalTypes
{
	public class OnOrderStateInfoOnTerminal : OnOrderStateInfo
	{
		/// <summary>
		/// Leaves every inherited value at the base defaults and only clears the delayed flag.
		/// </summary>
		public OnOrderStateInfoOnTerminal()
		{
			isOrderDelayed = false;
		}

		/// <summary>
		/// Copies a received state field by field through the full constructor, so the new object
		/// also gets a TaxometerOptionsOnTerminal.
		/// </summary>
		public OnOrderStateInfoOnTerminal(OnOrderStateInfo oosi)
			:
			this(oosi.OnOrderInitialState, oosi.order_ident, oosi.ClientPhone, oosi.Description, oosi.ArriveTime, oosi.WaitAlgorithm, oosi.Cost, oosi.MinimalCost, oosi.FixMargins, oosi.TaxometerOptions, oosi.DiscountInfo, oosi.IdleAlgorithm, oosi.IdleInitialMinutes, oosi.WaitInitialMinutes, oosi.SpecifiedTimeOrder, oosi.UseFixCost, oosi.CanDriverSetCost, oosi.MinimalCostFromDriver, oosi.IsWinTrip, oosi.HasWinTripInfo, oosi.WinTripDescription, oosi.WinTripActionType, oosi.WinTripActionValue, oosi.WinTripApplyOnSuccessOrder, oosi.WinTripLeftOrders,
			oosi.ExistsOrderCostCRC, oosi.OrderCostCRC, oosi.ExistsDiscountInfo, oosi.DiscountType, oosi.DiscountValue, oosi.DiscountDescription, oosi.ExistsVirtualData, oosi.IsZCPEnabled, oosi.ZCPDirectNumber, oosi.ZCPMode)
		{
		}

		/// <summary>
		/// The first 25 parameters go to the base constructor in the same order. The last ten are
		/// assigned in the body below.
		/// </summary>
		public OnOrderStateInfoOnTerminal(OnOrderSubState onOrderInitialState,
						  string idOrder,
						  string clientPhone,
						  string description,
						  DateTime arriveTime, 
						  PricingAlgorithmTimeParamsHolder waitAlgorithm,
						  double cost,
						  double minimalCost,
						  System.Collections.Generic.List<MarginInfo> fixMargins,
						  TaxiExchangeTypes.Pricing.Tariffs.TaxometerOptions taxometerOptions,
						  DiscountInfo discountInfo,
						  PricingAlgorithmTimeParamsHolder idleAlgorithm,
						  int idleInitialMinutes,
						  int waitInitialMinutes,
						  bool specifiedTimeOrder,
						  bool useFixCost,
						  bool canDriverSetCost,
						  double minimalCostFromDriver,
						  bool isWinTrip,
						  bool hasWinTripInfo,
						  string winTripDescription,
						  TaxiExchangeTypes.CampaignForClients.CampaignForClientsActionType winTripActionType,
						  double winTripActionValue,
						  bool winTripApplyOnSuccessOrder,
						  int winTripLeftOrders,
						  bool existsOrderCostCRC,
						  int orderCostCRC,
						  bool existsDiscountInfo,
						  TaxiExchangeTypes.Pricing.TypeDelta discountType,
					      double discountValue,
						  string discountDescription,
						  bool existsVirtualData,
						  bool isZCPEnabled,
						  string zCPDirectNumber,
						  int zCPMode)
			:
			base(onOrderInitialState,
				idOrder,
				clientPhone,
				description,
				arriveTime,
				waitAlgorithm,
				cost,
				minimalCost,
				fixMargins,
				taxometerOptions,
				discountInfo,
				idleAlgorithm,
				idleInitialMinutes,
				waitInitialMinutes,
				specifiedTimeOrder,
				useFixCost,
				canDriverSetCost,
				minimalCostFromDriver,
				isWinTrip,
				hasWinTripInfo,
				winTripDescription,
				winTripActionType,
				winTripActionValue,
				winTripApplyOnSuccessOrder,
				winTripLeftOrders)
		{
			isOrderDelayed = false;

			ExistsOrderCostCRC = existsOrderCostCRC;
			OrderCostCRC = orderCostCRC;
			ExistsDiscountInfo = existsDiscountInfo;
			DiscountType = discountType;
			DiscountValue = discountValue;
			DiscountDescription = discountDescription;
			ExistsVirtualData = existsVirtualData;

			// Данные о точке получения номера для вызова близлежащего такси
			IsZCPEnabled = isZCPEnabled;
			ZCPDirectNumber = zCPDirectNumber;
			ZCPMode = zCPMode;

			// Null options stay null, and only a non-null object is wrapped. CopyFromOther tests
			// for this wrapper type to decide whether to update in place.
			if (TaxometerOptions != null)
			{
				// Создаём копию TaxometerOptions для независимого от сервера изменения на ТЕРМИНАЛЕ
				TaxometerOptions = new Max.Client.TaxometerOptionsOnTerminal(TaxometerOptions);
			}
		}

		/// <summary>
		/// Backing field for IsOrderDelayed; every constructor sets it to false.
		/// </summary>
		bool isOrderDelayed;
		/// <summary>
		/// Заказ отложен
		/// </summary>
		public bool IsOrderDelayed
		{
			get { return isOrderDelayed; }

			set
			{
				// The comparison only skips a redundant write; nothing else happens on change.
				if (isOrderDelayed != value)
				{
					isOrderDelayed = value;
				}
			}
		}

		/// <summary>
		/// Holds DateTime.MinValue until a caller assigns a start time; nothing in this class reads
		/// it.
		/// </summary>
		DateTime waitTimeStartCalc = DateTime.MinValue;
		/// <summary>
		/// Для вычисления времени бесплатного ожидания
		/// </summary>
		public DateTime WaitTimeStartCalc
		{
			get { return waitTimeStartCalc; }

			set
			{
				if (waitTimeStartCalc != value)
				{
					waitTimeStartCalc = value;
				}
			}
		}

		/// <summary>
		/// Вычисление времени бесплатного ожидания
		/// </summary>
		public int FreeWaitTimeInMillisec
		{
			// Threshold is multiplied by 60*1000, so it is treated as minutes. For example, a
			// Threshold of 5 with the threshold enabled and a zero ThresholdCost gives 300000 ms.
			// Any non-zero ThresholdCost gives 0.
			get
			{
				// Если алгоритм ожидания не задан, или порог ожидания для бесплатного интервала ожидания выключен
				// или порог ожидания для бесплатного интервала ожидания отличен от нуля,
				// то для таксометра бесплатного интервала ожидания 0 мс. и интервал платного ожидания начинается сразу
				if (WaitAlgorithm == null || !WaitAlgorithm.ThresholdEnabled || !GlobalTypes.MathUtils.IsZero(WaitAlgorithm.ThresholdCost))
				{
					return 0;
				}
				// Действительный обьём времени бесплатного ожидания
				return WaitAlgorithm.Threshold * 60 * 1000;
			}
		}

		/// <summary>
		/// ЗАПОЛНЯЕТ ПОЛЯ ИЗ ДРУГОГО ОБЪЕКТА ПРИ ОБНОВЛЕНИИ ИНФОРМАЦИИ О ЗАКАЗЕ НА ТЕРМИНАЛ
		/// </summary>
		/// <param name="otherOnOrderStateInfo"></param>
		public void CopyFromOther(OnOrderStateInfo otherOnOrderStateInfo)
		{
			// Copies only the fields assigned below. ClientPhone and the CRC, discount-detail,
			// virtual-data and ZCP values set by the constructor are left as they were.
			OnOrderInitialState = otherOnOrderStateInfo.OnOrderInitialState;
			order_ident = otherOnOrderStateInfo.order_ident;
			Description = otherOnOrderStateInfo.Description;
			ArriveTime = otherOnOrderStateInfo.ArriveTime;
			WaitAlgorithm = otherOnOrderStateInfo.WaitAlgorithm;
			Cost = otherOnOrderStateInfo.Cost;
			MinimalCost = otherOnOrderStateInfo.MinimalCost;
			FixMargins = otherOnOrderStateInfo.FixMargins;
			// Для исправления ошибки, когда на дублирующем терминале при обновлении TaxometerOptions
			// для таксометра не изменялись тарифы, т.к. для TaxometerControl изменяем содержимое объектов,
			// а не создаём заново с нуля.
			if ((TaxometerOptions != null) && (TaxometerOptions is Max.Client.TaxometerOptionsOnTerminal) && (otherOnOrderStateInfo.TaxometerOptions != null))
			{
				(TaxometerOptions as Max.Client.TaxometerOptionsOnTerminal).UpdateParams(otherOnOrderStateInfo.TaxometerOptions);
			}
			else
			{
				// This branch is taken when the current options are null or not the terminal type,
				// or when the incoming options are null. The incoming reference is then stored
				// unwrapped, and a null clears the options.
				TaxometerOptions = otherOnOrderStateInfo.TaxometerOptions;
			}
			DiscountInfo = otherOnOrderStateInfo.DiscountInfo;
			IdleAlgorithm = otherOnOrderStateInfo.IdleAlgorithm;
			IdleInitialMinutes = otherOnOrderStateInfo.IdleInitialMinutes;
			WaitInitialMinutes = otherOnOrderStateInfo.WaitInitialMinutes;
			SpecifiedTimeOrder = otherOnOrderStateInfo.SpecifiedTimeOrder;
			UseFixCost = otherOnOrderStateInfo.UseFixCost;
			CanDriverSetCost = otherOnOrderStateInfo.CanDriverSetCost;
			MinimalCostFromDriver = otherOnOrderStateInfo.MinimalCostFromDriver;
			IsWinTrip = otherOnOrderStateInfo.IsWinTrip;
			HasWinTripInfo = otherOnOrderStateInfo.HasWinTripInfo;
			WinTripDescription = otherOnOrderStateInfo.WinTripDescription;
			WinTripActionType = otherOnOrderStateInfo.WinTripActionType;
			WinTripActionValue = otherOnOrderStateInfo.WinTripActionValue;
			WinTripApplyOnSuccessOrder = otherOnOrderStateInfo.WinTripApplyOnSuccessOrder;
			WinTripLeftOrders = otherOnOrderStateInfo.WinTripLeftOrders;
		}
	}
}
