/*
 * Runs a live taxi meter on top of a set of tariff options. It keeps three counters (minutes of
 * time, kilometres of distance and minutes of idle), turns them into a trip price and reports
 * changes to subscribers. Init must run first. After that, PeriodicalRecalc is called repeatedly:
 * UpdateLocation adds GPS distance while in Distance mode, InternalCalc adds elapsed minutes while
 * in Time or Idle mode and reprices through Calculate, and CheckNeedChangeCalcType may swap
 * Distance and Time by average speed in Mixed mode. Most setters and the recalc methods share one
 * reentrant lock, syncObj. Subscribers receive the price as a rounded TotalCostEx, the active mode
 * with its base value, and the raw counter of the active mode only.
 */
using System;
using System.Runtime.CompilerServices;

using VelsaLix.Terminals;

namespace Max.Client
{
    public class TaxometerOptionsOnTerminal : TaxiExchangeTypes.Pricing.Tariffs.TaxometerOptions, IDisposable
    {
        /// <summary>
        /// Copies every tariff value of an existing options object into a new meter. The counters
        /// start at zero, and Init still has to be called before any recalc.
        /// </summary>
        public TaxometerOptionsOnTerminal(TaxiExchangeTypes.Pricing.Tariffs.TaxometerOptions taxometerOptions)
            : base(taxometerOptions.PriceMinimal, taxometerOptions.FirstFreeMinutes, taxometerOptions.CalculateMode, taxometerOptions.StartCalculateDistanceAfterTimeSec, taxometerOptions.PriceKm, taxometerOptions.ForEachKm, taxometerOptions.IncludedIntervalKm, taxometerOptions.PriceMinutes, taxometerOptions.ForEachMinute, taxometerOptions.IncludedIntervalMinutes, taxometerOptions.AvgVelocityForTime, taxometerOptions.AvgVelocityForTimeIntervalSec, taxometerOptions.AvgVelocityForKm, taxometerOptions.AvgVelocityForKmIntervalSec, taxometerOptions.IdlePrice, taxometerOptions.IdleForEachMinute, taxometerOptions.FallInterval, taxometerOptions.RoundTypeLastMinuite, taxometerOptions.RoundLastMinuite, taxometerOptions.RoundTypeLastKm, taxometerOptions.RoundLastKm, taxometerOptions.RoundTypePrice, taxometerOptions.RoundPrice, taxometerOptions.CalcType, taxometerOptions.TariffName)
        { }
        public TaxometerOptionsOnTerminal(int priceMinimal, int firstFreeMinutes, TaxiExchangeTypes.Pricing.TaxometerCalculateMode calculateMode, int startCalculateDistanceAfterTimeSec, int priceKm, int forEachKm, int includedIntervalKm, int priceMinutes, int forEachMinute, int includedIntervalMinutes, int avgVelocityForTime, int avgVelocityForTimeIntervalSec, int avgVelocityForKm, int avgVelocityForKmIntervalSec, int idlePrice, int idleForEachMinute, int fallInterval, RepositoryApp.RoundRules.RuleType roundTypeLastMinuite, double roundLastMinuite, RepositoryApp.RoundRules.RuleType roundTypeLastKm, double roundLastKm, RepositoryApp.RoundRules.RuleType roundTypePrice, double roundPrice, TaxiExchangeTypes.Pricing.TaxometerCalcType calcType, string tariffName)
            : base(priceMinimal, firstFreeMinutes, calculateMode, startCalculateDistanceAfterTimeSec, priceKm, forEachKm, includedIntervalKm, priceMinutes, forEachMinute, includedIntervalMinutes, avgVelocityForTime, avgVelocityForTimeIntervalSec, avgVelocityForKm, avgVelocityForKmIntervalSec, idlePrice, idleForEachMinute, fallInterval, roundTypeLastMinuite, roundLastMinuite, roundTypeLastKm, roundLastKm, roundTypePrice, roundPrice, calcType, tariffName)
        { }

        /// <summary>
        /// Price produced by the last Calculate, without BaseCost, ExternalCost or the minimum
        /// price applied.
        /// </summary>
        private double сurrentPrice;
        public double CurrentPrice
        {
            get
            {
                // Adds BaseCost and floors the result at PriceMinimal. For example, 80 + 50
                // against a minimum of 150 gives 150.
                return (сurrentPrice + BaseCost >= PriceMinimal ? сurrentPrice + BaseCost : PriceMinimal);
            }
            set
            {
                lock (syncObj)
                {
                    // Subscribers are notified only on a real change, and they get TotalCostEx,
                    // which includes ExternalCost, rounded to int by Convert.ToInt32.
                    if (сurrentPrice != value)
                    {
                        сurrentPrice = value;
                        if (onChangedPrice != null)
                        {
                            onChangedPrice(Convert.ToInt32(TotalCostEx));
                        }
                    }
                }
            }
        }

