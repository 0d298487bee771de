namespace VelsaLix.Terminals
{
	using System.Collections.Generic;
	using System;
	using GlobalTypes;
    using TaxiGlobalTypes;

	/// <summary>
	/// Объект хранит информацию, которую может передать абоненту сервер
	/// во время активации задачи в журнале
	/// </summary>
	internal class OrderJournalPartInfo : OrderJournalPartInfoBase
	{
		/// <summary>
		/// Время назначено. Форматируется в зависимости от даты.
		/// </summary>
		public DateTime Timestamp { get; private set; }

		/// <summary>
		/// Создать пакет
		/// </summary>
		public OrderJournalPartInfo(OrderJournalPart orderJournalPart, string idOrder, DateTime timestamp) : base(orderJournalPart, idOrder)
		{
			// Stored exactly as passed. Kind and time zone are not touched here.
			Timestamp = timestamp;
		}
	}

	/// <summary>
	/// Ответная посылка для OrderJournalPartCompliteInfo
	/// </summary>
    internal class OrderJournalPartCompliteInfo : OrderJournalPartInfoBase
    {
        /// <summary>
        /// Добавленные принудительно наценки и скидки
        /// </summary>
        public List<ManualAddedMarginInfo> ManualAddedMarginInfo { get; private set; }

        /// <summary>
        /// Общая стоимость
        /// </summary>
        public double TotalCost { get; private set; }

        /// <summary>
        /// Стоимость ожидания
        /// </summary>
        public double WaitCost { get; private set; }

        /// <summary>
        /// Бесплатное ожидание мин.
        /// </summary>
        public int WaitMinutesFree { get; private set; }

        /// <summary>
        /// Ожидание мин.
        /// </summary>
        public int WaitMinutes { get; private set; }

        /// <summary>
        /// Тариф использует таксометр
        /// </summary>
        public bool IsTaxometer { get; private set; }

        /// <summary>
        /// Стоимость поездки по таксометру.
        /// При наличии платного ожидания - (поездка - ожидание).
        /// Если цена была указана в ручную - TaxometerCost = DriverManualCost
        /// </summary>
        public double TaxometerCost { get; private set; }

        /// <summary>
        /// Время поездки по таксометру.
        /// </summary>
        public double TaxometerTime { get; private set; }

        /// <summary>
        /// Дистанция поездки по таксометру.
        /// </summary>
        public double TaxometerDistance { get; private set; }

        /// <summary>
        /// Время простоя при поездке по таксометру
        /// </summary>
        public double TaxometerIdle { get; private set; }

        /// <summary>
        /// Стоимость поездки полученная с сервера
        /// </summary>
        public double CostFromServer { get; private set; }

        /// <summary>
        /// Платное ожидание мин.
        /// </summary>
        public int PaymentWaitMinutes { get; private set; }

        /// <summary>
        /// Инфо активировано на свойствах - если: true, то запуск таксометра будет в состоянии
        /// CompliteOrderInfo  (стоимость и время ожидания при движении)
        /// Если false, то нужно показать окно статуса, только когда водитель
        /// прийдет на подачу, а до этого вообще ничего не показывать.
        /// </summary>
        public bool IsCompliteInfoActivatedOnLoad { get; private set; }

        /// <summary>
        /// Водитель указал цену в ручную
        /// </summary>
        public bool DriverSetCostManual { get; private set; }

        /// <summary>
        /// Цена указанная водителем в ручную
        /// </summary>
        public double DriverManualCost { get; private set; }

        /// <summary>
        /// Скидка DIS по паруске WINtrip
        /// </summary>
        public double WinTripDiscount { get; private set; }


        /// <summary>
        /// No value is checked or derived here. TaxometerCost, for instance, is stored as passed,
        /// so the rule in its summary must be kept by whoever builds this object.
        /// </summary>
        public OrderJournalPartCompliteInfo(OrderJournalPart orderJournalPart, string idOrder,
            List<ManualAddedMarginInfo> manualAddedMarginInfo,              // добавленные принудительно наценки и скидки
            double totalCost,
            double waitCost,
            int waitMinutesFree,
            int waitMinutes,
            bool isTaxometer,
            double taxometerCost,
            double taxometerTime,
            double taxometerDistance,
            double taxometerIdle,
            double costFromServer,
            int paymentWaitMinutes,
            bool isCompliteInfoActivatedOnLoad,
            bool driverSetCostManual,
            double driverManualCost,
            double winTripDiscount)
            : base(orderJournalPart, idOrder)
        {
            // The caller's list reference is kept, not a copy, so later changes to that list show
            // through this property. A null list stays null.
            ManualAddedMarginInfo = manualAddedMarginInfo;
            TotalCost = totalCost;
            WaitCost = waitCost;
            WaitMinutesFree = waitMinutesFree;
            WaitMinutes = waitMinutes;
            IsTaxometer = isTaxometer;
            TaxometerCost = taxometerCost;
            TaxometerTime = taxometerTime;
            TaxometerDistance = taxometerDistance;
            TaxometerIdle = taxometerIdle;
            CostFromServer = costFromServer;
            PaymentWaitMinutes = paymentWaitMinutes;
            IsCompliteInfoActivatedOnLoad = isCompliteInfoActivatedOnLoad;
            DriverSetCostManual = driverSetCostManual;
            DriverManualCost = driverManualCost;
            WinTripDiscount = winTripDiscount;
        }
    }
}
