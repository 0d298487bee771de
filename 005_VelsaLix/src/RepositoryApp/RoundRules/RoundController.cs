/*
 * Rounds numbers by a rule type and an integer accuracy code. DoubleToAccuracy turns a rounding
 * step into that code: steps of 1 and above become whole numbers, and fractions become negative
 * decimal counts. The wrapper ExecuteRoundRule builds a RoundRule and throws when the core
 * overload reports through shouldReturn that no branch handled the input.
 */
using System;

namespace RepositoryApp.RoundRules
{
    public class RoundController
    {
        /// <summary>
        /// Fractions are traced like this: 0.01 gives 0.1, which rounds to 0, then 1, so the result
        /// is -2; 0.5 gives -1. Convert.ToInt32 rounds half to even, so 0.05 × 10 = 0.5 becomes 0
        /// and 0.05 also gives -2. Values from 1 up use the same rounding, so 2.5 gives 2. Zero and
        /// negatives throw.
        /// </summary>
        public static int DoubleToAccuracy(double value)
        {
            if (value >= 1)
                return Convert.ToInt32(value);
            else if (value < 1 && value > 0)
            {
                int i = 1;
                for (int j = 10; Convert.ToInt32(value * j) == 0 && j < Int32.MaxValue; j *= 10)
                {
                    i++;
                    // Stops before j would exceed Int32.MaxValue, returning 0 once j has reached
                    // 1,000,000,000. This happens for values too small to show within nine
                    // decimals.
                    if (((long)j) * 10 > Int32.MaxValue)
                        return 0;
                }
                return -1 * i;
            }
            else
                throw new ArgumentException("Неверно указана точность округления: " + value);
        }

        /// <summary>
        /// The temporary rule uses -1 and 0 for its other two constructor arguments.
        /// </summary>
        public static double ExecuteRoundRule(double value, RuleType ruleType, int accuracy)
        {
            bool shouldReturn = false;
            double result = ExecuteRoundRule(value, new RoundRule(-1, accuracy, ruleType, 0), out shouldReturn);
            if (shouldReturn)
                return result;
            else
                throw new System.Exception(string.Format("Не удалось выполнить округление числа \"{1}\"{0}Тип округления: {2}{0}Точность округления: {3}",
                    Environment.NewLine,
                    value,
                    ruleType,
                    accuracy));
        }

        /// <summary>
        /// An accuracy above 1 rounds the value to multiples of the step. For example, with
        /// step 5 and value 12, Math gives 10, Up gives 15 and Down gives 10. Accuracy 1 rounds to
        /// whole numbers, and a negative accuracy keeps that many decimals.
        /// </summary>
        public static double ExecuteRoundRule(double value, RoundRule rrule, out bool shouldReturn)
        {
            // shouldReturn stays false only when the final return 0 is reached, which lets callers
            // tell a real result of 0 from an unhandled case.
            shouldReturn = false;
            if (rrule.Accuracy > 1)
            {
                // The fractional part is kept, so 12.6 is handled as 12.6.
                int k = Convert.ToInt32(Math.Truncate(value / rrule.Accuracy));

                // Math.Truncate makes k the whole number of steps, and delta is the remainder. An
                // exact multiple returns unchanged for every rule type. Convert.ToInt32 throws
                // OverflowException if the quotient is outside the Int32 range.
                double delta = value - rrule.Accuracy * k;
                if (delta == 0)
                {
                    shouldReturn = true;
                    return (rrule.Accuracy) * k;
                }
                switch (rrule.RuleType)
                {
                    case RuleType.Math:
                        shouldReturn = true;
                        // Math.Round rounds half to even. With step 5 and value 12.5, delta/step =
                        // 0.5 rounds to 0, so the result is 10.
                        return ((k + Math.Round(Convert.ToDouble(delta) / rrule.Accuracy)) * rrule.Accuracy);
                    case RuleType.Up:
                        shouldReturn = true;
                        return (k + 1) * rrule.Accuracy;
                    case RuleType.Down:
                        shouldReturn = true;
                        return (k) * rrule.Accuracy;
                }
            }
            else if (rrule.Accuracy == 1)
            {
                switch (rrule.RuleType)
                {
                    case RuleType.Math:
                        shouldReturn = true;
                        return Math.Round(value);
                    case RuleType.Up:
                        shouldReturn = true;
                        return Math.Ceiling(value);
                    case RuleType.Down:
                        shouldReturn = true;
                        // Rounds to the nearest integer, then steps one toward zero if that
                        // overshot, which truncates. For example, 2.7 gives 3 and then 2, and -2.7
                        // gives -3 and then -2.
                        int val0 = Convert.ToInt32(value);
                        if (Math.Abs(val0) > Math.Abs(value))
                            return val0 < 0 ? val0 + 1 : val0 - 1;
                        else return val0;
                }
            }
            else if (rrule.Accuracy < 0)
            {
                shouldReturn = true;
                // Accuracy -2 keeps two decimals. Math.Round accepts only 0 to 15 digits, so
                // accuracy below -15 throws.
                return Math.Round(value, Math.Abs(rrule.Accuracy));
            }
            // Reached for accuracy 0 or for a rule type outside the three handled here.
            return 0;
        }
    }
}
