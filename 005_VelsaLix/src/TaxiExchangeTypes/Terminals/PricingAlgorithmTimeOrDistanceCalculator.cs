/*
 * Prices a time or distance value. It rounds the value, applies an optional minimum charge with a
 * threshold, adds cost per interval for the part beyond the threshold, rounds the sum and
 * truncates it to a whole number.
 */
using System;
using RepositoryApp.RoundRules;
using GlobalTypes;

namespace TaxiExchangeTypes.Terminals
{
    public static class PricingAlgorithmTimeOrDistanceCalculator
    {
        public static double Calculate(double value,
            bool thresholdEnabled, double thresholdCost, int threshold,
            double cost, int interval,
            RuleType roundArg_RuleType, double roundArg_RoundValue,
            RuleType roundSumm_RuleType, double roundSumm_RoundValue)
        {
            bool shouldReturn = false;
            // A round value of 0 makes ExecuteRoundRule return 0, so the value is treated as zero
            // below.
            value = RoundController.ExecuteRoundRule(value, new RoundRule(-1, Convert.ToInt32(roundArg_RoundValue), roundArg_RuleType, 0), out shouldReturn);
            // A nonzero value under the threshold is charged the flat threshold cost.
            if (thresholdEnabled && (value < threshold) && Math.Abs(value) > MathUtils.PRECISION)
                return thresholdCost;

            // A zero value costs the threshold cost only when the threshold itself is 0, and
            // otherwise costs nothing.
            if (Math.Abs(value) < MathUtils.PRECISION) 
            { 
                if (thresholdEnabled && (threshold == 0))
                    return thresholdCost;
                else
                    return 0; 
            }
            if (thresholdEnabled)
                value = value - threshold;
            // For example, with value 7, threshold 3, threshold cost 100, cost 10 and interval 1,
            // the sum is 100 + 10 × 4 / 1 = 140 before the final rounding.
            double result = RoundController.ExecuteRoundRule(
                (thresholdEnabled ? thresholdCost : 0)
                + cost * value / interval,
                new RoundRule(-1, Convert.ToInt32(roundSumm_RoundValue), roundSumm_RuleType, 0), out shouldReturn);
            // Convert.ToInt32 rounds half to even, so the result is always a whole number.
            return Convert.ToDouble(Convert.ToInt32(result));
        }
    }
}
