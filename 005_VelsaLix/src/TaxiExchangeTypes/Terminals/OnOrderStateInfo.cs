/*
 * Serializable carrier for an order's state: identity, client phone, arrival time, wait and idle
 * pricing algorithms, costs, fixed margins, discounts, fixed-cost rules and prize data. The main
 * constructor fills these core fields in one call. Extension groups are filled afterwards through
 * SetZCPParams and SetExtraParams_41 or their own setters. SetExtraParams_41 also raises the flags
 * that say its values are present, and SetZCPParams sets ExistsVirtualData to the enabled value.
 * ToString builds a one-line diagnostic dump, plus a second line with route points when any are
 * set. Only OnOrderInitialState is guarded by a lock.
 */
using System;
using System.Collections.Generic;
using GlobalTypes;
using TaxiExchangeTypes.CampaignForClients;
using TaxiExchangeTypes.Pricing.Tariffs;

namespace TaxiExchangeTypes.Terminals
{
    [Serializable]
    public class OnOrderStateInfo
    {
        /// <summary>
        /// Stays false until SetExtraParams_41 or the setter raises it, and tells readers whether
        /// OrderCostCRC holds a real value.
        /// </summary>
        private bool existsOrderCostCRC = false;
        private bool existsDiscountInfo = false;
        private int idClient = 0;
        /// <summary>
        /// A per-instance lock object used only by the OnOrderInitialState accessors.
        /// </summary>
        private object sync = new object();

        /// <summary>
        /// Leaves everything at defaults: OnOrderInitialState is Unknown, the flags are false and
        /// the reference fields are null.
        /// </summary>
        public OnOrderStateInfo() { }

        /// <summary>
        /// Fills only the core, fixed-cost and prize fields. The ZCP, ext41 and caption groups keep
        /// their defaults until set separately. Chaining to this() runs the field initializers
        /// first.
        /// </summary>
        public OnOrderStateInfo(OnOrderSubState onOrderInitialState, string order_ident, string clientPhone, 
            string description, DateTime arriveTime, PricingAlgorithmTimeParamsHolder waitAlgorithm, double cost, 
            double minimalCost, List<MarginInfo> fixMargins, TaxometerOptions taxometerOptions, DiscountInfo discountInfo, 
            PricingAlgorithmTimeParamsHolder idleAlgorithm,
            int idleInitialMinutes,
            int waitInitialMinutes,
            bool specifiedTimeOrder,
            bool useFixCost, bool canDriverSetCost, double minimalCostFromDriver,
            bool isWinTrip, bool hasWinTripInfo, string winTripDescription, CampaignForClientsActionType winTripActionType, double winTripActionValue, bool winTripApplyOnSuccessOrder, int winTripLeftOrders)
            : this()
        {
            // Writes the public field directly, which is the same storage OrderIdent exposes.
            this.order_ident = order_ident;
            this.ClientPhone = clientPhone;
            this.Description = description;
            this.ArriveTime = arriveTime;
            this.WaitAlgorithm = waitAlgorithm;
            this.IdleAlgorithm = idleAlgorithm;
            this.Cost = cost;
            this.MinimalCost = minimalCost;
            this.FixMargins = fixMargins;
            this.TaxometerOptions = taxometerOptions;
            this.DiscountInfo = discountInfo;
            // Goes through the locked setter of OnOrderInitialState.
            this.OnOrderInitialState = onOrderInitialState;

            this.IdleInitialMinutes = idleInitialMinutes;
            this.WaitInitialMinutes = waitInitialMinutes;
            this.SpecifiedTimeOrder = specifiedTimeOrder;
            // Assigns the backing field directly, which ends in the same state as the UseFixCost
            // setter.
            this.useFixCost = useFixCost;
            this.CanDriverSetCost = canDriverSetCost;
            this.MinimalCostFromDriver = minimalCostFromDriver;

            this.IsWinTrip = isWinTrip;
            this.HasWinTripInfo = hasWinTripInfo;
            this.WinTripDescription = winTripDescription;
            this.WinTripActionType = winTripActionType;
            this.WinTripActionValue = winTripActionValue;
            this.WinTripApplyOnSuccessOrder = winTripApplyOnSuccessOrder;
            this.WinTripLeftOrders = winTripLeftOrders;
        }

