namespace ClientTypesWM
{
    using System;
    using ClientTypesWM.UI;
    using ClientTypesWM.UI.ColorSchemes;

    /// <summary>
    /// Различные клиентские констаты.
    /// Среди них ТОЛЬКО те, которые востребованы клиентом!
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// These are static fields rather than const, so captions can be replaced at run time. Code
        /// that reads them gets the value current at that moment, not one fixed at compile time.
        /// </summary>
        public static class Strings
        {
            /// <summary>
            /// Отмена
            /// </summary>
            public static string Cancel = "Отмена";        //<resource />

            /// <summary>
            /// Применить
            /// </summary>
            public static string Apply = "Применить";              //<resource />

            /// <summary>
            /// OK
            /// </summary>
            public static string OK = "OK";        //<resource />         

            /// <summary>
            /// Закрыть
            /// </summary>
            public static string Close = "Закрыть";            //<resource />

            /// <summary>
            /// Дополнительно
            /// </summary>
            public static string Advance = "Дополнительно";       //<resource />

            /// <summary>
            /// Внимание
            /// </summary>
            public static string Warning = "Внимание";      //<resource />
        }

        /// <summary>
        /// Convert.ToInt32 rounds a float to the nearest integer, so 9.0f gives 9. The three
        /// heights are all 25. TextForm and TextEditForm use StandartMenuHeight for their bottom
        /// menu, and TextEditForm sizes its text box with a literal 25.
        /// </summary>
        public static class Sizes
        {
            /// <summary>
            /// Стандартный размер шрифта для меню.
            /// </summary>
            public static int DefaultMenuFontSize = Convert.ToInt32(9.0f);

            /// <summary>
            /// Стандартный размер шрифта для кнопок.
            /// </summary>
            public static int DefaultButtonFontSize = Convert.ToInt32(10.0f);

            /// <summary>
            /// Стандартный размер шрифта для визуального представления ДАННЫХ в интерфейсе (например, шрифт для данных о символах в таблице символов).
            /// </summary>
            public static int DefaultTitleFontSize = Convert.ToInt32(9.0f);

            /// <summary>
            /// Стандартный размер шрифта для визуального представления ДАННЫХ в списках и прочих динамических визуальных отображениях (например, шрифт для файлов в списке выбора файлов версионника).
            /// </summary>
            public static int DefaultListFontSize = Convert.ToInt32(9.0f);

            /// <summary>
            /// Сандартная высота контролов
            /// </summary>
            public static int StandartHeight = 25;

            /// <summary>
            /// Стандартный размер меню
            /// </summary>
            public static int StandartMenuHeight = 25;

            /// <summary>
            /// Стандартная высота заголовка
            /// </summary>
            public static int StandartTitleHeight = 25;
        }
    }
}
