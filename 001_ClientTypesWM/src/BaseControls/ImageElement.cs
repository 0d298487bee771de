using System.Drawing;

namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Картинка в прямоугольнике элемента, с прозрачностью Opacity. Размер берётся из картинки;
    /// картинки может ещё не быть (null) - тогда ничего не рисуется
    /// </summary>
    public class ImageElement : UIElement
    {
        private Bitmap bitmap;

        public ImageElement(Bitmap bitmap)
        {
            this.bitmap = bitmap;
            if (bitmap != null)
            {
                width = bitmap.Width;
                height = bitmap.Height;
            }
        }

        /// <summary>
        /// Цвет левого верхнего пикселя картинки не рисуется
        /// </summary>
        public bool TransparentBackground { get; set; }

        protected override void OnRender(Graphics graphics)
        {
            Microsoft.Drawing.PlatformAPIs.DrawImage(graphics, bitmap, Rectangle, TransparentBackground, Opacity);
            base.OnRender(graphics);
        }
    }
}