        /// <summary>Прибавляется к CurrentPrice и учитывается при расчёте суммы</summary>
        private int externalCost;
        /// <summary>
        /// Any change re-sends the price, because TotalCostEx includes this value while
        /// CurrentPrice does not.
        /// </summary>
        public int ExternalCost { get { return externalCost; } set { if (externalCost != value) { externalCost = value; if (onChangedPrice != null) { onChangedPrice(Convert.ToInt32(TotalCostEx)); } } } }
        public double CurrentPriceEx { get { return (сurrentPrice + BaseCost + ExternalCost >= PriceMinimal ? сurrentPrice + BaseCost + ExternalCost : Convert.ToDouble(PriceMinimal)); } }
        /// <summary>
        /// Takes the lock so the price and the floor are read consistently. The floor here repeats
        /// the one CurrentPrice already applies.
        /// </summary>
        public double TotalCost { get { lock (syncObj) { double res = CurrentPrice; return (res < PriceMinimal ? PriceMinimal : res); } } }
        public double TotalCostEx { get { lock (syncObj) { double res = CurrentPriceEx; return (res < PriceMinimal ? PriceMinimal : res); } } }

        private double time;
        /// <summary>
        /// Rounds TimeEx by the last-minute rule and then, for ConsiderNextPeriod, pushes the part
        /// above IncludedIntervalMinutes up to a whole number of ForEachMinute periods. For
        /// example, with a rounded value of 13, an included interval of 5 and periods of 5, the
        /// part above is 8, which goes up to 10, giving 15. Every mode except InFact truncates the
        /// result to whole minutes.
        /// </summary>
        public double GetFullTime()
        {
            double Time = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(TimeEx, RoundTypeLastMinuite, RepositoryApp.RoundRules.RoundController.DoubleToAccuracy(RoundLastMinuite));
            if (Time - IncludedIntervalMinutes > 0)
            {
                Time -= IncludedIntervalMinutes;
                if (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderNextPeriod && !GlobalTypes.MathUtils.IsZero(Time - ForEachMinute * (int)(Time / ForEachMinute)))
                {
                        Time = Time - (Time - ForEachMinute * (int)(Time / ForEachMinute)) + ForEachMinute;
                }
                else if((CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderNextPeriod) && !GlobalTypes.MathUtils.IsZero(Time - ForEachMinute * (int)(Time / ForEachMinute)))
                {
                    Time -= Time - ForEachMinute * (int)(Time / ForEachMinute);
                }
                Time += IncludedIntervalMinutes;
            }
            return (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.InFact ? Time : (int)Time);
        }
        /// <summary>
        /// Время в минутах
        /// </summary>
        public double Time
        {
            get
            {
                // Raw accumulated minutes; InternalCalc adds to this only while the mode is Time.
                return time;
            }
            set
            {
                lock (syncObj)
                {
                    if (time != value)
                    {
                        time = value;
                        // Subscribers see this change only if Time is the active mode.
                        RaiseOnChangedIntervalValue(TaxometerIntervalType.Time, time);
                    }
                }
            }
        }
        /// <summary>
        /// Время с учётом настроек таксометра в минутах
        /// </summary>
        public double TimeEx
        {
            get
            {
                // Below the included interval this is negative and falls through to the last line.
                // With time 3 and an included interval of 5, InFact returns 3, while the other
                // modes return 5, because (int)-2 / 5 is integer division and gives 0.
                double timeEx = time - IncludedIntervalMinutes;
                if (timeEx > 0)
                {
                    // With time 12.5, IncludedIntervalMinutes 5 and ForEachMinute 5, the
                    // chargeable part is 7.5. ConsiderNextPeriod returns 15, ConsiderLastPeriod
                    // returns 10, and InFact returns 12.5 via the final line.
                    if (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderNextPeriod && !GlobalTypes.MathUtils.IsZero(timeEx - ForEachMinute * (int)(timeEx / ForEachMinute)))
                    { 
                        return timeEx - (timeEx - ForEachMinute * (int)(timeEx / ForEachMinute)) + ForEachMinute + IncludedIntervalMinutes;
                    }
                    else if (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderLastPeriod && !GlobalTypes.MathUtils.IsZero(timeEx - ForEachMinute * (int)(timeEx / ForEachMinute)))
                    {
                        return timeEx - (timeEx - ForEachMinute * (int)(timeEx / ForEachMinute)) + IncludedIntervalMinutes;
                    }
                }
                // In the non-InFact modes, (int)timeEx / ForEachMinute is integer division, so an
                // exact multiple passes through unchanged. ForEachMinute is assumed nonzero.
                return (IncludedIntervalMinutes + ForEachMinute * ((CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.InFact ? timeEx : (int)timeEx) / ForEachMinute));
            }
        }