        #region виртуальные свойства Null-версии: ExistsVirtualData, IsZCPEnabled, ZCPMode
        /// <summary>
        /// Признак того, что эта инфа есть только локально и не имеет отношения к серверу
        /// </summary>
        public bool ExistsVirtualData { get; set; }
        /// <summary>
        /// Признак того, что в этой поездке можно заказывать зонные заказы какие угодно
        /// </summary>
        public bool IsZCPEnabled { get; set; }
        /// <summary>
        /// Прямой номер для создания запросов при работе без интернета
        /// </summary>
        public string ZCPDirectNumber { get; set; }
        /// <summary>
        /// Режим зон без пересечения с партнёрами
        /// </summary>
        public int ZCPMode { get; set; }
        public GeoPoint PointFrom { get; set; }
        public GeoPoint PointTo { get; set; }
        /// <summary>
        /// ExistsVirtualData mirrors isZCPEnabled, so disabling zones also clears the local-only
        /// flag. The direct number and mode are stored either way.
        /// </summary>
        public void SetZCPParams(bool isZCPEnabled, int zcpMode, string directNumber)
        {
            this.ExistsVirtualData = isZCPEnabled;
            this.IsZCPEnabled = isZCPEnabled;
            this.ZCPDirectNumber = directNumber;
            this.ZCPMode = zcpMode;
        }
        #endregion

        #region поля из расширения ext41 - стоимость заказа, скидка (тип, значение, описание)
        public bool ExistsOrderCostCRC 
        {
            get { return this.existsOrderCostCRC; }
            set
            {
                if (this.existsOrderCostCRC != value)
                {
                    this.existsOrderCostCRC = value;
                }
            }
        }
        /// <summary>
        /// Meaningful only when ExistsOrderCostCRC is true. Otherwise it stays 0, which ToString
        /// still prints next to the id.
        /// </summary>
        public int OrderCostCRC { get; set; }

        public bool ExistsDiscountInfo
        {
            get { return this.existsDiscountInfo; }
            set
            {
                if (this.existsDiscountInfo != value)
                {
                    this.existsDiscountInfo = value;
                }
            }
        }

        public Pricing.TypeDelta DiscountType { get; set; }
        public double DiscountValue {get;set; }
        public string DiscountDescription { get; set; }

        /// <summary>
        /// Raises both presence flags together and stores the four values. Nothing here lowers the
        /// flags again; only their setters can.
        /// </summary>
        public void SetExtraParams_41(int orderCostCRC, Pricing.TypeDelta discountType, double discountValue, string discountDescription)
        {
            this.ExistsOrderCostCRC = true;
            this.OrderCostCRC = orderCostCRC;
            this.ExistsDiscountInfo = true;
            this.DiscountType = discountType;
            this.DiscountValue = discountValue;
            this.DiscountDescription = discountDescription;
        }
        
        #endregion

        #region поля из расширения вкладка
        /// <summary>
        /// Состояние заказа: "ВЫЕХАЛ"
        /// </summary>
        public string CaptionForState_HasLeft { get; set; }
        /// <summary>
        /// Состояние заказа: "В ОЖИДАНИИ" (1)
        /// </summary>
        public string CaptionForState_PreWaiting { get; set; }
        /// <summary>
        /// Состояние заказа: "В ОЖИДАНИИ" (2)
        /// </summary>
        public string CaptionForState_Waiting { get; set; }
        #endregion

        #region новые поля, добавленные к заказу из-за добавления параметров ожидания, простоя при заказах с указанным временем и фиксированной стоимости  (ext36)
        /// <summary>
        /// Признак того, что это заказ на определённое время
        /// </summary>
        public bool SpecifiedTimeOrder { get; set; }
        /// <summary>
        /// Количество минут простоя на начало заказа
        /// </summary>
        public int IdleInitialMinutes { get; set; }
        /// <summary>
        /// Сколько минут ждать уже (если &lt; 0 - ещё не возможно ожидать
        /// </summary>
        public int WaitInitialMinutes { get; set; }

