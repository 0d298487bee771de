/*
 * Drives the driver terminal's screens while an order is in progress, from taking the order
 * through waiting and the ride to the final price. The constructor hooks into events and callbacks
 * on the controller, and Dispose unhooks them. Each "show" event closes the main view in
 * currentView and builds a new one from the controller's order state, OrderJournal and server
 * options. The paid-wait and pricing windows open over the main view and are tracked in their own
 * fields. Price and margin change events rebuild or adjust whichever of these views are open.
 * Commands from the taxometer and idle views are handled here first, and anything else goes to the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ClientTypesWM;
using GlobalTypes;
using Max.Client;
using Max.TerminalTypes;
using TaxiExchangeTypes.Terminals;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;
using Max.Communications;
using TaxiExchangeTypes.Pricing;
using RepositoryApp.RoundRules;


// поведение при переходе в состояние (информация о выполнении заказа, пока ждем команду от водилы)
namespace Max.ViewRepresentersForStates
{
    /// <summary>
    /// Presenter for the "on order" terminal state; it keeps one main view at a time plus optional
    /// overlay windows, and rebuilds their content whenever the controller reports a change.
    /// </summary>
    public class RepresenterForStateOnOrder : RepresenterForDriverTerminalState
    {
        /// <summary>
        /// The paid-wait overlay; while it is non-null, ShowCurrentView returns without showing the
        /// main view, and closing the overlay clears it and re-shows the main view.
        /// </summary>
        IWaitCostClientView viewCostWait = null;
        /// <summary>
        /// The single main view for the current sub-state; every show handler closes it before
        /// replacing it, and most change handlers act on it only if it implements the interface
        /// they need.
        /// </summary>
        IDriverTerminalClientView currentView = null;
        /// <summary>
        /// The pricing breakdown window, opened over the main view without touching currentView;
        /// non-null means it is open, so price and margin changes rebuild it or update its
        /// commands.
        /// </summary>
        IComplitedOrderView pricingView = null;
        /// <summary>
        /// Set together with currentView in ShowComplitedInfo, but CloseCurrentView only clears
        /// currentView, so this keeps pointing at the last completion view until Dispose.
        /// </summary>
        ICompliteOrderInfoView compliteInfoView = null;

        /// <summary>
        /// Interval type the taxometer had before CMD_Stay switched it to Idle; CMD_CANCEL restores
        /// it; before any CMD_Stay it holds the enum's default value.
        /// </summary>
        TaxometerIntervalType calcTypeBeforeIdle;

        /// <summary>
        /// The state argument is used only to check its type, and all data comes from the
        /// controller; every callback set and event subscribed here has a matching reset or
        /// unsubscribe in Dispose, so any new one must be added in both places.
        /// </summary>
        public RepresenterForStateOnOrder(ClientTypesWM.ClientController clientController, Communications.TerminalChangeStateInfo changeStateInfo)
            : base(clientController)
        {
            // Fails unless the state change carries on-order info, because the rest of the class
            // reads OnOrderStateInfo from the controller.
            TestParams.ArgTrue(new bool[] { changeStateInfo is Communications.TerminalChangeStateInfo_OnOrder });
            // These three callbacks are assigned with "=", not "+=", so they replace whatever
            // another presenter installed, and the controller calls back into this instance for
            // margin selection and numeric input.
            DriverTerminalClientController.SelectManualAddedMarginInfo = SelectManualAddedMarginInfo;
            DriverTerminalClientController.SelectManualAddedMarginsInfo = SelectManualAddedMarginsInfo;
            DriverTerminalClientController.QueryInputValueMethod = QueryInputValue;
            // The OnShow* events switch screens; each handler swaps the main view for the one
            // matching the new sub-state.
            DriverTerminalClientController.OnShowCompliteWindow += new EventHandler(DriverTerminalClientController_OnShowCompliteWindow);
            DriverTerminalClientController.OnShowHasLeftWindow += new EventHandler(DriverTerminalClientController_OnShowHasLeftWindow);
            DriverTerminalClientController.OnShowPaymentWaitingClientWindow += new EventHandler(DriverTerminalClientController_OnShowPaymentWaitingClientWindow);
            DriverTerminalClientController.OnShowPricingWindow += new EventHandler(DriverTerminalClientController_OnShowPricingWindow);
            DriverTerminalClientController.OnShowTaxometer += new EventHandler(DriverTerminalClientController_OnShowTaxometer);
            DriverTerminalClientController.OnShowTookOrderWindow += new EventHandler(DriverTerminalClientController_OnShowTookOrderWindow);
            DriverTerminalClientController.OnShowWaitCostClientWindow += new EventHandler(DriverTerminalClientController_OnShowWaitCostClientWindow);
            DriverTerminalClientController.OnShowWaitingClientWindow += new EventHandler(DriverTerminalClientController_OnShowWaitingClientWindow);
            DriverTerminalClientController.OnShowPreWaitingClientWindow += new EventHandler(DriverTerminalClientController_OnShowPreWaitingClientWindow);
            DriverTerminalClientController.OnShowWithClient += new EventHandler(DriverTerminalClientController_OnShowWithClient);

            // These events report changed data and only refresh views that are already open; they
            // never create views.
            DriverTerminalClientController.OnChangedManualAddedMarginsSet += new EventHandler(DriverTerminalClientController_OnChangedManualAddedMarginsSet);
            DriverTerminalClientController.OnChangedTaxometerIntervalType += new ChangedTaxometerIntervalTypeDelegate(DriverTerminalClientController_OnChangedTaxometerIntervalType);
            DriverTerminalClientController.OnChangedTaxometerIntervalValue += new ChangedTaxometerIntervalValueDelegate(DriverTerminalClientController_OnChangedTaxometerIntervalValue);
            DriverTerminalClientController.OnChangedTaxometerPrice += new ChangedTaxometerPriceDelegate(DriverTerminalClientController_OnChangedTaxometerPrice);
            DriverTerminalClientController.OnPricingChanged += new EventHandler(DriverTerminalClientController_OnPricingChanged);
            DriverTerminalClientController.OnChangeTaxometerParams += new DriverTerminalClientController.ChangeTaxometerParamsDelegate(DriverTerminalClientController_OnChangeTaxometerParams);
            DriverTerminalClientController.OnChangedOrderDescription += new DriverTerminalClientController.OnChangedOrderDescriptionDelegate(DriverTerminalClientController_OnChangedOrderDescription);
        }

        #region DriverTerminalClientController_EventsHandlers

        /// <summary>
        /// Only the custom message views from ShowPreWaiting and the Message variant of
        /// ShowWithClientView can show the new description; with any other main view the change is
        /// ignored.
        /// </summary>
        void DriverTerminalClientController_OnChangedOrderDescription(string description)
        {
            if (currentView is ICustomMessageClientView)
                (currentView as ICustomMessageClientView).UpdateMessage(description);
        }

        /// <summary>
        /// New taxometer options reach the screen only while the taxometer view is the main view;
        /// they are not stored here for later.
        /// </summary>
        void DriverTerminalClientController_OnChangeTaxometerParams(TaxometerOptionsOnTerminal newParams)
        {
            if (currentView is ITaxometerView)
                (currentView as ITaxometerView).ChangeTaxometerOptions(newParams);
        }

        /// <summary>
        /// The same three steps appear in most show handlers: close the existing main view, assert
        /// nothing is left, then build the new one. ShowPreWaiting does not close anything itself,
        /// so the close must happen here first.
        /// </summary>
        void DriverTerminalClientController_OnShowPreWaitingClientWindow(object sender, EventArgs e)
        {
            if (currentView != null)
                CloseCurrentView();
            TestParams.ArgTrue(currentView == null);
            ShowPreWaiting();
        }

        /// <summary>
        /// Called by the controller through QueryInputValueMethod. It shows a modal prompt and
        /// returns the view's answer, passing any entered number back through inputValue; the using
        /// block disposes the view after the answer is read.
        /// </summary>
        bool QueryInputValue(string inputPrompt, ref double inputValue)
        {
            using (IQueryInputView view = DriverTerminalViewsFactory.GetQueryInput())
            {
                TestParams.ArgNotNull(view);
                view.Prompt = inputPrompt;
                return view.GetInputValue(ref inputValue);
            }
        }

        /// <summary>
        /// The pricing overlay is rebuilt if it is open. The completion text is rebuilt only if the
        /// main view itself is a completion view, checked through currentView rather than the
        /// compliteInfoView field.
        /// </summary>
        void DriverTerminalClientController_OnPricingChanged(object sender, EventArgs e)
        {
            if (pricingView != null)
                BuildOrderPricing(pricingView);
      
            if (currentView is ICompliteOrderInfoView)
            {
                BuildOrderCompliteInfo(currentView as ICompliteOrderInfoView);
            }
        }
        /// <summary>
        /// обработчик изменения выбора доп расходов (надбавок и скидок, введенных вручную)
        /// </summary>
        void DriverTerminalClientController_OnChangedManualAddedMarginsSet(object sender, EventArgs e)
        {
            // The "remove margin" command is offered only while at least one manual margin is
            // recorded. For example, removing the last margin drops the count to 0, so the command
            // is taken off the pricing window.
            if (pricingView != null)
            {// открыто окно с расчетами
                if (OrderJournal.ManualAddedMargins.Count > 0)
                { pricingView.AddRemoveMarginCommand(); }
                else
                { pricingView.DeleteRemoveMarginCommand(); }
            }
            // Applies the same rule to the completion view; the field check does not tell whether
            // that view is still the main view.
            if (compliteInfoView != null)
            {// открыто окно информации по заказу
                if (OrderJournal.ManualAddedMargins.Count > 0)
                { compliteInfoView.AddRemoveMarginCommand(); }
                else
                { compliteInfoView.DeleteRemoveMarginCommand(); }
            }
        }



        void CheckIsShowingTaxometer()
        {
        }

        /// <summary>
        /// The new price goes straight to the taxometer view, and is dropped if another view is
        /// current.
        /// </summary>
        void DriverTerminalClientController_OnChangedTaxometerPrice(int newPrice)
        {
            CheckIsShowingTaxometer();
            if (currentView is ITaxometerView)
                (currentView as ITaxometerView).SetPrice(newPrice);
        }

        /// <summary>
        /// Only the value is forwarded; the view is assumed to already show the matching interval
        /// type.
        /// </summary>
        void DriverTerminalClientController_OnChangedTaxometerIntervalValue(TaxometerIntervalType currentIntervalType, object value)
        {
            CheckIsShowingTaxometer();
            if (currentView is ITaxometerView)
                (currentView as ITaxometerView).SetIntervalValue(value);
        }

        /// <summary>
        /// Passes both the new interval type and its starting value, so the view can switch its
        /// display and value together.
        /// </summary>
        void DriverTerminalClientController_OnChangedTaxometerIntervalType(TaxometerIntervalType newIntervalType, object value)
        {
            CheckIsShowingTaxometer();
            if (currentView is ITaxometerView)
                (currentView as ITaxometerView).SetIntervalType(newIntervalType, value);
        }


        /// <summary>
        /// This event always opens the Message variant, while ShowMainForm reaches ShowWithClient,
        /// which asks the controller which variant to use.
        /// </summary>
        void DriverTerminalClientController_OnShowWithClient(object sender, EventArgs e)
        {
            if (currentView != null)
                CloseCurrentView();
            TestParams.ArgTrue(currentView == null);
            ShowWithClientView(WithClientViewType.Message);
        }

        /// <summary>
        /// ShowWaiting works out which countdown and paid-wait timers to show from the arrival
        /// delta and the wait rule.
        /// </summary>
        void DriverTerminalClientController_OnShowWaitingClientWindow(object sender, EventArgs e)
        {
            if (currentView != null)
                CloseCurrentView();
            TestParams.ArgTrue(currentView == null);
            ShowWaiting();
        }

        /// <summary>
        /// Closes the main view and opens the paid-wait summary in its place, filled from
        /// OrderJournal and the wait algorithm.
        /// </summary>
        void DriverTerminalClientController_OnShowWaitCostClientWindow(object sender, EventArgs e)
        {
            if (currentView != null)
                CloseCurrentView();
            TestParams.ArgTrue(currentView == null);
            viewCostWait = DriverTerminalViewsFactory.GetClientView(ViewType.Order_WaitCost) as IWaitCostClientView;
            TestParams.ArgNotNull(viewCostWait);
            // Fractional values are rounded by Convert.ToInt32 to the nearest integer, with halves
            // going to the even one, so 12.5 becomes 12.
            viewCostWait.PaimentMinuteCost = Convert.ToInt32(DriverTerminalClientController.OnOrderStateInfo.WaitAlgorithm.Cost);
            viewCostWait.PaimentMinutes = OrderJournal.WaitMinutes;
            viewCostWait.TotalWaitCost = Convert.ToInt32(OrderJournal.WaitCost);
            // The total is paid plus free minutes; for example, 5 paid and 10 free minutes show 15
            // in total and 5 as paid.
            viewCostWait.TotalWaitMinutes = OrderJournal.WaitMinutes + OrderJournal.WaitFreeMinutes;
            viewCostWait.FreeWaitMinutes = OrderJournal.WaitFreeMinutes;
            viewCostWait.Caption = "Платное ожидание";
            viewCostWait.OnCloseView += viewCostWait_OnCloseView;
            ShowView(viewCostWait);
        }

        /// <summary>
        /// The field must be cleared before ShowCurrentView, because ShowCurrentView returns early
        /// while viewCostWait is non-null and the main view would stay hidden.
        /// </summary>
        void viewCostWait_OnCloseView(object sender, EventArgs e)
        {
            CloseView(viewCostWait);
            viewCostWait = null;
            ShowCurrentView();
        }

        void DriverTerminalClientController_OnShowTookOrderWindow(object sender, EventArgs e)
        {
            if (currentView != null)
                CloseCurrentView();
            TestParams.ArgTrue(currentView == null);
            ShowTookOrder();
        }

        void DriverTerminalClientController_OnShowTaxometer(object sender, EventArgs e)
        {
            if (currentView != null)
                CloseCurrentView();
            TestParams.ArgTrue(currentView == null);
            ShowWithClientView(WithClientViewType.Taxometer);
        }

        /// <summary>
        /// The pricing window is an overlay, so, unlike the other show handlers, this one leaves
        /// currentView open underneath.
        /// </summary>
        void DriverTerminalClientController_OnShowPricingWindow(object sender, EventArgs e)
        {
            ShowPricing();
        }

        /// <summary>
        /// Opens the idle (paid stop) view, whose "Едем" button is handled in
        /// ProcessExecuteCommand.
        /// </summary>
        void DriverTerminalClientController_OnShowPaymentWaitingClientWindow(object sender, EventArgs e)
        {
            if (currentView != null)
                CloseCurrentView();
            TestParams.ArgTrue(currentView == null);
            ShowPaimentWaitinWindow();
        }

        void DriverTerminalClientController_OnShowHasLeftWindow(object sender, EventArgs e)
        {
            if (currentView != null)
                CloseCurrentView();
            TestParams.ArgTrue(currentView == null);
            ShowHasLeft();
        }

        void DriverTerminalClientController_OnShowCompliteWindow(object sender, EventArgs e)
        {
            if (currentView != null)
                CloseCurrentView();
            TestParams.ArgTrue(currentView == null);
            ShowComplitedInfo();
        }

        /// <summary>
        /// Lists the margins in a selector, using each Id as text. The chosen id text is parsed
        /// back and matched by Id, and the first margin with that Id is returned. For example, with
        /// margins 3 and 7, picking 7 returns the margin whose Id is 7. It returns null when the
        /// selector is cancelled, the id is empty or no Id matches.
        /// </summary>
        MarginInfoForManualAdding SelectManualAddedMarginInfo(string caption, List<MarginInfoForManualAdding> margins)
        {
            int selectedIndex = 0;
            using (ISelector selector = DriverTerminalViewsFactory.GetClientView(ViewType.Selector) as ISelector)
            {
                TestParams.ArgNotNull(selector);
                string id = string.Empty;

                List<IdString> all = new List<IdString>();
                foreach (MarginInfoForManualAdding margin in margins)
                    all.Add(new IdString(margin.Id.ToString(), margin.Name));

                // HostForm is passed to the selector as its owner; the selector reports through
                // its return value whether a choice was made, and through id which one.
                if (selector.Select(HostForm, caption, all, out id))
                {
                    if (!string.IsNullOrEmpty(id))
                    {
                        // The id text was produced by margin.Id.ToString() above, so it parses
                        // back to the same number.
                        selectedIndex = int.Parse(id);
                        foreach (MarginInfoForManualAdding margin in margins)
                            if (margin.Id == selectedIndex)
                                return margin;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same selection flow as SelectManualAddedMarginInfo, but over the base margin type; the
        /// controller calls it through SelectManualAddedMarginsInfo.
        /// </summary>
        MarginInfoForManualAddingBase SelectManualAddedMarginsInfo(string caption, List<MarginInfoForManualAddingBase> margins)
        {
            int selectedIndex = 0;
            using (ISelector selector = DriverTerminalViewsFactory.GetClientView(ViewType.Selector) as ISelector)
            {
                TestParams.ArgNotNull(selector);
                string id = string.Empty;

                List<IdString> all = new List<IdString>();
                foreach (MarginInfoForManualAddingBase margin in margins)
                    all.Add(new IdString(margin.Id.ToString(), margin.Name));

                if (selector.Select(HostForm, caption, all, out id))
                {
                    if (!string.IsNullOrEmpty(id))
                    {
                        selectedIndex = int.Parse(id);
                        foreach (MarginInfoForManualAddingBase margin in margins)
                            if (margin.Id == selectedIndex)
                                return margin;
                    }
                }
            }
            return null;
        }

        #endregion DriverTerminalClientController_EventsHandlers

        // данные состояния
        OnOrderStateInfoOnTerminal OnOrderStateInfoOnTerminal { get { return DriverTerminalClientController.OnOrderStateInfo; } }


        /// <summary>
        /// Picks the first screen from the sub-state the order was in when this state began. Only
        /// ShowTookOrder and ShowHasLeft close an existing main view themselves.
        /// </summary>
        public override void ShowMainForm()
        {
            switch (OnOrderStateInfoOnTerminal.OnOrderInitialState)
            {
                case OnOrderSubState.TookOrder:
                    ShowTookOrder();
                    break;
                case OnOrderSubState.HasLeft:
                    ShowHasLeft();
                    break;
                case OnOrderSubState.Waiting:
                    ShowWaiting();
                    break;
                case OnOrderSubState.WithClient:
                    ShowWithClient();
                    break;
                case OnOrderSubState.Complited:
                    ShowComplitedInfo();
                    break;
                case OnOrderSubState.Unknown:
                default:
                    // Unknown and any sub-state not listed stop the presenter with
                    // NotSupportedException, which includes the value in its message.
                    throw new NotSupportedException("Данное под-состояние состояния \"На заказе\" не поддерживается: " + OnOrderStateInfoOnTerminal.OnOrderInitialState);
            }
        }

        /// <summary>
        /// Asserts that a main view exists, so callers check for null first. It does not remove the
        /// view's OnCloseView handler and does not clear compliteInfoView.
        /// </summary>
        public void CloseCurrentView()
        {
            TestParams.ArgNotNull(currentView);
            CloseView(currentView);
            currentView = null;
        }

        /// <summary>
        /// While the paid-wait overlay is open, the main view is kept hidden;
        /// viewCostWait_OnCloseView shows it again once the overlay is gone.
        /// </summary>
        void ShowCurrentView()
        {
            TestParams.ArgNotNull(currentView);
            if (viewCostWait != null)
                return;
            ShowView(currentView);
        }

        /// <summary>
        /// проверка, используется ли минимальная стоимость поездки для расчетов... она все по факту равно используется ) но типо надо
        /// </summary>
        /// <param name="cost">значение стоимости, пример DriverTerminalClientController.TotalCost</param>
        bool UsedMinimalCost(double cost, bool round)
        {
            // True only when the cost equals the minimum and the minimum is non-zero. With a round
            // flag, the cost is compared against the rounded minimum, but the zero check uses the
            // raw MinimalCost. For example, with a minimum of 150, a cost of 150 gives true; with
            // a minimum of 0, a cost of 0 gives false.
            return MathUtils.Equials(cost, round ? DriverTerminalClientController.MinimalCostRounded : DriverTerminalClientController.OnOrderStateInfo.MinimalCost)
                && (!MathUtils.IsZero(DriverTerminalClientController.OnOrderStateInfo.MinimalCost));
        }

        bool UsedMinimalCost()
        {
            // Checks the controller's overall total against the rounded minimum; the taxometer
            // branch instead calls the two-argument form with the taxometer's own total and no
            // rounding.
            return UsedMinimalCost(DriverTerminalClientController.TotalCost, true);
        }

        /// <summary>
        /// формирует информацию для окна с калькуляцией заказа
        /// </summary>
        void BuildOrderPricing(IComplitedOrderView viewOrderPricing)
        {
            // Asserts on the pricingView field, not on the parameter, clears the view and writes
            // the breakdown line by line. There are two main paths: a cost set by hand by the
            // driver, or a computed cost built from components, margins and a total.
            TestParams.ArgNotNull(pricingView);
            viewOrderPricing.ResetContent();
            // With a cost set by hand, no components are listed: just a header, the optional
            // promotion lines and the ИТОГО total from TotalCostEx.
            if (OrderJournal.DriverSetCostManual)
            {
                viewOrderPricing.AddTextLine(string.Format("СТОИМОСТЬ ЗАКАЗА ЗАДАНА ВОДИТЕЛЕМ ВРУЧНУЮ{0}{0}", Environment.NewLine));
                if (DriverTerminalClientController.OnOrderStateInfo.HasWinTripInfo)
                {
                    // The driver's cost and the promotion discount are shown only when the
                    // promotion applies on a successful order; the total line follows in either
                    // case.
                    if (DriverTerminalClientController.OnOrderStateInfo.WinTripApplyOnSuccessOrder)
                    {
                        viewOrderPricing.AddTextLine(string.Format(Environment.NewLine));
                        viewOrderPricing.AddTextLine(string.Format("Стоимость указанная водителем: {0}руб", DriverTerminalClientController.TotalCost));
                        viewOrderPricing.AddTextLine(string.Format("Скидка по акции: {0}руб", DriverTerminalClientController.WinDiscount));
                        viewOrderPricing.AddTextLine(string.Format(Environment.NewLine));
                    }
                    viewOrderPricing.AddTextLine(string.Format("ИТОГО: {0} руб{1}", Convert.ToInt32(DriverTerminalClientController.TotalCostEx), Environment.NewLine));
                    if (!string.IsNullOrEmpty(DriverTerminalClientController.OnOrderStateInfo.WinTripDescription))
                    {
                        viewOrderPricing.AddTextLine(string.Format(Environment.NewLine));
                        viewOrderPricing.AddTextLine(DriverTerminalClientController.OnOrderStateInfo.WinTripDescription);
                    }
                }
                else
                {
                    // The placeholders are swapped compared with the line above ({1} is the
                    // amount, {0} the newline), which gives the same layout.
                    viewOrderPricing.AddTextLine(string.Format("ИТОГО: {1} руб{0}", Environment.NewLine, Convert.ToInt32(DriverTerminalClientController.TotalCostEx)));
                }
            }
            else
            {
                // Taxometer ride: if the taxometer's own total equals the raw minimum, only the
                // minimum line is shown; otherwise one line is written for each non-zero
                // component.
                if (DriverTerminalClientController.IsTaxometer)
                {
                    viewOrderPricing.AddTextLine(string.Format("ПОЕЗДКА ПО ТАКСОМЕТРУ{0}{0}", Environment.NewLine));
                    if (UsedMinimalCost(DriverTerminalClientController.Taxometer.TotalCost, false))
                    {
                        viewOrderPricing.AddTextLine(string.Format("Минималка: {1}{0}", Environment.NewLine, Convert.ToInt32(DriverTerminalClientController.OnOrderStateInfo.MinimalCost)));
                    }
                    else
                    {
                        // Records whether any component line was written, so that a single blank
                        // line separates them from the margins.
                        bool iStop = false;
                        if (!MathUtils.IsZero(OrderJournal.WaitCost))
                        {
                            viewOrderPricing.AddTextLine(string.Format("Ожидание: {1} руб ({2} мин * {3} руб){0}",
                                Environment.NewLine, Convert.ToInt32(OrderJournal.WaitCost), OrderJournal.WaitMinutes,
                                DriverTerminalClientController.OnOrderStateInfo.WaitAlgorithm.Cost));
                            iStop = true;
                        }
                        if (!MathUtils.IsZero(OrderJournal.TaxometerDistance))
                        {
                            // Chargeable kilometres are the full distance minus the included
                            // kilometres, and negative results are clamped to zero. For example,
                            // with 12.4 km in total, 3 included, PriceKm 20 per 1 km and a
                            // DistanceCost of 188 read from the taxometer, an InFact taxometer
                            // prints "Пробег: 188 руб (3 + 9.4 км * 20/1)".
                            double iKm = (DriverTerminalClientController.Taxometer.GetFullDistance() - DriverTerminalClientController.Taxometer.IncludedIntervalKm);
                            viewOrderPricing.AddTextLine(string.Format("Пробег: {1} руб ({4}{2} км * {3}/{5}){0}",
                               Environment.NewLine, Convert.ToInt32(DriverTerminalClientController.Taxometer.DistanceCost),
                               DriverTerminalClientController.Taxometer.CalcType == TaxometerCalcType.InFact ? MathUtils.GetPositiveDoubleOrZero(iKm) : MathUtils.GetPositiveIntOrZero(iKm),
                               DriverTerminalClientController.Taxometer.PriceKm,
                               DriverTerminalClientController.Taxometer.IncludedIntervalKm > 0 ? DriverTerminalClientController.Taxometer.IncludedIntervalKm + " + " : "",
                               DriverTerminalClientController.Taxometer.ForEachKm
                               ));
                            iStop = true;
                        }
                        if (!MathUtils.IsZero(OrderJournal.TaxometerTimeSec))
                        {
                            double iMin = (DriverTerminalClientController.Taxometer.GetFullTime() - DriverTerminalClientController.Taxometer.IncludedIntervalMinutes);
                            // The ":0.#" format is appended to {2} only for InFact, so fractional
                            // minutes print with up to one decimal (12.5 as 12.5, 12 as 12); other
                            // calc types get a clamped integer.
                            viewOrderPricing.AddTextLine(string.Format("Пробки: {1} руб ({4}{2"
                                + (DriverTerminalClientController.Taxometer.CalcType == TaxometerCalcType.InFact ? ":0.#" : "")
                                + "} мин * {3}/{5}){0}",
                               Environment.NewLine, Convert.ToInt32(DriverTerminalClientController.Taxometer.TimeCost),
                               DriverTerminalClientController.Taxometer.CalcType == TaxometerCalcType.InFact ? MathUtils.GetPositiveDoubleOrZero(iMin) : MathUtils.GetPositiveIntOrZero(iMin),
                               DriverTerminalClientController.Taxometer.PriceMinutes,
                               DriverTerminalClientController.Taxometer.IncludedIntervalMinutes > 0 ? DriverTerminalClientController.Taxometer.IncludedIntervalMinutes + " + " : "",
                               DriverTerminalClientController.Taxometer.ForEachMinute
                               ));
                            iStop = true;
                        }

                        // Idle time is printed as whole minutes rounded by Convert.ToInt32, next
                        // to the taxometer's idle cost and price.
                        if (!MathUtils.IsZero(DriverTerminalClientController.Taxometer.IdleEx))
                        {
                            viewOrderPricing.AddTextLine(string.Format("Простой: {1} руб ({2} мин * {3} руб){0}",
                               Environment.NewLine, Convert.ToInt32(DriverTerminalClientController.Taxometer.IdleCost),
                               Convert.ToInt32(DriverTerminalClientController.Taxometer.IdleEx),
                               DriverTerminalClientController.Taxometer.IdlePrice));
                            iStop = true;
                        }

                        if (iStop)
                        {
                            // string.Format with the newline as the format string just returns the
                            // newline; the extra argument is unused.
                            viewOrderPricing.AddTextLine(string.Format(Environment.NewLine, string.Empty));
                        }
                    }
                }
                else if (UsedMinimalCost())
                {
                    viewOrderPricing.AddTextLine(string.Format("Минималка: {1}{0}", Environment.NewLine, Convert.ToInt32(DriverTerminalClientController.OnOrderStateInfo.MinimalCost)));
                }
                else
                {
                    if (!MathUtils.IsZero(OrderJournal.WaitCost))
                    {
                        viewOrderPricing.AddTextLine(string.Format("Ожидание: {1} руб ({2} мин * {3} руб){0}",
                           Environment.NewLine, Convert.ToInt32(OrderJournal.WaitCost), OrderJournal.WaitMinutes,
                           DriverTerminalClientController.OnOrderStateInfo.WaitAlgorithm.Cost
                           ));
                    }

                    // Idle here comes from the controller's own counters, with IdleMinutes as a
                    // TimeSpan whose TotalMinutes is rounded to an integer.
                    if (!MathUtils.IsZero(DriverTerminalClientController.IdleCost))
                    {
                        viewOrderPricing.AddTextLine(string.Format("Простой: {1} руб ({2} мин * {3} руб){0}",
                           Environment.NewLine, Convert.ToInt32(DriverTerminalClientController.IdleCost),
                           Convert.ToInt32(DriverTerminalClientController.IdleMinutes.TotalMinutes),
                           DriverTerminalClientController.OnOrderStateInfo.IdleAlgorithm.Cost
                           ));
                    }
                }

                // Set when any margin added by the driver is printed, so the "(*)" footnote is
                // added at the end.
                bool bExistsAdded = false;
                // At the minimum cost, no margins or discount are listed. The fixed margins are
                // also left out when the taxometer total equals the raw minimum, while margins
                // added by hand still show in that case.
                if (!UsedMinimalCost())
                {
                    if (!DriverTerminalClientController.IsTaxometer || !UsedMinimalCost(DriverTerminalClientController.Taxometer.TotalCost, false))
                    {
                        // FixMargins may be null, in which case the fixed margin lines are
                        // skipped.
                        if (DriverTerminalClientController.OnOrderStateInfo.FixMargins != null)
                            foreach (MarginInfo margin in DriverTerminalClientController.OnOrderStateInfo.FixMargins)
                            {
                                viewOrderPricing.AddTextLine(string.Format("{1}: {2} руб{0}", Environment.NewLine, margin.Name, Convert.ToInt32(margin.Cost)));
                            }
                    }

                    // Base, extra and discount margins are printed with the "(*)" mark the
                    // footnote explains.
                    foreach (MarginInfoForManualAddingBase margin in DriverTerminalClientController.BaseMargins)
                    {
                        viewOrderPricing.AddTextLine(string.Format("(*) {1}: {2} руб{0}", Environment.NewLine, margin.Name, Convert.ToInt32(margin.Cost)));
                        bExistsAdded = true;
                    }

                    foreach (MarginInfoForManualAddingBase margin in DriverTerminalClientController.ExtraMargins)
                    {
                        viewOrderPricing.AddTextLine(string.Format("(*) {1}: {2} руб{0}", Environment.NewLine, margin.Name, Convert.ToInt32(margin.Cost)));
                        bExistsAdded = true;
                    }

                    foreach (MarginInfoForManualAddingBase margin in DriverTerminalClientController.DiscountMargins)
                    {
                        viewOrderPricing.AddTextLine(string.Format("(*) {1}: {2} руб{0}", Environment.NewLine, margin.Name, Convert.ToInt32(margin.Cost)));
                        bExistsAdded = true;
                    }

                    // The discount unit is "руб" for an absolute value and "%" otherwise; this
                    // line uses "\n" rather than Environment.NewLine.
                    if (DriverTerminalClientController.OnOrderStateInfo.ExistsDiscountInfo)
                    {
                        viewOrderPricing.AddTextLine(string.Format("\nСкидка: {0}{1} ({2})\n\n", DriverTerminalClientController.OnOrderStateInfo.DiscountValue,
                            DriverTerminalClientController.OnOrderStateInfo.DiscountType == TaxiExchangeTypes.Pricing.TypeDelta.AbsoluteValue ? "руб" : "%",
                            DriverTerminalClientController.OnOrderStateInfo.DiscountDescription));
                    }
                }
                viewOrderPricing.AddTextLine(string.Format(Environment.NewLine));

                // With promotion info, the total comes from TotalCostEx and the promotion
                // description follows it; without it, the total is the plain TotalCost.
                if (DriverTerminalClientController.OnOrderStateInfo.HasWinTripInfo)
                {
                    if (DriverTerminalClientController.OnOrderStateInfo.WinTripApplyOnSuccessOrder && OrderJournal.DriverSetCostManual)
                    {
                        viewOrderPricing.AddTextLine(string.Format(Environment.NewLine));
                        viewOrderPricing.AddTextLine(string.Format("Стоимость заказа: {0}руб", DriverTerminalClientController.TotalCost));
                        viewOrderPricing.AddTextLine(string.Format("Скидка по акции: {0}руб", DriverTerminalClientController.WinDiscount));
                        viewOrderPricing.AddTextLine(string.Format(Environment.NewLine));
                    }
                    viewOrderPricing.AddTextLine(string.Format("ИТОГО: {1}руб{0}", Environment.NewLine, Convert.ToInt32(DriverTerminalClientController.TotalCostEx)));
                    if (!string.IsNullOrEmpty(DriverTerminalClientController.OnOrderStateInfo.WinTripDescription))
                    {
                        viewOrderPricing.AddTextLine(string.Format(Environment.NewLine));
                        viewOrderPricing.AddTextLine(DriverTerminalClientController.OnOrderStateInfo.WinTripDescription);
                    }
                }
                else
                {
                    viewOrderPricing.AddTextLine(string.Format("ИТОГО: {1} руб{0}", Environment.NewLine, Convert.ToInt32(DriverTerminalClientController.TotalCost)));
                }

                // The footnote is written only if at least one "(*)" line was printed above.
                if (bExistsAdded)
                {
                    viewOrderPricing.AddTextLine(Environment.NewLine);
                    viewOrderPricing.AddTextLine("(*) - добавленно водителем");
                }
            }
        }

        /// <summary>
        /// формирует информацию для окна с общей информацией по оконченному заказу
        /// </summary>
        void BuildOrderCompliteInfo(ICompliteOrderInfoView compliteInfoView)
        {
            // Writes to the parameter, which hides the field of the same name, and clears the view
            // before adding lines, so repeated rebuilds do not stack up.
            compliteInfoView.ResetContent();
            // A discount is shown only if discount info exists and its value is non-zero. For
            // example, TotalCost 500 and DiscountValue 50 print "ПОЕЗДКА: 450 руб" and "СКИДКА: 50
            // руб".
            if (DriverTerminalClientController.OnOrderStateInfo.DiscountInfo != null && !MathUtils.IsZero(DriverTerminalClientController.DiscountValue))
            {
                compliteInfoView.AddTextLine(string.Format("ПОЕЗДКА: {0} руб", Convert.ToInt32(DriverTerminalClientController.TotalCost - DriverTerminalClientController.DiscountValue)));
                compliteInfoView.AddTextLine(string.Format("СКИДКА: {0} руб", Convert.ToInt32(DriverTerminalClientController.DiscountValue)));
                compliteInfoView.AddTextLine("ИТОГО С ВАС (руб): ");
            }
            else
            {
                compliteInfoView.AddTextLine("С ВАС (руб): ");
            }
            // The large amount always comes from TotalCostEx, whichever label was written above
            // it.
            compliteInfoView.AddIndicatorLine(Convert.ToInt32(DriverTerminalClientController.TotalCostEx));

            // Joins the non-zero taxometer quantities with " + ". For example, 12.4 km, no time
            // and 3 idle minutes give "12км + 3мин простой".
            if (DriverTerminalClientController.IsTaxometer)
            {
                string settings = string.Empty;
                if (!MathUtils.IsZero(DriverTerminalClientController.Taxometer.GetFullDistance()))
                {
                    settings = string.Format("{0}км", Convert.ToInt32(DriverTerminalClientController.Taxometer.GetFullDistance()));
                }
                if (!MathUtils.IsZero(DriverTerminalClientController.Taxometer.GetFullTime()))
                {
                    if (!string.IsNullOrEmpty(settings)) settings = String.Format("{0} + ", settings);
                    settings += String.Format("{0}мин", Convert.ToInt32(DriverTerminalClientController.Taxometer.GetFullTime()));
                }
                if (!MathUtils.IsZero(DriverTerminalClientController.Taxometer.IdleEx))
                {
                    if (!string.IsNullOrEmpty(settings)) settings = String.Format("{0} + ", settings);
                    settings += String.Format("{0}мин простой", Convert.ToInt32(DriverTerminalClientController.Taxometer.IdleEx));
                }
                if (!string.IsNullOrEmpty(settings))
                {
                    compliteInfoView.AddTextLine(settings);
                }
            }

            // The promotion discount line needs both the promotion to apply on success and a cost
            // set by hand; the description is shown whenever it is not empty.
            if (DriverTerminalClientController.OnOrderStateInfo.HasWinTripInfo)
            {
                compliteInfoView.AddTextLine(Environment.NewLine);
                if (DriverTerminalClientController.OnOrderStateInfo.WinTripApplyOnSuccessOrder && OrderJournal.DriverSetCostManual)
                {
                    compliteInfoView.AddTextLine(String.Concat("Скидка по призовой поездке: ", Convert.ToInt32(DriverTerminalClientController.WinDiscount), " руб"));
                }
                if (!string.IsNullOrEmpty(DriverTerminalClientController.OnOrderStateInfo.WinTripDescription))
                {
                    compliteInfoView.AddTextLine(DriverTerminalClientController.OnOrderStateInfo.WinTripDescription);
                }
            }
            compliteInfoView.AddTextLine(Environment.NewLine);
            compliteInfoView.AddTextLine("Спасибо за поездку!");

        }

        /// <summary>
        /// грузим список команд для кнопки "Дальше" на разных этапах выполнения заказов
        /// </summary>
        private List<TerminalCommandCodes> GetDefaultLeftCommand(OnOrderSubState subState, TerminalCommandCodes defaultLeftCommand)
        {
            // Maps the sub-state to the server option that may name a preferred default button;
            // sub-states not in the switch keep Unknown and get only the default.
            TerminalOptionsFromServer signaledOption = TerminalOptionsFromServer.Unknown;
            switch (subState)
            {
                case OnOrderSubState.TookOrder:
                    signaledOption = TerminalOptionsFromServer.DefaultButton_TakeOrder;
                    break;
                case OnOrderSubState.HasLeft:
                    signaledOption = TerminalOptionsFromServer.DefaultButton_HasLeft;
                    break;
                case OnOrderSubState.Waiting:
                    signaledOption = TerminalOptionsFromServer.DefaultButton_Rode;
                    break;
                case OnOrderSubState.WithClient:
                    signaledOption = TerminalOptionsFromServer.DefaultButton_WithClient;
                    break;
                case OnOrderSubState.Complited:
                    signaledOption = TerminalOptionsFromServer.DefaultButton_Finish;
                    break;
            }
            // If the server sent an option for this sub-state naming a different command, that
            // command goes first and the given default second. For example, for Complited the
            // default is CMD_IFree. The stored option must unbox as short, or the cast throws
            // InvalidCastException.
            if (signaledOption != TerminalOptionsFromServer.Unknown
                && SessionParams.OptionsFromServer.ContainsKey(signaledOption) && !((short)SessionParams.OptionsFromServer[signaledOption]).Equals((short)defaultLeftCommand))
            {
                List<TerminalCommandCodes> leftItems = new List<TerminalCommandCodes>();
                leftItems.Add((TerminalCommandCodes)((short)SessionParams.OptionsFromServer[signaledOption]));
                leftItems.Add(defaultLeftCommand);
                return leftItems;
            }
            else
            {
                // No option, or an option equal to the default, gives a list with only the default
                // command.
                List<TerminalCommandCodes> leftItems = new List<TerminalCommandCodes>();
                leftItems.Add(defaultLeftCommand);
                return leftItems;
            }
        }

        void ShowComplitedInfo()
        {
            // The completion view becomes both the main view and the compliteInfoView, so the
            // margin handler can reach it; any earlier main view must be closed by the caller.
            currentView = compliteInfoView = DriverTerminalViewsFactory.GetClientView(ViewType.Order_CompliteInfo) as ICompliteOrderInfoView;

            ICompliteOrderInfoView ciview = currentView as ICompliteOrderInfoView;
            List<TerminalCommandCodes> defaultLeftItems = GetDefaultLeftCommand(OnOrderSubState.Complited, TerminalCommandCodes.CMD_IFree);
            List<TerminalCommandCodes> defaultRightItems = new List<TerminalCommandCodes>();
            defaultRightItems.Add(TerminalCommandCodes.CMD_Alert);
            defaultRightItems.Add(TerminalCommandCodes.CMD_NOT_PAID);
            defaultRightItems.Add(TerminalCommandCodes.CMD_Pause);
            defaultRightItems.Add(TerminalCommandCodes.CMD_Connected);
            // Commands that depend on a condition add 0 when the condition fails, so each command
            // keeps the same place in the list.
            defaultRightItems.Add(SessionParams.MarginsForManualAdding != null && SessionParams.MarginsForManualAdding.Count > 0 ? TerminalCommandCodes.CMD_AddMargins : 0);
            defaultRightItems.Add(OrderJournal.ManualAddedMargins != null && OrderJournal.ManualAddedMargins.Count > 0 ? TerminalCommandCodes.CMD_RemoveMargins : 0);
            defaultRightItems.Add(DriverTerminalClientController.OnOrderStateInfo.CanDriverSetCost ? TerminalCommandCodes.SPECIAL_COMMAND_SET_MANUAL_COST : 0);
            defaultRightItems.Add(TerminalCommandCodes.CMD_Pricing);
            defaultRightItems.Add(TerminalCommandCodes.CMD_ASK_CALL);
            // Command parameters are set before the content is built, and the view is shown last,
            // after both are in place.
            ciview.SetCompliteInfoOrderParams(new CompliteOrderInfoViewDescriptor(defaultLeftItems, defaultRightItems, null));
            BuildOrderCompliteInfo(compliteInfoView);
            ShowCurrentView();
        }

        protected void ShowPricing()
        {
            // Opens the breakdown over the main view; currentView is left as it is, so closing
            // this window returns to it.
            pricingView = DriverTerminalViewsFactory.GetClientView(ViewType.Order_Complited) as IComplitedOrderView;
            TestParams.ArgNotNull(pricingView);

            if (SessionParams.OptionsFromServer.ContainsKey(TerminalOptionsFromServer.ManualMargins))
            {
                List<MarginInfoForManualAdding> margins = (List<MarginInfoForManualAdding>)SessionParams.OptionsFromServer[TerminalOptionsFromServer.ManualMargins];
            }
            // The only left command closes the window; the right commands add or remove margins,
            // with 0 added when a command is unavailable.
            List<TerminalCommandCodes> defaultLeftItems = new List<TerminalCommandCodes>();
            defaultLeftItems.Add(TerminalCommandCodes.SPECIAL_COMMAND_CLOSE);
            List<TerminalCommandCodes> defaultRightItems = new List<TerminalCommandCodes>();
            defaultRightItems.Add(SessionParams.MarginsForManualAdding != null && SessionParams.MarginsForManualAdding.Count > 0 ? TerminalCommandCodes.CMD_AddMargins : 0);
            defaultRightItems.Add(OrderJournal.ManualAddedMargins != null && OrderJournal.ManualAddedMargins.Count > 0 ? TerminalCommandCodes.CMD_RemoveMargins : 0);
            pricingView.SetComplitedOrderParams(new ComplitedOrderViewDescriptor(defaultLeftItems, defaultRightItems, null));
            BuildOrderPricing(pricingView);
            // The close handler releases the window and clears the pricingView field, which stops
            // further rebuilds on price changes.
            pricingView.OnCloseView += new EventHandler(pricingView_OnCloseView);
            ShowView(pricingView);
        }

        /// <summary>
        /// The null check makes a second close event harmless. The "-=" with a new delegate still
        /// removes the handler, because delegates with the same target and method compare equal.
        /// </summary>
        void pricingView_OnCloseView(object sender, EventArgs e)
        {
            if (pricingView != null)
            {
                CloseView(pricingView);
                pricingView.OnCloseView -= new EventHandler(pricingView_OnCloseView);
                pricingView = null;
            }
        }

        /// <summary>
        /// формируем окно для состояния "Приял заказ"
        /// </summary>
        protected void ShowTookOrder()
        {
            // Replaces any main view with arrival timers for the "order taken" step.
            if (currentView != null)
            {
                CloseCurrentView();
            }
            TestParams.ArgTrue(currentView == null);
            currentView = DriverTerminalViewsFactory.GetClientView(ViewType.Indicators) as IIndicatorsClientView;
            TestParams.ArgNotNull(currentView);
            // The arrival time shows the hour without padding and two-digit minutes, for example
            // "\nПодача на 9:05".
            string dispatcherCall = "\nПодача на " + GetTimeString(OnOrderStateInfoOnTerminal.ArriveTime);
            TimeSpan arriveDelta = DriverTerminalClientController.ArriveDelta;
            List<TerminalCounterItemInfo> items = new List<TerminalCounterItemInfo>();
            // Before arrival, a countdown (5 minutes gives 300000 ms) hides itself at zero and
            // starts indicator 1, the position of the disabled "late" timer that counts up from 1.
            // If the arrival time has passed, only the late timer is shown, starting from the
            // overdue time (2 minutes late gives 120000).
            if (arriveDelta.TotalMilliseconds > 0)
            {
                List<ZeroAction> acts = new List<ZeroAction>();
                acts.Add(new ZeroAction(ZeroActionType.StartAnotherIndicator, 1));
                acts.Add(new ZeroAction(ZeroActionType.Hide));
                TerminalCounterItemInfo timer = new TerminalCounterItemInfo("До подачи осталось",
                    Convert.ToInt64(arriveDelta.TotalMilliseconds), dispatcherCall,
                    IndicatorInitialStateType.Active, acts);
                timer.Type = TerminalCounterItemInfoType.Timer;
                timer.DeltaType = IndicatorDeltaType.Desc;
                timer.IndicatorSignalType = IndicatorSignalType.Normal;
                items.Add(timer);

                TerminalCounterItemInfo passedTimer = new TerminalCounterItemInfo("ВЫ ОПАЗДЫВАЕТЕ", 1, dispatcherCall,
                    IndicatorInitialStateType.Disabled);
                passedTimer.Type = TerminalCounterItemInfoType.Timer;
                passedTimer.DeltaType = IndicatorDeltaType.Inc;
                passedTimer.IndicatorSignalType = IndicatorSignalType.Signal;
                items.Add(passedTimer);
            }
            else
            {
                TerminalCounterItemInfo timer = new TerminalCounterItemInfo("ВЫ ОПАЗДЫВАЕТЕ",
                    Convert.ToInt64(Math.Abs(arriveDelta.TotalMilliseconds)), dispatcherCall,
                    IndicatorInitialStateType.Active);
                timer.Type = TerminalCounterItemInfoType.Timer;
                timer.DeltaType = IndicatorDeltaType.Inc;
                timer.IndicatorSignalType = IndicatorSignalType.Signal;
                items.Add(timer);
            }
            // The left button defaults to CMD_Order_HasLeft unless the server names another
            // command for this step.
            IndicatorsViewDescriptor viewDescriptor = new IndicatorsViewDescriptor("На заказе", items,
                GetDefaultLeftCommand(OnOrderSubState.TookOrder, TerminalCommandCodes.CMD_Order_HasLeft),
                new List<TerminalCommandCodes>(new TerminalCommandCodes[] { 
                        TerminalCommandCodes.CMD_Alert, TerminalCommandCodes.CMD_GET_ORDER_DESCRIPTION,
                        TerminalCommandCodes.CMD_LATE, TerminalCommandCodes.CMD_DISMISS_ORDER,
                        TerminalCommandCodes.CMD_BOOKING, TerminalCommandCodes.CMD_My_Booking, TerminalCommandCodes.CMD_AskCallToClient,TerminalCommandCodes.CMD_ASK_CALL,TerminalCommandCodes.SPECIAL_COMMAND_SEND_MSG}), null);

            (currentView as IIndicatorsClientView).SetIndicatorsParams(viewDescriptor);
            // Closing the view from the UI goes through CloseCurrentView, which clears
            // currentView.
            currentView.OnCloseView += new EventHandler(currentView_OnCloseView);
            ShowCurrentView();
        }

        /// <summary>
        /// Same timers as ShowTookOrder, but captioned "Выехал", with CMD_Order_Rode as the default
        /// next step and CMD_Order_WithClient added to the right commands.
        /// </summary>
        protected void ShowHasLeft()
        {
            if (currentView != null)
            {
                CloseCurrentView();
            }
            TestParams.ArgTrue(currentView == null);
            currentView = DriverTerminalViewsFactory.GetClientView(ViewType.Indicators) as IIndicatorsClientView;
            TestParams.ArgNotNull(currentView);
            string dispatcherCall = "\nПодача на " + GetTimeString(OnOrderStateInfoOnTerminal.ArriveTime);
            TimeSpan arriveDelta = DriverTerminalClientController.ArriveDelta;
            List<TerminalCounterItemInfo> items = new List<TerminalCounterItemInfo>();
            if (arriveDelta.TotalMilliseconds > 0)
            {
                List<ZeroAction> acts = new List<ZeroAction>();
                acts.Add(new ZeroAction(ZeroActionType.StartAnotherIndicator, 1));
                acts.Add(new ZeroAction(ZeroActionType.Hide));
                TerminalCounterItemInfo timer = new TerminalCounterItemInfo("До подачи осталось",
                    Convert.ToInt64(arriveDelta.TotalMilliseconds), dispatcherCall,
                    IndicatorInitialStateType.Active, acts);
                timer.Type = TerminalCounterItemInfoType.Timer;
                timer.DeltaType = IndicatorDeltaType.Desc;
                timer.IndicatorSignalType = IndicatorSignalType.Normal;
                items.Add(timer);

                TerminalCounterItemInfo passedTimer = new TerminalCounterItemInfo("ВЫ ОПАЗДЫВАЕТЕ", 1, dispatcherCall,
                    IndicatorInitialStateType.Disabled);
                passedTimer.Type = TerminalCounterItemInfoType.Timer;
                passedTimer.DeltaType = IndicatorDeltaType.Inc;
                passedTimer.IndicatorSignalType = IndicatorSignalType.Signal;
                items.Add(passedTimer);
            }
            else
            {
                TerminalCounterItemInfo timer = new TerminalCounterItemInfo("ВЫ ОПАЗДЫВАЕТЕ",
                    Convert.ToInt64(Math.Abs(arriveDelta.TotalMilliseconds)), dispatcherCall,
                    IndicatorInitialStateType.Active);
                timer.Type = TerminalCounterItemInfoType.Timer;
                timer.DeltaType = IndicatorDeltaType.Inc;
                timer.IndicatorSignalType = IndicatorSignalType.Signal;
                items.Add(timer);
            }
            IndicatorsViewDescriptor viewDescriptor = new IndicatorsViewDescriptor("Выехал", items,
                GetDefaultLeftCommand(OnOrderSubState.HasLeft, TerminalCommandCodes.CMD_Order_Rode),
                new List<TerminalCommandCodes>(new TerminalCommandCodes[] { TerminalCommandCodes.CMD_Alert, 
                    TerminalCommandCodes.CMD_GET_ORDER_DESCRIPTION, TerminalCommandCodes.CMD_LATE, TerminalCommandCodes.CMD_DISMISS_ORDER,
                    TerminalCommandCodes.CMD_BOOKING, TerminalCommandCodes.CMD_My_Booking, TerminalCommandCodes.CMD_AskCallToClient,TerminalCommandCodes.CMD_ASK_CALL
                    , TerminalCommandCodes.CMD_Order_WithClient,TerminalCommandCodes.SPECIAL_COMMAND_SEND_MSG}), null);

            (currentView as IIndicatorsClientView).SetIndicatorsParams(viewDescriptor);
            currentView.OnCloseView += new EventHandler(currentView_OnCloseView);
            ShowCurrentView();
        }

        string GetTimeString(DateTime date)
        {
            // For example, 9:05 gives "9:05" and 14:30 gives "14:30"; the date and seconds are
            // left out.
            return string.Format("{0}:{1:00}", date.Hour, date.Minute);
        }

        bool HasActiveWaitRule()
        {
            // A wait rule counts as active when a wait algorithm exists and either its threshold
            // cost or its per-unit cost is non-zero.
            return OnOrderStateInfoOnTerminal.WaitAlgorithm != null
                && (!MathUtils.IsZero(OnOrderStateInfoOnTerminal.WaitAlgorithm.ThresholdCost) || !MathUtils.IsZero(OnOrderStateInfoOnTerminal.WaitAlgorithm.Cost));
        }

        private void ShowPreWaiting()
        {
            // A plain "waiting for the client" message with no timers. SignalOnDisconnect is
            // turned on for it, and the caller has already closed the previous main view.
            ICustomMessageClientView view = DriverTerminalViewsFactory.GetClientView(ViewType.CustomizingMessage) as ICustomMessageClientView;
            currentView = view;
            TestParams.ArgNotNull(currentView);

            view.SetCustomMessageParams(
                new CustomizingMessageViewDescriptor("Ожидание", "Ожидание клиента",
                GetDefaultLeftCommand(OnOrderSubState.Waiting, TerminalCommandCodes.CMD_Order_WithClient),
                new List<TerminalCommandCodes>(new TerminalCommandCodes[] { TerminalCommandCodes.CMD_Alert, 
                    TerminalCommandCodes.CMD_GET_ORDER_DESCRIPTION, TerminalCommandCodes.CMD_DISMISS_ORDER,
                    TerminalCommandCodes.CMD_BOOKING, TerminalCommandCodes.CMD_My_Booking, TerminalCommandCodes.CMD_ASK_CALL,TerminalCommandCodes.SPECIAL_COMMAND_SEND_MSG,TerminalCommandCodes.CMD_AskCallToClient }), null, TerminalState.Unknown)
                { SignalOnDisconnect = true }
                );
            currentView.OnCloseView += new EventHandler(currentView_OnCloseView);
            ShowCurrentView();
        }

        private void ShowWaiting()
        {
            // Does not close a previous main view; the callers do that first. dispatcherCall is
            // empty, so the timers carry no arrival line.
            currentView = DriverTerminalViewsFactory.GetClientView(ViewType.Indicators) as IIndicatorsClientView;
            TestParams.ArgNotNull(currentView);
            string dispatcherCall = string.Empty;
            TimeSpan arriveDelta = DriverTerminalClientController.ArriveDelta;
            List<TerminalCounterItemInfo> items = new List<TerminalCounterItemInfo>();

            // Free and paid wait timers are shown when a wait rule is active and either the order
            // has no set time or the driver is not late; otherwise a single "ОЖИДАНИЕ" timer
            // counts up from 1.
            if ((!OnOrderStateInfoOnTerminal.SpecifiedTimeOrder && HasActiveWaitRule())
                || (HasActiveWaitRule() && !DriverTerminalClientController.IsDriverLate(arriveDelta)))
            {
                List<ZeroAction> acts = new List<ZeroAction>();
                // Early arrival chains three timers: the countdown to arrival starts indicator 1,
                // the free-wait countdown; that one starts indicator 2, the paid-wait timer
                // counting up. Positions 1 and 2 are the order in which the items are added.
                if (arriveDelta.TotalMilliseconds > 0)
                {
                    acts.Add(new ZeroAction(ZeroActionType.StartAnotherIndicator, 1));
                    acts.Add(new ZeroAction(ZeroActionType.Hide));
                    TerminalCounterItemInfo timer = new TerminalCounterItemInfo("До подачи осталось",
                                                            Convert.ToInt64(arriveDelta.TotalMilliseconds), dispatcherCall,
                                                            IndicatorInitialStateType.Active, acts);
                    timer.Type = TerminalCounterItemInfoType.Timer;
                    timer.DeltaType = IndicatorDeltaType.Desc;
                    timer.IndicatorSignalType = IndicatorSignalType.Normal;
                    items.Add(timer);

                    acts = new List<ZeroAction>();

                    acts.Add(new ZeroAction(ZeroActionType.StartAnotherIndicator, 2));
                    acts.Add(new ZeroAction(ZeroActionType.Hide));

                    timer = new TerminalCounterItemInfo("Бесплатное ожидание", OnOrderStateInfoOnTerminal.FreeWaitTimeInMillisec, dispatcherCall,
                                                                                                    IndicatorInitialStateType.Disabled, acts);
                    timer.Type = TerminalCounterItemInfoType.Timer;
                    timer.DeltaType = IndicatorDeltaType.Desc;
                    timer.IndicatorSignalType = IndicatorSignalType.Normal;
                    items.Add(timer);

                    TerminalCounterItemInfo passedTimer = new TerminalCounterItemInfo("ПЛАТНОЕ ОЖИДАНИЕ", 1, dispatcherCall,
                                                                                                                    IndicatorInitialStateType.Disabled);
                    passedTimer.Type = TerminalCounterItemInfoType.Timer;
                    passedTimer.DeltaType = IndicatorDeltaType.Inc;
                    passedTimer.IndicatorSignalType = IndicatorSignalType.Signal;
                    items.Add(passedTimer);
                }
                else
                {
                    // True when the arrival time and the free wait are both used up. With arrival
                    // 3 minutes ago and 10 free minutes, the sum is 420000 ms, so the free timer
                    // runs for 420000. With arrival 15 minutes ago, the sum is -300000, so paid
                    // waiting starts active at 300000.
                    bool configIsPositive = arriveDelta.TotalMilliseconds + OnOrderStateInfoOnTerminal.FreeWaitTimeInMillisec < 0;
                    if (!configIsPositive)
                    {
                        // Here the free timer is at position 0 and the paid timer at position 1,
                        // so starting indicator 1 hands over to paid waiting.
                        acts.Add(new ZeroAction(ZeroActionType.StartAnotherIndicator, 1));
                        acts.Add(new ZeroAction(ZeroActionType.Hide));
                        TerminalCounterItemInfo timer = new TerminalCounterItemInfo("Бесплатное ожидание",
                                                                Convert.ToInt64((arriveDelta.TotalMilliseconds + OnOrderStateInfoOnTerminal.FreeWaitTimeInMillisec > 0)
                                                                    ? (arriveDelta.TotalMilliseconds + OnOrderStateInfoOnTerminal.FreeWaitTimeInMillisec) : 1), dispatcherCall,
                                                                IndicatorInitialStateType.Active, acts);
                        timer.Type = TerminalCounterItemInfoType.Timer;
                        timer.DeltaType = IndicatorDeltaType.Desc;
                        timer.IndicatorSignalType = IndicatorSignalType.Normal;
                        items.Add(timer);
                    }
                    // If the sum is exactly 0, no timer is active: the free timer starts at 1 and
                    // the paid timer starts disabled at 0.
                    TerminalCounterItemInfo passedTimer = new TerminalCounterItemInfo("ПЛАТНОЕ ОЖИДАНИЕ",
                                                                    Convert.ToInt64((arriveDelta.TotalMilliseconds + OnOrderStateInfoOnTerminal.FreeWaitTimeInMillisec > 0)
                                                                        ? 1 : Math.Abs(arriveDelta.TotalMilliseconds + OnOrderStateInfoOnTerminal.FreeWaitTimeInMillisec)), dispatcherCall,
                                                                    configIsPositive ? IndicatorInitialStateType.Active : IndicatorInitialStateType.Disabled);
                    passedTimer.Type = TerminalCounterItemInfoType.Timer;
                    passedTimer.DeltaType = IndicatorDeltaType.Inc;
                    passedTimer.IndicatorSignalType = IndicatorSignalType.Signal;
                    items.Add(passedTimer);
                }
            }
            else
            {
                TerminalCounterItemInfo timer = new TerminalCounterItemInfo("ОЖИДАНИЕ",
                    1, dispatcherCall,
                    IndicatorInitialStateType.Active);
                timer.Type = TerminalCounterItemInfoType.Timer;
                timer.DeltaType = IndicatorDeltaType.Inc;
                timer.IndicatorSignalType = IndicatorSignalType.Signal;
                items.Add(timer);
            }

            // The left button defaults to CMD_Order_WithClient, as in ShowPreWaiting, unless the
            // server names another command for waiting.
            IndicatorsViewDescriptor viewDescriptor = new IndicatorsViewDescriptor("Ожидание", items,
                GetDefaultLeftCommand(OnOrderSubState.Waiting, TerminalCommandCodes.CMD_Order_WithClient),
                new List<TerminalCommandCodes>(new TerminalCommandCodes[] { TerminalCommandCodes.CMD_Alert, 
                    TerminalCommandCodes.CMD_GET_ORDER_DESCRIPTION, TerminalCommandCodes.CMD_DISMISS_ORDER, TerminalCommandCodes.CMD_BOOKING,TerminalCommandCodes.CMD_My_Booking
                    , TerminalCommandCodes.CMD_ASK_CALL,TerminalCommandCodes.SPECIAL_COMMAND_SEND_MSG,TerminalCommandCodes.CMD_AskCallToClient }), null);

            (currentView as IIndicatorsClientView).SetIndicatorsParams(viewDescriptor);
            currentView.OnCloseView += new EventHandler(currentView_OnCloseView);
            ShowCurrentView();
        }

        void ShowWithClient()
        {
            // The controller picks the Message or Taxometer variant and may return a warning,
            // which is shown after the view opens.
            string message = string.Empty;
            ShowWithClientView(DriverTerminalClientController.GetWithClientViewType(out message));
            if (!string.IsNullOrEmpty(message))
                ShowWarning(message);
        }

        private void ShowWithClientView(WithClientViewType viewType)
        {
            // Fills currentView with the chosen variant without closing a previous one, so callers
            // must close it first; Unknown or any other value throws NotSupportedException.
            switch (viewType)
            {
                case WithClientViewType.Message:
                    // The order description is the message text, and later description changes
                    // update it through DriverTerminalClientController_OnChangedOrderDescription.
                    currentView = DriverTerminalViewsFactory.GetClientView(ViewType.CustomizingMessage) as ICustomMessageClientView;
                    TestParams.ArgNotNull(currentView);
                    (currentView as ICustomMessageClientView).SetCustomMessageParams(
                        new CustomizingMessageViewDescriptor("Выполнение заказа", OnOrderStateInfoOnTerminal.Description,
                        GetDefaultLeftCommand(OnOrderSubState.WithClient, TerminalCommandCodes.CMD_Order_Complited),
                            new List<TerminalCommandCodes>(new TerminalCommandCodes[] {
                            TerminalCommandCodes.CMD_Alert, 
                            TerminalCommandCodes.CMD_GET_ORDER_DESCRIPTION,
                            TerminalCommandCodes.CMD_BOOKING,TerminalCommandCodes.CMD_My_Booking, TerminalCommandCodes.CMD_ASK_CALL,TerminalCommandCodes.SPECIAL_COMMAND_SEND_MSG,
                            TerminalCommandCodes.CMD_ChangeFreeTime, TerminalCommandCodes.CMD_ChangeAreas, TerminalCommandCodes.CMD_Stay }),
                                new Dictionary<TerminalCommandCodes, string>() {
                            { TerminalCommandCodes.CMD_ChangeAreas, "Район освобождения" },
                            { TerminalCommandCodes.CMD_ChangeFreeTime, "Время освобождения" }}, TerminalState.Unknown));
                    break;
                case WithClientViewType.Taxometer:
                    // The taxometer view gets the controller's current options, and the later
                    // price, interval and option events update it while it stays current.
                    currentView = DriverTerminalViewsFactory.GetClientView(ViewType.Taxometer) as ITaxometerView;
                    TestParams.ArgNotNull(currentView);
                    TaxometerOptionsOnTerminal options = DriverTerminalClientController.Taxometer;
                    TaxometerViewDescriptor viewDescriptor = new TaxometerViewDescriptor(options,
                        GetDefaultLeftCommand(OnOrderSubState.WithClient, TerminalCommandCodes.CMD_Order_Complited),
                        new List<TerminalCommandCodes>(new TerminalCommandCodes[] {
                            TerminalCommandCodes.CMD_Alert, 
                            TerminalCommandCodes.CMD_GET_ORDER_DESCRIPTION,
                            TerminalCommandCodes.CMD_BOOKING,TerminalCommandCodes.CMD_My_Booking, TerminalCommandCodes.CMD_ASK_CALL,TerminalCommandCodes.SPECIAL_COMMAND_SEND_MSG,
                            TerminalCommandCodes.CMD_ChangeFreeTime, TerminalCommandCodes.CMD_ChangeAreas, TerminalCommandCodes.CMD_Stay }),
                        new Dictionary<TerminalCommandCodes, string>() { 
                            { TerminalCommandCodes.CMD_CANCEL, "Продолжить" },
                            { TerminalCommandCodes.CMD_ChangeAreas, "Район освобождения" },
                            { TerminalCommandCodes.CMD_ChangeFreeTime, "Время освобождения" }});
                    (currentView as ITaxometerView).SetParams(viewDescriptor);
                    break;

                case WithClientViewType.Unknown:
                default:
                    throw new NotSupportedException(string.Format(
                        "Данный тип представления для состояния \"С клиентом\" не поддерживается: {0}", viewType));
            }
            ShowCurrentView();
        }

        protected override void ProcessExecuteCommand(int idOperation, TerminalCommandCodes commandCode)
        {
            // On the taxometer view, CMD_Stay and CMD_CANCEL are handled here and do not reach the
            // base class. CMD_Stay swaps the buttons and saves the interval type, then switches to
            // Idle; CMD_CANCEL swaps them back and restores the type. The order of the two
            // replacements matters: doing the second one first would leave two CMD_Order_Complited
            // entries at once.
            if (currentView is ITaxometerView)
            {
                if (commandCode == TerminalCommandCodes.CMD_Stay)
                {
                    (currentView as ITaxometerView).ReplaceCommand(TerminalCommandCodes.CMD_Order_Complited, TerminalCommandCodes.CMD_CANCEL);
                    (currentView as ITaxometerView).ReplaceCommand(TerminalCommandCodes.CMD_Stay, TerminalCommandCodes.CMD_Order_Complited);
                    calcTypeBeforeIdle = DriverTerminalClientController.Taxometer.CurrentIntervalType;
                    DriverTerminalClientController.Taxometer.ChangeCalcType(TaxometerIntervalType.Idle);
                }
                else if (commandCode == TerminalCommandCodes.CMD_CANCEL)
                {
                    (currentView as ITaxometerView).ReplaceCommand(TerminalCommandCodes.CMD_Order_Complited, TerminalCommandCodes.CMD_Stay);
                    (currentView as ITaxometerView).ReplaceCommand(TerminalCommandCodes.CMD_CANCEL, TerminalCommandCodes.CMD_Order_Complited);
                    // Restores whatever CMD_Stay saved; a CMD_CANCEL with no earlier CMD_Stay
                    // restores the field's default value.
                    DriverTerminalClientController.Taxometer.ChangeCalcType(calcTypeBeforeIdle);
                }
                else
                {
                    base.ProcessExecuteCommand(idOperation, commandCode);
                }
            }
            else
            {
                // On the idle view, the "Едем" button (CMD_Order_WithClient) ends the idle period
                // through the controller instead of being sent as a normal command.
                if (currentView is IIdleView && commandCode == TerminalCommandCodes.CMD_Order_WithClient)
                {
                    DriverTerminalClientController.IdleComplited();
                }
                else
                {
                    base.ProcessExecuteCommand(idOperation, commandCode);
                }
            }
        }

        /// <summary>
        /// Shared close handler for the main views; it relies on currentView still being set when
        /// the view reports closing.
        /// </summary>
        void currentView_OnCloseView(object sender, EventArgs e)
        {
            CloseCurrentView();
        }

        public override void UpdateCurrentInfo(string info, List<Byte> subStates)
        {
            // Sets the caption only when there is a main view and the info applies to every
            // sub-state (null or empty list) or lists the current one. For example, [2, 3] with
            // current sub-state 3 updates the caption.
            if (currentView != null)
            {
                if (subStates == null || subStates.Count == 0
                    || subStates.Contains((Byte)DriverTerminalClientController.CurrentOnOrderSubState))
                {
                    currentView.GlobalCaption = info;
                }
            }
        }

        public override void Dispose()
        {
            // Reverses the constructor. "-=" with a new delegate works because delegates compare
            // equal by target and method, and nulling the callbacks stops the controller from
            // calling back into this instance.
            if (DriverTerminalClientController != null)
            {
                DriverTerminalClientController.SelectManualAddedMarginInfo = null;
                DriverTerminalClientController.SelectManualAddedMarginsInfo = null;
                DriverTerminalClientController.QueryInputValueMethod = null;
                DriverTerminalClientController.OnShowCompliteWindow -= new EventHandler(DriverTerminalClientController_OnShowCompliteWindow);
                DriverTerminalClientController.OnShowHasLeftWindow -= new EventHandler(DriverTerminalClientController_OnShowHasLeftWindow);
                DriverTerminalClientController.OnShowPaymentWaitingClientWindow -= new EventHandler(DriverTerminalClientController_OnShowPaymentWaitingClientWindow);
                DriverTerminalClientController.OnShowPricingWindow -= new EventHandler(DriverTerminalClientController_OnShowPricingWindow);
                DriverTerminalClientController.OnShowTaxometer -= new EventHandler(DriverTerminalClientController_OnShowTaxometer);
                DriverTerminalClientController.OnShowTookOrderWindow -= new EventHandler(DriverTerminalClientController_OnShowTookOrderWindow);
                DriverTerminalClientController.OnShowWaitCostClientWindow -= new EventHandler(DriverTerminalClientController_OnShowWaitCostClientWindow);
                DriverTerminalClientController.OnShowWaitingClientWindow -= new EventHandler(DriverTerminalClientController_OnShowWaitingClientWindow);
                DriverTerminalClientController.OnShowPreWaitingClientWindow -= new EventHandler(DriverTerminalClientController_OnShowPreWaitingClientWindow);
                DriverTerminalClientController.OnShowWithClient -= new EventHandler(DriverTerminalClientController_OnShowWithClient);
                DriverTerminalClientController.OnChangedManualAddedMarginsSet -= new EventHandler(DriverTerminalClientController_OnChangedManualAddedMarginsSet);
                DriverTerminalClientController.OnChangedTaxometerIntervalType -= new ChangedTaxometerIntervalTypeDelegate(DriverTerminalClientController_OnChangedTaxometerIntervalType);
                DriverTerminalClientController.OnChangedTaxometerIntervalValue -= new ChangedTaxometerIntervalValueDelegate(DriverTerminalClientController_OnChangedTaxometerIntervalValue);
                DriverTerminalClientController.OnChangedTaxometerPrice -= new ChangedTaxometerPriceDelegate(DriverTerminalClientController_OnChangedTaxometerPrice);
                DriverTerminalClientController.OnPricingChanged -= new EventHandler(DriverTerminalClientController_OnPricingChanged);
                DriverTerminalClientController.OnChangeTaxometerParams -= new DriverTerminalClientController.ChangeTaxometerParamsDelegate(DriverTerminalClientController_OnChangeTaxometerParams);
                DriverTerminalClientController.OnChangedOrderDescription -= new DriverTerminalClientController.OnChangedOrderDescriptionDelegate(DriverTerminalClientController_OnChangedOrderDescription);
            }

            // Closes the overlays and tracked views, then the main view, clearing each field,
            // before the base class disposes.
            if (viewCostWait != null)
            {
                CloseView(viewCostWait);
                viewCostWait = null;
            }
            if (compliteInfoView != null)
            {
                CloseView(compliteInfoView);
                compliteInfoView = null;
            }

            if (pricingView != null)
            {
                CloseView(pricingView);
                pricingView = null;
            }

            if (currentView != null)
            {
                CloseView(currentView);
                currentView = null;
            }

            base.Dispose();
        }


        /// <summary>
        /// формируем окно для состояния "Добавлено ожидание"
        /// </summary>
        void ShowPaimentWaitinWindow()
        {
            // Shows an up-counting idle timer with the tariff as its subtitle; the caller has
            // already closed the previous main view.
            currentView = DriverTerminalViewsFactory.GetClientView(ViewType.IdleView) as IIdleView;
            TestParams.ArgNotNull(currentView);

            PricingAlgorithmTimeParamsHolder idlePricing = DriverTerminalClientController.OnOrderStateInfo.IdleAlgorithm;

            RepositoryApp.RoundRules.RoundRule roundRule = null;
            // A rounding rule is built only when an idle algorithm exists; with none, the timer
            // gets no RoundRule.
            if (DriverTerminalClientController.OnOrderStateInfo.IdleAlgorithm != null)
            {
                roundRule = new RepositoryApp.RoundRules.RoundRule(-1, Convert.ToInt32(DriverTerminalClientController.OnOrderStateInfo.IdleAlgorithm.RoundArg_RoundValue),
                    DriverTerminalClientController.OnOrderStateInfo.IdleAlgorithm.RoundArg_RuleType, 0
                    );
            }

            PricingAlgorithmTimeParamsHolder request = idlePricing;

            string requestStr = "";
            // For example, a threshold of 100 руб for 10 minutes, then 5 руб per 1 minute, gives "
            // 100 руб за первые 10 мин, затем 5 руб / 1 мин". Without a threshold it reads "5 руб
            // / 1 мин", and with no algorithm it reads "простой не оплачивается".
            if (DriverTerminalClientController.OnOrderStateInfo.IdleAlgorithm != null)
            {
                if (request.ThresholdEnabled && !MathUtils.IsZero(request.ThresholdCost))
                    requestStr = string.Format(" {0} руб за первые {1} мин, затем ", Convert.ToInt32(request.ThresholdCost), request.Threshold);
                requestStr = string.Format("{0}{1} руб / {2} мин", requestStr, Convert.ToInt32(request.Cost), request.Interval);
            }
            else
            {
                requestStr = "простой не оплачивается";
            }



            bool isNegative = false;
            // The caption depends on whether idle time is charged, and the timer starts from the
            // idle time the controller has already counted, in milliseconds.
            TerminalCounterItemInfo passedTimer = new TerminalCounterItemInfo(
                (DriverTerminalClientController.OnOrderStateInfo.IdleAlgorithm != null) ? "Платное ожидание (остановка)" : "Ожидание",
                Convert.ToInt64(DriverTerminalClientController.IdleMinutes.TotalMilliseconds), requestStr,
				isNegative ? IndicatorInitialStateType.Disabled : IndicatorInitialStateType.Active);
            passedTimer.Type = TerminalCounterItemInfoType.Timer;
            passedTimer.Value = 1L;
            passedTimer.DeltaType = IndicatorDeltaType.Inc;
            if (roundRule != null)
                passedTimer.RoundRule = roundRule;

            // The only left command is CMD_Order_WithClient, named "Едем"; while this view is
            // current, ProcessExecuteCommand sends it to IdleComplited.
            Dictionary<TerminalCommandCodes, string> customNamesList = new Dictionary<TerminalCommandCodes, string>();
            customNamesList.Add(TerminalCommandCodes.CMD_Order_WithClient, "Едем");
            IndicatorsViewDescriptor viewDescriptor = new IndicatorsViewDescriptor("Ожидание",
                new List<TerminalCounterItemInfo>(new TerminalCounterItemInfo[] { passedTimer }),
                            new List<TerminalCommandCodes>(new TerminalCommandCodes[] { TerminalCommandCodes.CMD_Order_WithClient }),
                            new List<TerminalCommandCodes>(new TerminalCommandCodes[] { 
                        TerminalCommandCodes.CMD_Alert, TerminalCommandCodes.CMD_GET_ORDER_DESCRIPTION, 
                        TerminalCommandCodes.CMD_DISMISS_ORDER,TerminalCommandCodes.CMD_BOOKING,TerminalCommandCodes.CMD_My_Booking
                        , TerminalCommandCodes.CMD_ASK_CALL,TerminalCommandCodes.SPECIAL_COMMAND_SEND_MSG ,TerminalCommandCodes.CMD_AskCallToClient
                    }), customNamesList);

            (currentView as IIndicatorsClientView).SetIndicatorsParams(viewDescriptor);
            currentView.OnCloseView += new EventHandler(currentView_OnCloseView);
            ShowCurrentView();
        }

    }
}