        private double distance;
        /// <summary>
        /// Works like GetFullTime but uses the kilometre rounding rule, IncludedIntervalKm and
        /// ForEachKm.
        /// </summary>
        public double GetFullDistance()
        {
            double _distance = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(DistanceEx, RoundTypeLastKm, RepositoryApp.RoundRules.RoundController.DoubleToAccuracy(RoundLastKm));
            if (_distance - IncludedIntervalKm > 0)
            {
                _distance -= IncludedIntervalKm;
                if (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderNextPeriod && !GlobalTypes.MathUtils.IsZero(_distance - ForEachKm * (int)(_distance / ForEachKm)))
                {
                    _distance = _distance - (_distance - ForEachKm * (int)(_distance / ForEachKm)) + ForEachKm;
                }
                else if ((CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderNextPeriod) && !GlobalTypes.MathUtils.IsZero(_distance - ForEachKm * (int)(_distance / ForEachKm)))
                {
                    _distance -= _distance - ForEachKm * (int)(_distance / ForEachKm);
                }
                _distance += IncludedIntervalKm;
            }
            return (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.InFact ? _distance : (int)_distance);
        }

        /// <summary>
        /// Растояние в км
        /// </summary>
        public double Distance 
        { 
            get 
            { 
                // Raw accumulated distance; UpdateLocation adds to this only while the mode is
                // Distance.
                return distance;
            }
            set 
            {
                lock (syncObj)
                {
                    if (distance != value)
                    {
                        distance = value;
                        RaiseOnChangedIntervalValue(TaxometerIntervalType.Distance, distance);
                    }
                }
            } 
        }
        public double DistanceEx
        {
            get
            {
                // With distance 3.7, IncludedIntervalKm 2 and ForEachKm 1, the remainder is 0.7.
                // ConsiderNextPeriod returns 4, ConsiderLastPeriod returns 3, and InFact returns
                // 3.7 through the last line.
                double distanceEx = distance - IncludedIntervalKm;
                if (distanceEx > 0)
                {
                    if (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderNextPeriod && !GlobalTypes.MathUtils.IsZero(distanceEx - ForEachKm * (int)(distanceEx / ForEachKm)))
                    {
                        return distanceEx - (distanceEx - ForEachKm * (int)(distanceEx / ForEachKm)) + ForEachKm + IncludedIntervalKm;
                    }
                    else if (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderLastPeriod && !GlobalTypes.MathUtils.IsZero(distanceEx - ForEachKm * (int)(distanceEx / ForEachKm)))
                    {
                        return distanceEx - (distanceEx - ForEachKm * (int)(distanceEx / ForEachKm)) + IncludedIntervalKm;
                    }
                }
                // As in TimeEx, if the distance is below the included interval, the non-InFact
                // modes report IncludedIntervalKm itself. ForEachKm is assumed nonzero.
                return (IncludedIntervalKm + ForEachKm * ((CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.InFact ? distanceEx : (int)distanceEx) / ForEachKm));
            }
        }

        /// <summary>
        /// Базовая стоимость, прибавляется к текущей стоимости поездки
        /// </summary>
        private int baseCost;
        public int BaseCost 
        {
            get
            {
                // Added on top of the computed price in CurrentPrice, so it is not affected by
                // period rounding or price rounding.
                return baseCost;
            }
            set
            {
                lock (syncObj)
                {
                    if (baseCost != value)
                    {
                        baseCost = value;
                        if (onChangedPrice != null)
                        {
                            onChangedPrice(Convert.ToInt32(TotalCostEx));
                        }
                    }
                }
            }
        }