        #endregion

        #region состояние "над" основными состояниями - "предварительный просмотр" (ext35)
        /// <summary>
        /// ID-активного клиента (переключение через заказы для нового интерфейса)
        /// </summary>
        public int IdClient
        {
            get { return this.idClient; }
            set
            {
                if (this.idClient != value)
                {
                    this.idClient = value;
                }
            }
        }

        /// <summary>
        /// Unknown until the constructor or the setter supplies a state.
        /// </summary>
        private OnOrderSubState onOrderInitialState = OnOrderSubState.Unknown;
        /// <summary>
        /// Состояние, в котором находился заказ на начало показа (ext35)
        /// </summary>
        public OnOrderSubState OnOrderInitialState
        {
            // Reads and writes take the sync lock, so this value is handed between threads
            // consistently. The other properties have no such guard.
            get { lock (sync) { return this.onOrderInitialState; } }
            set { lock (sync) { if (this.onOrderInitialState != value) { this.onOrderInitialState = value; } } }
        }

        #endregion

        #region старые (поля)
        /// <summary>
        /// The public field and OrderIdent share one storage. ToString and the constructor use the
        /// field directly.
        /// </summary>
        public string order_ident;
        public string OrderIdent
        {
            get { return order_ident; }
            set { order_ident = value; }
        }
        public string ClientPhone { get; set; }
        public string Description { get; set; }
        public DateTime ArriveTime { get; set; }
        public PricingAlgorithmTimeParamsHolder WaitAlgorithm { get; set; }
        public PricingAlgorithmTimeParamsHolder IdleAlgorithm { get; set; }
        public double Cost { get; set; }
        public double MinimalCost { get; set; }
        public List<MarginInfo> FixMargins { get; set; }
        public TaxometerOptions TaxometerOptions { get; set; }
        public DiscountInfo DiscountInfo { get; set; }
        #endregion

        #region фиксированная цена заказа
        /// <summary>
        /// Defaults to false, meaning no fixed price, until set by the constructor or UseFixCost.
        /// </summary>
        private bool useFixCost;
        /// <summary>
        /// Установка/томжекание признака фиксированной цены
        /// </summary>
        public bool UseFixCost
        {
            get { return this.useFixCost; }
            set
            {
                if (this.useFixCost != value)
                {
                    this.useFixCost = value;
                }
            }
        }

        /// <summary>
        /// Разрешено ли установку стоимости водителю 
        /// </summary>
        public bool CanDriverSetCost { get; set; }
        /// <summary>
        /// Минимальная стоимость назначаемая водителем
        /// </summary>
        public double MinimalCostFromDriver { get; set; }
        #endregion фиксированная цена заказа

        #region приз
        /// <summary>
        /// Внесен ли клиент в список призёров (WinTrip)
        /// </summary>
        public bool IsWinTrip { get; set; }
        /// <summary>
        /// Есть ли информация о призе: если нет, то IsWinTrip нужно игнорировать
        /// </summary>
        public bool HasWinTripInfo { get; set; }
        /// <summary>
        /// Описание приза (текст)
        /// </summary>
        public string WinTripDescription { get; set; }
        /// <summary>
        /// Тип приза (бонус или абонплата)
        /// </summary>
        public CampaignForClientsActionType WinTripActionType { get; set; }
        /// <summary>
        /// Значение вознаграждения
        /// </summary>
        public double WinTripActionValue { get; set; }
        /// <summary>
        /// Признак того, что приз будет применяться только при выполнении заказа
        /// </summary>
        public bool WinTripApplyOnSuccessOrder { get; set; }
        /// <summary>
        /// Сколько ещё поездок бесплатно
        /// </summary>
        public int WinTripLeftOrders { get; set; }
        #endregion приз

