using System;

namespace GlobalTypes
{
	/// <summary>
	/// Common functions about MATH operations and comparison.
	/// </summary>
	public static class MathUtils
	{
		public const string DOUBLE_TO_CURRENCY_MASK = "0.##";

		/// <summary>
		/// Shared mutable tolerance: changing it affects every Equials and IsZero call.
		/// </summary>
		public static double PRECISION = 0.0000001;

		public static bool Equials(double value1, double value2)
		{
			return Equials(value1, value2, PRECISION);
		}

		public static bool Equials(double value1, double value2, double precition)
		{
			// Strict comparison: values exactly PRECISION apart count as different.
			return Math.Abs(value1 - value2) < precition;
		}

        public static int GetPositiveIntOrZero(double value)
        {
            if (value >= 0)
            {
                // Convert.ToInt32 rounds half to even (2.5 gives 2, 3.5 gives 4) and throws
                // OverflowException above Int32.MaxValue. NaN fails the test above and gives 0.
                return Convert.ToInt32(value);
            }
            return 0;
        }

        public static double GetPositiveDoubleOrZero(double value)
        {
            if (value >= 0)
            {
                return value;
            }
            return 0.0;
        }


		public static bool IsZero(double value)
		{
			return Equials(value, 0);
		}

        /// <summary>
        /// Факториал
        /// </summary>        
        public static int Factorial(int number)
        {
            // Zero and negatives give 1. Results fit int only up to 12!; 13 and above wrap
            // silently in the default unchecked context.
            if (number <= 1)
            {
                return 1;
            }
            return number * Factorial(number - 1);
        }

        /// <summary>
        /// Стандартизированные типы операции сравнения
        /// </summary>
		[Serializable]
		public enum CompareOperation
		{
            /// <summary>
            /// Равно
            /// </summary>
			Equal = 0,

            /// <summary>
            /// Меньше
            /// </summary>
			Less = 1,
            /// <summary>
            /// Меньше или равно
            /// </summary>
			LessOrEqual = 2,
            /// <summary>
            /// Больше
            /// </summary>
			More = 3,
            /// <summary>
            /// Больше или равно
            /// </summary>
			MoreOrEqual = 4
		}

        /// <summary>
        /// Минимальное значение
        /// </summary>
        /// <param name="values">Значения</param>
        /// <returns></returns>
        public static int Min(params int[] values)
        {
            // With no values the result stays Int32.MaxValue.
            int result = Int32.MaxValue;
            foreach (var i in values)
                if (i < result)
                    result = i;
            return result;
        }

        /// <summary>
        /// Максимальное значение
        /// </summary>
        /// <param name="values">Значения</param>
        /// <returns></returns>
        public static int Max(params int[] values)
        {
            // With no values the result stays Int32.MinValue.
            int result = Int32.MinValue;
            foreach (var i in values)
                if (i > result)
                    result = i;
            return result;
        }
	}
}