        public double idle;
        public double Idle 
        { 
            get
            {
                // Raw idle minutes; InternalCalc adds to this only while the mode is Idle.
                return idle;
            }
            set
            {
                lock (syncObj)
                {
                    if (idle != value)
                    {
                        idle = value;
                        // Subscribers see this change only if Idle is the active mode.
                        RaiseOnChangedIntervalValue(TaxometerIntervalType.Idle, idle);
                    }
                }
            }
        }
        public double IdleEx
        {
            get
            {
                // There is no included interval for idle. With Idle 7.5 and IdleForEachMinute 5,
                // ConsiderNextPeriod gives 10, ConsiderLastPeriod gives 5, and InFact gives 7.5.
                if (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderNextPeriod && !GlobalTypes.MathUtils.IsZero(Idle - IdleForEachMinute * (int)(Idle / IdleForEachMinute)))
                {
                    return Idle - (Idle - IdleForEachMinute * (int)(Idle / IdleForEachMinute)) + IdleForEachMinute;
                }
                else if (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderLastPeriod && !GlobalTypes.MathUtils.IsZero(Idle - IdleForEachMinute * (int)(Idle / IdleForEachMinute)))
                {
                    return Idle - (Idle - IdleForEachMinute * (int)(Idle / IdleForEachMinute));
                }
                return (IdleForEachMinute * ((CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.InFact ? Idle : (int)Idle) / IdleForEachMinute));
            }
        }

        private void RaiseOnChangedIntervalValue(TaxometerIntervalType calcType, object newValue)
        {
            // Filters notifications to the active mode and passes the raw counter, not its Ex
            // value.
            if (calcType == CurrentIntervalType && onChangedIntervalValue != null)
            {
                onChangedIntervalValue(calcType, newValue);
            }
        }

        /// <summary>
        /// Time of the last InternalCalc. The wall-clock gap from this moment is what gets added to
        /// Time or Idle.
        /// </summary>
        private DateTime lastRecalcTimestamp;
        /// <summary>
        /// Set by Init for Mixed and ByKM. CheckNeedChangeCalcType makes no switch until
        /// StartCalculateDistanceAfterTimeSec seconds have passed since this moment.
        /// </summary>
        private DateTime startMixCalculationTimestamp;
        private ChangedTaxometerPriceDelegate onChangedPrice;
        private ChangedTaxometerIntervalTypeDelegate onChangedIntervalType;
        private ChangedTaxometerIntervalValueDelegate onChangedIntervalValue;

        /// <summary>
        /// Выполняет периодический пересчёт.
        /// </summary>
        public void PeriodicalRecalc()
        {
            lock (syncObj)
            {
                // UpdateLocation may already run InternalCalc for a new GPS segment. Recalc then
                // reprices again, adding the small time gap since that call. The lock is a
                // Monitor, so the nested locks in both calls re-enter it.
                UpdateLocation(GPSWM.GPSEnvironment.CurrentLocation);
                Recalc();
            }
        }

        /// <summary>
        /// Выполняет пересчёт текущей стоимости поездки по таксометру с учётом прошедшей задержки и расстояния между старой и новой координатами
        /// </summary>
        public void Recalc()
        {
            lock (syncObj)
            {
                // Compares TotalCost, which excludes ExternalCost, before and after the
                // calculation. The notification still sends TotalCostEx.
                double lastPrice = TotalCost;
                InternalCalc();
                if (!GlobalTypes.MathUtils.Equials(TotalCost, lastPrice) && onChangedPrice != null)
                {
                    onChangedPrice(Convert.ToInt32(TotalCostEx));
                }
            }
        }

        /// <summary>
        /// Start point of the next distance segment; it is replaced only when a segment is
        /// processed.
        /// </summary>
        GPSWM.Location lastLocation;

        #region Fields
        private TaxometerIntervalType currentIntervalType;
        /// <summary>
        /// DateTime.MinValue means no GPS segment has been counted yet, so the first one is never
        /// blocked by the 2-second gap check.
        /// </summary>
        private DateTime lastDistanceCalcTimestamp = DateTime.MinValue;
        /// <summary>
        /// GPS fix time seen at the last UpdateLocation. In Distance mode, a fix older than
        /// FallInterval seconds forces Time mode.
        /// </summary>
        private DateTime lastUpdatedLocationTimestamp;
        /// <summary>
        /// Lock used by the counter and cost setters, the recalc methods, Init and Dispose. Monitor
        /// locks are reentrant, so these methods can call one another while holding it.
        /// </summary>
        private object syncObj = new object();

        #endregion

        /// <summary>
        /// Set while speed stays below AvgVelocityForTime in Distance mode; the matching timestamp
        /// marks the first such reading.
        /// </summary>
        private bool IsVelocityTooLess { get; set; }
        private DateTime VelocityTooLessTimestamp { get; set; }
        /// <summary>
        /// Set while speed stays above AvgVelocityForKm in Time mode; the matching timestamp marks
        /// the first such reading.
        /// </summary>
        private bool IsVelocityHighEnough { get; set; }
        private DateTime VelocityHighEnoughTimestamp { get; set; }

