using System;
using GlobalTypes;

namespace GlobalTypes
{
	public static class TestParams
	{
        /// <summary>
        /// проверка аргументов на null
        /// </summary>
        public static void ArgNotNull(params object[] args)
        {
            // A null passed as a single typed argument is wrapped into a one-item array and caught
            // here. The exception names no parameter.
            foreach (object arg in args)
            {
                if (arg == null)
                {
                    throw new ArgumentNullException();
                }
            }
        }

        /// <summary>
        /// проверка аргументов на пустоту
        /// </summary>
        public static void ArgNotEmpty(params string[] args)
        {
            foreach (string arg in args)
            {
                // Empty strings also raise ArgumentNullException, not ArgumentException.
                if (string.IsNullOrEmpty(arg))
                {
                    throw new ArgumentNullException();
                }
            }
        }

        /// <summary>
        /// проверка аргументов на положительное значение
        /// </summary>
        public static void ArgPositive(params int[] args)
        {
            int i = 0;
            foreach (int arg in args)
            {
                // Position is 1-based: a failing second argument reports "2".
                i++;
                if (arg <= 0)
                {
                    throw new ArgumentException(string.Format("Значение параметра \"{0}\" должно быть положительным", i));
                }
            }
        }

        /// <summary>
        /// проверка аргументов на положительное значение
        /// </summary>
        public static void ArgPositive(int value, string param_name)
        {
            // Throws UserException, not ArgumentException, unlike the params overload.
            if (value <= 0)
                throw new UserException("{0} должен быть > 0. Текущее значение {1}", param_name, value);
        }

        /// <summary>
        /// проверка аргументов на значение True
        /// </summary>
        public static void ArgTrue(params bool[] args)
        {
            int i = 0;
            foreach (bool arg in args)
            {
                i++;
                if (!arg)
                {
                    throw new ArgumentException(string.Format("Значение параметра \"{0}\" должно быть True", i));
                }
            }
        }

        /// <summary>
        /// Проверка строкового значения на пустое значение
        /// </summary>
        public static void Check(string value, string param_name)
        {
            // Throws UserException for both null and empty.
            if (string.IsNullOrEmpty(value))
                throw new UserException(string.Format("Параметр \"{0}\" не задан", param_name));
        }

        /// <summary>
        /// Проверка и приведение строкового значения к числу
        /// </summary>
        public static int CheckStringToInt(string value, string param_name)
        {
            //проверка на пустое значение
            Check(value, param_name);
            //конвертация к числу
            try
            {
                // Int32.Parse accepts surrounding whitespace and a sign and uses the current
                // culture. Any failure, overflow included, becomes UserException without the
                // original exception.
                return Int32.Parse(value);
            }
            catch
            {
                throw new UserException("Параметр \"{0}\" должен иметь числовой формат (его текущее значение: {1})", param_name, value);
            }
        }
	}
}
