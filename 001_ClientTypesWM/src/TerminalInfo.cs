using System.Windows.Forms;

namespace ClientTypesWM
{
    /// <summary>
    /// Содержит информацию о терминале
    /// </summary>
    public static class TerminalInfo
    {
        /// <summary>
        /// Содержит информацию о дисплее терминала
        /// </summary>
        public static class Display
        {
            /// <summary>
            /// Получает высоту экрана
            /// </summary>
            public static int Height
            {
                // Read from the primary screen on every call and never cached, so a change of
                // resolution or orientation is seen at once. The value is in pixels.
                get
                {
                    return Screen.PrimaryScreen.Bounds.Height;
                }
            }

            /// <summary>
            /// Получает ширину экрана
            /// </summary>
            public static int Width
            {
                // Same source as Height: the primary screen bounds, read on every call.
                get
                {
                    return Screen.PrimaryScreen.Bounds.Width;
                }
            }

        }
    }
}