        /// <summary>
        /// Switches the mode only in Mixed. Speed must stay beyond a threshold for longer than the
        /// matching interval before a switch happens, so a short stop or burst does not flip the
        /// mode. Idle is never entered or left here.
        /// </summary>
        private void CheckNeedChangeCalcType()
        {
            // Kept so the finally block can tell whether any branch switched the mode.
            TaxometerIntervalType lastIntervalType = CurrentIntervalType;
            try
            {
                DateTime currentTime = GlobalTypesWM.TerminalTimeUtils.GetCurrentTime();

                if (CalculateMode == TaxiExchangeTypes.Pricing.TaxometerCalculateMode.Mixed)
                {
                    // During the first StartCalculateDistanceAfterTimeSec seconds after Init, the
                    // meter stays in its start mode. A value of 0 turns this delay off.
                    if (StartCalculateDistanceAfterTimeSec > 0 && (currentTime - startMixCalculationTimestamp).TotalSeconds < StartCalculateDistanceAfterTimeSec)
                    {
                        return;
                    }

                    if (CurrentIntervalType == TaxometerIntervalType.Distance)
                    {
                        // Losing GPS updates for more than FallInterval seconds switches to Time
                        // at once, with no speed check. Math.Abs makes a clock that jumps
                        // backwards count as well.
                        if (Math.Abs((currentTime - lastUpdatedLocationTimestamp).TotalSeconds) > FallInterval)
                        {
                            CurrentIntervalType = TaxometerIntervalType.Time;
                        }
                        else
                        {
                            // For example, with AvgVelocityForTime 5 and an interval of 30 s: the
                            // first slow reading at t=0 records the timestamp, and a slow reading
                            // at t=31 switches to Time.
                            if (GPSWM.GPSEnvironment.AvgSpeed < AvgVelocityForTime && IsVelocityTooLess)
                            {
                                if (Math.Abs((currentTime - VelocityTooLessTimestamp).TotalSeconds) > AvgVelocityForTimeIntervalSec)
                                {
                                    CurrentIntervalType = TaxometerIntervalType.Time;
                                    return;
                                }
                            }
                            // The first slow reading starts the timer. Any reading at or above the
                            // threshold clears the flag, so the interval starts over from the next
                            // slow reading.
                            if (GPSWM.GPSEnvironment.AvgSpeed < AvgVelocityForTime)
                            {
                                if (!IsVelocityTooLess)
                                {
                                    VelocityTooLessTimestamp = GlobalTypesWM.TerminalTimeUtils.GetCurrentTime();
                                }
                                IsVelocityTooLess = true;
                                // Clears the opposite flag so that, after a later switch to Time,
                                // the high-speed timer starts fresh instead of reusing an old
                                // timestamp.
                                IsVelocityHighEnough = false;
                            }
                            else
                            {
                                IsVelocityTooLess = false;
                            }

                        }
                    }
                    else if (CurrentIntervalType == TaxometerIntervalType.Time)
                    {
                        // This is the mirror of the slow-speed rule: speed must stay above
                        // AvgVelocityForKm for more than AvgVelocityForKmIntervalSec seconds
                        // before the mode returns to Distance.
                        if (GPSWM.GPSEnvironment.AvgSpeed > AvgVelocityForKm && IsVelocityHighEnough)
                        {
                            if (Math.Abs((currentTime - VelocityHighEnoughTimestamp).TotalSeconds) > AvgVelocityForKmIntervalSec)
                            {
                                CurrentIntervalType = TaxometerIntervalType.Distance;
                                return;
                            }
                        }
                        if (GPSWM.GPSEnvironment.AvgSpeed > AvgVelocityForKm)
                        {
                            if (!IsVelocityHighEnough)
                            {
                                VelocityHighEnoughTimestamp = GlobalTypesWM.TerminalTimeUtils.GetCurrentTime();
                            }
                            IsVelocityHighEnough = true;
                            IsVelocityTooLess = false;
                        }
                        else
                        {
                            IsVelocityHighEnough = false;
                        }

                    }
                }

            }

            finally
            {
                // Runs on every exit, including the early returns. A switch is reported here with
                // the unrounded BaseValue, in addition to the rounded value the
                // CurrentIntervalType setter has already sent.
                if (CurrentIntervalType != lastIntervalType && onChangedIntervalType != null)
                {
                    onChangedIntervalType(CurrentIntervalType, BaseValue);
                }
            }
        }

        public object BaseValue
        {
            get
            {
                // Returns the Ex value of the active mode as a boxed double. Any mode other than
                // Time or Idle gets DistanceEx.
                return CurrentIntervalType == TaxometerIntervalType.Time ? TimeEx : CurrentIntervalType == TaxometerIntervalType.Idle ? IdleEx : DistanceEx;
            }
        }

