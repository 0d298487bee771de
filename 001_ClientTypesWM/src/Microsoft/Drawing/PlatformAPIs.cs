/*
 * Extension helpers that draw borders, fills, gradients and images on a Graphics, each creating
 * and disposing its own pens, brushes and paths. The Alpha variants scale the alpha of every
 * colour by an opacity byte, and the plain variants call them with 255 so the colours keep their
 * own alpha. Rounded shapes share RoundedPath, which falls back to a square rectangle when no
 * corner is wanted. Text measurement wraps at the given width but never goes narrower than the
 * widest word.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Microsoft.Drawing
{
    /// <summary>
    /// Рисование на Graphics для элементов интерфейса: скруглённые рамки, градиенты,
    /// полупрозрачные заливки и картинки с прозрачным фоном
    /// </summary>
    public static class PlatformAPIs
    {
        /// <summary>
        /// Размер текста, перенесённого по словам в ширину rect. Положение - левый верхний угол rect.
        /// Строки переносятся только между словами: слово шире rect сохраняет свою ширину
        /// </summary>
        public static Rectangle TextHeightForWidth(this Graphics graphics, string text, Rectangle rect, Font font)
        {
            text = text ?? string.Empty;
            // The wrap width is at least 1 and grows to the widest single word: with rect width
            // 100 and a word measuring 130.2, width becomes 131.
            int width = Math.Max(1, rect.Width);
            foreach (string word in text.Split(' ', '\t', '\r', '\n'))
                width = Math.Max(width, (int)Math.Ceiling(graphics.MeasureString(word, font).Width));
            // Measuring at the widened width wraps only between words; the result is rounded up to
            // whole pixels.
            SizeF size = graphics.MeasureString(text, font, width);
            return new Rectangle(rect.Left, rect.Top, (int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
        }

        public static void DrawRoundedRect(this Graphics graphics, Pen borderPen, Color background, Rectangle rect, Size corner)
        {
            using (GraphicsPath path = RoundedPath(rect, corner))
            using (Brush brush = new SolidBrush(background))
            {
                // The border is drawn after the fill so it stays on top of it.
                graphics.FillPath(brush, path);
                graphics.DrawPath(borderPen, path);
            }
        }

        public static void DrawRoundedRectangle(this Graphics graphics, Color border, Color background, Rectangle rect, Size corner)
        {
            DrawRoundedRectangleAlpha(graphics, border, background, rect, corner, byte.MaxValue);
        }

        public static void DrawRoundedRectangleAlpha(this Graphics graphics, Color border, Color background, Rectangle rect, Size corner, byte opacity)
        {
            // Alpha is scaled in integer arithmetic: opacity 128 on alpha 200 gives 128 * 200 /
            // 255 = 100.
            using (Pen pen = new Pen(Color.FromArgb(opacity * border.A / 255, border)))
                DrawRoundedRect(graphics, pen, Color.FromArgb(opacity * background.A / 255, background), rect, corner);
        }

        public static void DrawGradientRoundedRectangle(this Graphics graphics, Rectangle rect, Color startColor, Color endColor, Color border, Size corner)
        {
            DrawGradientRoundedRectangleAlpha(graphics, rect, startColor, endColor, border, corner, byte.MaxValue);
        }

        public static void DrawGradientRoundedRectangleAlpha(this Graphics graphics, Rectangle rect, Color startColor, Color endColor, Color border, Size corner, byte opacity)
        {
            // Empty rectangles are skipped before a gradient brush is built from them.
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            using (GraphicsPath path = RoundedPath(rect, corner))
            using (Brush brush = new LinearGradientBrush(rect, Color.FromArgb(opacity * startColor.A / 255, startColor), Color.FromArgb(opacity * endColor.A / 255, endColor), LinearGradientMode.Vertical))
            using (Pen pen = new Pen(Color.FromArgb(opacity * border.A / 255, border)))
            {
                graphics.FillPath(brush, path);
                graphics.DrawPath(pen, path);
            }
        }

        public static void FillGradientRectangle(this Graphics graphics, Rectangle rect, Color startColor, Color endColor, ClientTypesWM.BaseControls.LinearGradientMode mode)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            // Only the Horizontal value of the project's enum gives a horizontal gradient; every
            // other value is vertical.
            using (Brush brush = new LinearGradientBrush(rect, startColor, endColor,
                mode == ClientTypesWM.BaseControls.LinearGradientMode.Horizontal ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical))
                graphics.FillRectangle(brush, rect);
        }

        public static void DrawRectandleAlpha(this Graphics graphics, Color border, Color background, Rectangle rect, byte opacity)
        {
            using (Brush brush = new SolidBrush(Color.FromArgb(opacity * background.A / 255, background)))
            using (Pen pen = new Pen(Color.FromArgb(opacity * border.A / 255, border)))
            {
                graphics.FillRectangle(brush, rect);
                graphics.DrawRectangle(pen, rect);
            }
        }

        /// <summary>
        /// Рисует картинку в rect, цвет левого верхнего пикселя считается прозрачным
        /// </summary>
        public static void DrawImageTransparent(this Graphics graphics, Image image, Rectangle rect)
        {
            DrawImage(graphics, image, rect, true, byte.MaxValue);
        }

        internal static void DrawImage(Graphics graphics, Image image, Rectangle rect, bool transparentBackground, byte opacity)
        {
            if (image == null)
                return;
            using (ImageAttributes attributes = new ImageAttributes())
            {
                Bitmap bitmap = image as Bitmap;
                if (transparentBackground && bitmap != null)
                {
                    // The top-left pixel's colour becomes the single colour key; images that are
                    // not Bitmaps are drawn without a key.
                    Color key = bitmap.GetPixel(0, 0);
                    attributes.SetColorKey(key, key);
                }
                // The new ColorMatrix is the identity, so only alpha is scaled: opacity 255 gives
                // 1, and 128 gives about 0.5.
                attributes.SetColorMatrix(new ColorMatrix { Matrix33 = opacity / 255f });
                // The whole source image is stretched to fill rect.
                graphics.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        private static GraphicsPath RoundedPath(Rectangle rect, Size corner)
        {
            GraphicsPath path = new GraphicsPath();
            // Each corner arc needs a box twice the radius, clamped to the rectangle: corner 5 on
            // a 100 by 40 rect gives 10 by 10, and corner 30 gives 60 by 40 clamped to 40 in
            // height.
            int w = Math.Min(corner.Width * 2, rect.Width), h = Math.Min(corner.Height * 2, rect.Height);
            if (w <= 0 || h <= 0)
            {
                path.AddRectangle(rect);
                return path;
            }
            // Arcs go clockwise from the top-left corner; AddArc joins consecutive arcs with
            // straight edges and CloseFigure adds the left edge.
            path.AddArc(rect.Left, rect.Top, w, h, 180, 90);
            path.AddArc(rect.Right - w, rect.Top, w, h, 270, 90);
            path.AddArc(rect.Right - w, rect.Bottom - h, w, h, 0, 90);
            path.AddArc(rect.Left, rect.Bottom - h, w, h, 90, 90);
            path.CloseFigure();
            // The caller owns the returned path and must dispose it.
            return path;
        }
    }
}
