using System;

namespace ClientTypesWM.UI.ColorSchemes
{
    /// <summary>
    /// Класс, основное назначение которого - отдавать тот иной объект, для той или иной цветовой схемы.
    /// </summary>
    public static class TerminalColorSchemes
    {
        /// <summary>
        /// Получить объект, в котором могут быть содержатится как цвета, так и любые хранилища данных 
        /// (например, справочников), на базе цветовой схемы style.
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public static StyleProvider GetStyleProvider( Style style )
        {
            // Style.Default maps to StyleProvider and Style.Night to StyleProvider_Night; each
            // call returns a new instance.
            switch ( style )
            {
                case Style.Default:
                    return new StyleProvider();

                case Style.Night:
                    return new StyleProvider_Night();
            }

            // Any other Style value, including one added to the enum later, throws instead of
            // falling back to a default.
            throw new Exception( string.Format( "Данный стиль не поддерживается: {0}", style ) );
        }

        /// <summary>
        /// Returns the opposite scheme: Default gives the night provider and Night gives the
        /// default one. Unknown styles throw just like in GetStyleProvider.
        /// </summary>
        public static StyleProvider GetInversedStyleProvider( Style style )
        {
            switch ( style )
            {
                case Style.Default:
                    return new StyleProvider_Night();

                case Style.Night:
                    return new StyleProvider();
            }

            throw new Exception( string.Format( "Данный стиль не поддерживается: {0}", style ) );
        }
    }
}