        /// <summary>
        /// Пересчет стоимости, считается, что полноценным обновлением геолокация знается непосредственно перед срабаотыванием данной функции
        /// </summary>
        private void InternalCalc()
        {
            try
            {
                DateTime currentTime = GlobalTypesWM.TerminalTimeUtils.GetCurrentTime();
                if (CurrentIntervalType == TaxometerIntervalType.Time)
                {
                    // Converts the wall-clock gap to minutes; for example, 90 s adds 1.5. Distance
                    // mode adds no time here, because distance arrives through UpdateLocation.
                    Time += (currentTime - lastRecalcTimestamp).TotalMilliseconds / 1000d / 60d;
                }
                else if (CurrentIntervalType == TaxometerIntervalType.Idle)
                {
                    Idle += (currentTime - lastRecalcTimestamp).TotalMilliseconds / 1000d / 60d;
                }
                // All three counters are priced every time, so amounts built up in earlier modes
                // keep counting after a switch.
                CurrentPrice = Calculate(TimeEx, DistanceEx, IdleEx);
                // Reset before the mode check, so the next mode accrues time only from this
                // moment.
                lastRecalcTimestamp = GlobalTypesWM.TerminalTimeUtils.GetCurrentTime();
                CheckNeedChangeCalcType();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the price keeps its previous value.
                ClientTypesWM.ClientExceptionUtils.Process("Ошибка при расчёте стоимости поездки по таксометру", ex);
            }
        }