        public override string ToString()
        {
            // The 32 placeholders {0}–{31} map to the arguments by position. {23} (OrderCostCRC)
            // is shown beside the id, and ext41 discount values fill {24}–{27}. A null
            // WaitAlgorithm, IdleAlgorithm, DiscountInfo or TaxometerOptions prints as empty text.
            // Adding a value means appending an argument and its index together, because an index
            // beyond the argument count makes string.Format throw FormatException.
            string str = string.Format("OnOrderStateInfo [id: {0} (CRC: {23}), нач.состояние: {1}, стоимость: {5} (фиксированная?: {10}, минималка: {6}, водитель может изменить?: {11}, но не меньше {12}р), подача на: {2} (на указанное время: {9}), ожидание: {3} (уже ждём {7}мин), простой: {4} (уже стоим {8}мин), приз?: {13} ({16}/величина {17} только при успешном заказе?:{18}), есть инф. о призе?:{14} (описание: {15}), осталось до приза: {19}, фикс. наценки: {20}, скидка: {21}, таксометр: {22}, диск. карта ({24}): ({25}, {26}, {27}), выехал: {28}, жду1: {29}, жду2: {30}, idClient: {31}]",
                order_ident,
                this.OnOrderInitialState,
                ArriveTime,
                WaitAlgorithm == null ? string.Empty : WaitAlgorithm.ToString(),
                IdleAlgorithm == null ? string.Empty : IdleAlgorithm.ToString(), 
                this.Cost, 
                this.MinimalCost,
                this.WaitInitialMinutes,
                this.IdleInitialMinutes,
                this.SpecifiedTimeOrder,
                this.UseFixCost,
                this.CanDriverSetCost, 
                this.MinimalCostFromDriver,
                this.IsWinTrip,
                this.HasWinTripInfo, this.WinTripDescription, 
                this.WinTripActionType, this.WinTripActionValue, this.WinTripApplyOnSuccessOrder,
                this.WinTripLeftOrders,
                this.GetFixMarginsDescriptions(),
                this.DiscountInfo == null ? string.Empty : this.DiscountInfo.ToString(),
                this.TaxometerOptions == null ? string.Empty : this.TaxometerOptions.ToString(),
                this.OrderCostCRC, this.ExistsDiscountInfo, this.DiscountType, this.DiscountValue, this.DiscountDescription,
                this.CaptionForState_HasLeft, this.CaptionForState_PreWaiting, this.CaptionForState_Waiting, 
                this.IdClient);
            
            // The points line is added only when at least one point is non-empty.
            string pointsStr = string.Empty;
            if (!GeoPoint.IsEmpty(this.PointFrom))
            {
                pointsStr = string.Format("from: {0}", this.PointFrom.ToStringFormatted());
            }
            if (!GeoPoint.IsEmpty(this.PointTo))
            {
                // The ", " separator appears only when a from part already exists. Both points
                // give "from: A, to: B", and only the destination gives "to: B".
                pointsStr = string.Format("{0}{1}to: {2}", pointsStr, string.IsNullOrEmpty(pointsStr) ? string.Empty : ", ", this.PointTo.ToStringFormatted());
            }
            if (!string.IsNullOrEmpty(pointsStr))
            {
                // The point text goes on its own line after the main dump.
                str = string.Format("{0}{1}{2}", str, Environment.NewLine, pointsStr);
            }
            return str;
        }

        /// <summary>
        /// Joins margins as Name(Cost) separated by ';'. For example, margins A with 10 and B with
        /// 5 give "A(10);B(5)". A null or empty list gives an empty string.
        /// </summary>
        public string GetFixMarginsDescriptions()
        {
            if (this.FixMargins == null)
            {
                return string.Empty;
            }
            string str = string.Empty;
            foreach (var margin in this.FixMargins)
            {
                // The separator is skipped while the accumulated text is still empty, so there is
                // no leading ';'.
                str = string.Format("{0}{1}{2}({3})", str, 
                    string.IsNullOrEmpty(str) ? string.Empty : ";", 
                    margin.Name, 
                    margin.Cost);
            }
            return str;
        }
    }
}
