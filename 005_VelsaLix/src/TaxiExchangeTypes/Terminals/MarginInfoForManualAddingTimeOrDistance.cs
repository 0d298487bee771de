/*
 * Holds the tariff parameters for a manually added time or distance margin, with immutable
 * properties. Clone copies them into a new instance. GetCost passes them to
 * PricingAlgorithmTimeOrDistanceCalculator and records the input and result in the base's
 * BaseValue and Cost.
 */
using System;
using GlobalTypes;
using TaxiGlobalTypes.Terminals;

namespace TaxiExchangeTypes.Terminals
{
    public class MarginInfoForManualAddingTimeOrDistance : MarginInfoForManualAddingBase
    {
        public MarginInfoForManualAddingTimeOrDistance(int id, MarginTypeForManualAdding type, string name, bool useMinimal, double firstCost, double firstVal, double cost, double forEach,
            double roundLast, double roundCost, bool disableSumInDiscount)
            : base(id, type, name, disableSumInDiscount)
        {
            // The cost parameter is stored as ForEachCost. Clone passes ForEachCost back in the
            // same position, before ForEach.
            ForEachCost = cost;
            UseMinimal = useMinimal;
            FirstCost = firstCost;
            FirstVal = firstVal;
            ForEach = forEach;
            RoundLast = roundLast;
            RoundCost = roundCost;
        }

        public bool UseMinimal { get; private set; }
        public double FirstCost { get; private set; }
        public double FirstVal { get; private set; }
        public double ForEach { get; private set; }
        public double ForEachCost { get; private set; }
        public double RoundLast { get; private set; }
        public double RoundCost { get; private set; }

        public override MarginInfoForManualAddingBase Clone()
        {
            return new MarginInfoForManualAddingTimeOrDistance(Id, Type, Name, UseMinimal, FirstCost, FirstVal, ForEachCost, ForEach,
                RoundLast, RoundCost,
                DisableSumInDiscount);
        }

        /// <summary>
        /// FirstVal and ForEach are rounded to integers (half to even, so 2.5 becomes 2). Both
        /// rounding steps use the Math rule, with RoundLast as the step for the input value and
        /// RoundCost as the step for the sum. Each call overwrites BaseValue and Cost.
        /// </summary>
        public double GetCost(double value)
        {
            double result = 0;
            BaseValue = value;
            Cost = result = PricingAlgorithmTimeOrDistanceCalculator.Calculate(value,
                 UseMinimal, FirstCost, Convert.ToInt32(FirstVal), ForEachCost, Convert.ToInt32(ForEach),
                RepositoryApp.RoundRules.RuleType.Math,
                 RoundLast,
                RepositoryApp.RoundRules.RuleType.Math, RoundCost);
            return result;
        }
    }
}