        /// <summary>
        /// MethodImplOptions.Synchronized locks on the instance itself, not on syncObj.
        /// </summary>
        public event ChangedTaxometerPriceDelegate OnChangedPrice { [MethodImpl(MethodImplOptions.Synchronized)] add { onChangedPrice += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { onChangedPrice -= value; } }
        public event ChangedTaxometerIntervalTypeDelegate OnChangedIntervalType { [MethodImpl(MethodImplOptions.Synchronized)] add { onChangedIntervalType += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { onChangedIntervalType -= value; } }
        public event ChangedTaxometerIntervalValueDelegate OnChangedIntervalValue { [MethodImpl(MethodImplOptions.Synchronized)] add { onChangedIntervalValue += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { onChangedIntervalValue -= value; } }

        public TaxometerIntervalType CurrentIntervalType 
        { 
            get 
            {
                return currentIntervalType; 
            }
            // Takes no lock of its own and is called from code that already holds syncObj. It
            // reports the new mode together with the value returned by GetRoundedBaseValue.
            private set 
            {
                if (currentIntervalType != value)
                {
                    currentIntervalType = value;
                    if (onChangedIntervalType != null)
                    {
                        onChangedIntervalType(currentIntervalType, GetRoundedBaseValue());
                    }
                }
            }
        }

        public void UpdateLocation(GPSWM.Location newLocation)
        {
            lock (syncObj)
            {
                try
                {
                    // The first usable fix is only stored as a start point; it adds no distance.
                    if (lastLocation == null || lastLocation.IsEmpty)
                    {
                        lastLocation = newLocation;
                        return;
                    }

                    DateTime lastLocUpdTimestamp = GPSWM.GPSEnvironment.LastLocationUpdateTimestamp;
                    // A segment is counted only when the GPS update time has moved by at least 2 s
                    // since the last counted segment, so repeated calls with the same fix do not
                    // add distance twice.
                    if (lastDistanceCalcTimestamp == DateTime.MinValue || Math.Abs((lastDistanceCalcTimestamp - lastLocUpdTimestamp).TotalSeconds) >= 2)
                    {
                        //Пересчитываем геолокацию по мере её получения
                        if (CurrentIntervalType == TaxometerIntervalType.Distance)
                        {
                            // IsStanding turns small movements between fixes into zero distance.
                            // The segment is priced immediately through InternalCalc.
                            Distance += (lastLocation.IsStanding(newLocation) ? 0.0d : lastLocation.DistanceTo(newLocation));
                            lastDistanceCalcTimestamp = lastLocUpdTimestamp;
                            InternalCalc();
                        }
                        // The start point moves on even outside Distance mode, so travel made in
                        // Time or Idle mode is never charged as distance later.
                        lastLocation = newLocation;
                    }
                }
                finally
                {
                    // Runs even after the first-fix early return, so the FallInterval check and
                    // the speed-based switch always see the newest GPS timestamp.
                    lastUpdatedLocationTimestamp = GPSWM.GPSEnvironment.LastLocationUpdateTimestamp;
                    CheckNeedChangeCalcType();
                }
            }
        }

        /// <summary>
        /// Receives the Ex values, which already include the included intervals and period
        /// adjustment. It rounds them again by the tariff rules, subtracts the included intervals,
        /// and prices the remainder.
        /// </summary>
        private double Calculate(double time, double distance, double timeIdle)
        {
            time = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(time, RoundTypeLastMinuite, RepositoryApp.RoundRules.RoundController.DoubleToAccuracy(RoundLastMinuite));
            // Idle has no included interval and uses the minute rounding rule.
            timeIdle = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule((IdleForEachMinute * timeIdle) / IdleForEachMinute, RoundTypeLastMinuite, RepositoryApp.RoundRules.RoundController.DoubleToAccuracy(RoundLastMinuite));

            distance = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule((ForEachKm * distance) / ForEachKm, RoundTypeLastKm, RepositoryApp.RoundRules.RoundController.DoubleToAccuracy(RoundLastKm));

            time -= IncludedIntervalMinutes;

            // Time at or below the included interval is free. ConsiderNextPeriod rounds the rest
            // up to a whole period, and ConsiderLastPeriod rounds it down.
            if (time > 0)
            {
                if (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderNextPeriod && !GlobalTypes.MathUtils.IsZero(time - ForEachMinute * (int)(time / ForEachMinute)))
                {
                    time = time - (time - ForEachMinute * (int)(time / ForEachMinute)) + ForEachMinute;
                }
                else if ((CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderLastPeriod) && !GlobalTypes.MathUtils.IsZero(time - ForEachMinute * (int)(time / ForEachMinute)))
                {
                    time -= time - ForEachMinute * (int)(time / ForEachMinute);
                }
            }
            else
            {
                time = 0.0d;
            }

            distance -= IncludedIntervalKm;

            if (distance > 0)
            {
                if (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderNextPeriod && !GlobalTypes.MathUtils.IsZero(distance - ForEachKm * (int)(distance / ForEachKm)))
                {
                    distance = distance - (distance - ForEachKm * (int)(distance / ForEachKm)) + ForEachKm;
                }
                else if ((CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.ConsiderLastPeriod) && !GlobalTypes.MathUtils.IsZero(distance - ForEachKm * (int)(distance / ForEachKm)))
                {
                    distance -= distance - ForEachKm * (int)(distance / ForEachKm);
                }

            }
            else
            {
                distance = 0.0d;
            }

            // For example, with time 17, an included interval of 5, periods of 5 and
            // ConsiderNextPeriod, 12 minutes become 15, which is 3 periods; at PriceMinutes 10
            // this gives 30. Every mode except InFact charges only whole periods.
            TimeCost = PriceMinutes * (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.InFact ? time / ForEachMinute : (int)(time / ForEachMinute));
            IdleCost = timeIdle * IdlePrice / IdleForEachMinute;

            // Distance is charged proportionally per ForEachKm, even outside InFact; only the
            // period rounding above makes it whole.
            DistanceCost = distance * PriceKm / ForEachKm;
            double ret = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(DistanceCost + IdleCost + TimeCost, RoundTypePrice, RepositoryApp.RoundRules.RoundController.DoubleToAccuracy(RoundPrice));
            // The sum is rounded by the price rule, then truncated to an integer value in every
            // mode except InFact.
            return (CalcType == TaxiExchangeTypes.Pricing.TaxometerCalcType.InFact ? ret : Convert.ToInt32(ret));
        }

        /// <summary>
        /// Component prices from the last Calculate, before price rounding and before BaseCost,
        /// ExternalCost or the minimum price.
        /// </summary>
        public double DistanceCost { get; private set; }
        public double TimeCost { get; private set; }
        public double IdleCost { get; private set; }
        #region IDisposable Members

        public void Dispose()
        {
            lock (syncObj)
            {
                // Only removes subscribers under syncObj; the counters and state stay usable.
                onChangedIntervalType = null;
                onChangedIntervalValue = null;
                onChangedPrice = null;
            }
        }

        #endregion

        /// <summary>
        /// Must run before the first recalc. Otherwise lastRecalcTimestamp is DateTime.MinValue and
        /// Time mode would add centuries. Only Mixed and ByKM start in Distance mode.
        /// </summary>
        public void Init()
        {
            lock (syncObj)
            {
                lastUpdatedLocationTimestamp = lastRecalcTimestamp = GlobalTypesWM.TerminalTimeUtils.GetCurrentTime();
                currentIntervalType = TaxometerIntervalType.Distance;
                if (CalculateMode == TaxiExchangeTypes.Pricing.TaxometerCalculateMode.Mixed
                    || CalculateMode == TaxiExchangeTypes.Pricing.TaxometerCalculateMode.ByKM)
                {
                    startMixCalculationTimestamp = GlobalTypesWM.TerminalTimeUtils.GetCurrentTime();
                    currentIntervalType = TaxometerIntervalType.Distance;
                }
                else
                {
                    // Any other calculate mode starts in Time, and CheckNeedChangeCalcType never
                    // switches it.
                    currentIntervalType = TaxometerIntervalType.Time;
                }
            }
        }

        /// <summary>
        /// Re-sends the whole current state to subscribers without recalculating: the mode with its
        /// base value, the raw counter of the active mode, and the price.
        /// </summary>
        public void UpdateExteralInfo()
        {
            if (onChangedIntervalType != null)
            {
                onChangedIntervalType(CurrentIntervalType, BaseValue);
            }
            if (currentIntervalType == TaxometerIntervalType.Idle)
            {
                RaiseOnChangedIntervalValue(TaxometerIntervalType.Idle, idle);
            }
            else if (currentIntervalType == TaxometerIntervalType.Time)
            {
                RaiseOnChangedIntervalValue(TaxometerIntervalType.Time, time);
            }
            else if (currentIntervalType == TaxometerIntervalType.Distance)
            {
                RaiseOnChangedIntervalValue(TaxometerIntervalType.Distance, distance);
            }
            if (onChangedPrice != null)
            {
                onChangedPrice(Convert.ToInt32(TotalCostEx));
            }
        }

        public void ChangeCalcType(TaxometerIntervalType newCalcType)
        {
            lock (syncObj)
            {
                // Charges the time elapsed so far to the old mode before switching. This is the
                // only way into Idle, because CheckNeedChangeCalcType handles only Distance and
                // Time.
                InternalCalc();
                CurrentIntervalType = newCalcType;
            }
        }

        private object GetRoundedBaseValue()
        {
            // Same choice as BaseValue, but each value goes through the minute or kilometre
            // rounding rule.
            return CurrentIntervalType == TaxometerIntervalType.Time ? RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(TimeEx, RoundTypeLastMinuite, RepositoryApp.RoundRules.RoundController.DoubleToAccuracy(RoundLastMinuite))
                : CurrentIntervalType == TaxometerIntervalType.Idle ? RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(IdleEx, RoundTypeLastMinuite, RepositoryApp.RoundRules.RoundController.DoubleToAccuracy(RoundLastMinuite))
                : RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(DistanceEx, RoundTypeLastKm, RepositoryApp.RoundRules.RoundController.DoubleToAccuracy(RoundLastKm));
        }

        /// <summary>
        /// Copies the tariff values listed below and reprices at once. CalculateMode, CalcType,
        /// StartCalculateDistanceAfterTimeSec and both included intervals keep the values they had
        /// at construction.
        /// </summary>
        public void UpdateParams(TaxiExchangeTypes.Pricing.Tariffs.TaxometerOptions taxometerOptions)
        {
            PriceMinimal = taxometerOptions.PriceMinimal;
            FirstFreeMinutes = taxometerOptions.FirstFreeMinutes;
            PriceKm = taxometerOptions.PriceKm;
            ForEachKm = taxometerOptions.ForEachKm;
            PriceMinutes = taxometerOptions.PriceMinutes;
            ForEachMinute = taxometerOptions.ForEachMinute;
            AvgVelocityForTime = taxometerOptions.AvgVelocityForTime;
            AvgVelocityForTimeIntervalSec = taxometerOptions.AvgVelocityForTimeIntervalSec;
            AvgVelocityForKm = taxometerOptions.AvgVelocityForKm;
            AvgVelocityForKmIntervalSec = taxometerOptions.AvgVelocityForKmIntervalSec;
            IdlePrice = taxometerOptions.IdlePrice;
            IdleForEachMinute = taxometerOptions.IdleForEachMinute;
            FallInterval = taxometerOptions.FallInterval;
            RoundTypeLastMinuite = taxometerOptions.RoundTypeLastMinuite;
            RoundLastMinuite = taxometerOptions.RoundLastMinuite;
            RoundTypeLastKm = taxometerOptions.RoundTypeLastKm;
            RoundLastKm = taxometerOptions.RoundLastKm;
            RoundTypePrice = taxometerOptions.RoundTypePrice;
            RoundPrice = taxometerOptions.RoundPrice;
            TariffName = taxometerOptions.TariffName;
            InternalCalc();
        }
    }
}
