using System.Collections.Generic;
using System.Drawing;

namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Определяет носитель информации о линейном градиенте
    /// </summary>
    public class LinearGradient
    {
        /// <summary>
        /// Создание линейного градиента, без указания его компонентов
        /// </summary>
        public LinearGradient()
        {
            //Create the gradient object.
            colors = new System.Collections.Generic.List<Color>();

            //Set default gradient mode.
            mode = LinearGradientMode.Vertical;
        }

        /// <summary>
        /// Создание линейного градиента
        /// </summary>
        /// <param name="color1">Первый цвет линейного градиента</param>
        /// <param name="color2">Второй цвет линейного градиента</param>
        public LinearGradient(Color color1, Color color2)
        {
            //Create the gradient object.
            colors = new System.Collections.Generic.List<Color>();

            //Set default gradient mode.
            mode = LinearGradientMode.Vertical;

            // color1 is the start of the gradient and color2 the end, so the order of these two
            // calls sets the direction of the colour change.
            colors.Add(color1);
            colors.Add(color2);
        }

        /// <summary>
        /// This list is exposed as is through LinearColors, so callers change it directly. It may
        /// be replaced, or set to null, at any time.
        /// </summary>
        private System.Collections.Generic.List<Color> colors;

        /// <summary>
        /// Both constructors set this to Vertical. It changes only through GradientMode.
        /// </summary>
        private LinearGradientMode mode;

        /// <summary>
        /// Получает или задает цвета градиента
        /// </summary>
        /// <value>Цвета линейного градиента</value>
        public System.Collections.Generic.List<Color> LinearColors
        {
            get { return colors; }
            // This stores the caller's list itself, so later changes the caller makes to that list
            // show up in the gradient.
            set { colors = value; }
        }

        /// <summary>
        /// Получает или задает направление градиента
        /// </summary>
        public LinearGradientMode GradientMode
        {
           get{ return mode; }
           set { mode = value; }
        }
    }
}
