/*
 * Paints a rectangular panel in one of six ways, chosen in OnRender by three tests: a positive
 * CornerRadius gives a rounded shape, an Opacity below 255 switches to the alpha-blending drawing
 * calls, and a non-null Fill replaces the solid Background with a two-color gradient. The
 * translucent square path takes no gradient and blends Foreground with Background. CornerRadius
 * and Fill ask for a repaint through OnInvalidate only when the new value differs, while Thickness
 * only stores its value.
 */
using System.Drawing;
using Microsoft.Drawing;

namespace ClientTypesWM.BaseControls
{
    public class Border : UIElement
    {
        public Border()
            : base()
        {
            // Defaults are transparent colors, thickness 1 and no gradient, so the solid-color
            // paths are taken until Fill is set.
            Background = Color.Transparent;
            Foreground = Color.Transparent;
            thickness = 1;
            brush = null;
        }

        int thickness;
        int cornerRadius;
        LinearGradient brush;
        protected override void OnRender(Graphics graphics)
        {
            Rectangle rectangle = new Rectangle(Left, Top, Width, Height);

            // A zero or negative radius falls to the square branch; the radius is used for both
            // corner dimensions, so 6 gives Size(6, 6).
            if (cornerRadius > 0)
            {
                // 255 is fully opaque; any lower Opacity goes to the Alpha variants, which receive
                // Opacity as the blend level.
                if (Opacity == byte.MaxValue)
                {
                    // With a gradient, LinearColors[0] and LinearColors[1] are the two end colors,
                    // so any Fill must hold at least two entries.
                    if(brush == null)
                        graphics.DrawRoundedRectangle(Foreground, Background, new Rectangle(Left, Top, Width, Height), new Size(cornerRadius, cornerRadius));
                    else
                        graphics.DrawGradientRoundedRectangle(new Rectangle(Left, Top, Width, Height), brush.LinearColors[0], brush.LinearColors[1], Foreground, new Size(cornerRadius, cornerRadius));
                }
                else
                {
                    if(brush == null)
                        graphics.DrawRoundedRectangleAlpha(Foreground, Background, new Rectangle(Left, Top, Width, Height), new Size(cornerRadius, cornerRadius), Opacity);
                    else
                        graphics.DrawGradientRoundedRectangleAlpha(new Rectangle(Left, Top, Width, Height), brush.LinearColors[0], brush.LinearColors[1], Foreground, new Size(cornerRadius, cornerRadius), Opacity);
                }
            }
            else
            {
                if (Opacity == byte.MaxValue)
                {
                    // Only this opaque square path uses the gradient's own GradientMode;
                    // Foreground is not drawn on this path.
                    if (brush != null)
                        graphics.FillGradientRectangle(rectangle, brush.LinearColors[0], brush.LinearColors[1], brush.GradientMode);
                    else
                        using (Brush brush = new SolidBrush(Background))
                        {
                            // The temporary SolidBrush is disposed by the using block after each
                            // fill, so no brush is kept between renders.
                            graphics.FillRectangle(brush, rectangle);
                        }
                }
                else
                {
                    graphics.DrawRectandleAlpha(Foreground, Background, rectangle, Opacity);
                }
            }
             
        }
        public int CornerRadius 
        {
            get
            {
                return cornerRadius;
            }
            set
            {
                if (cornerRadius != value)
                {
                    cornerRadius = value;
                    OnInvalidate();
                }
            }
        }

        public int Thickness 
        {
            get
            {
                return thickness;
            }
            set
            {
                thickness = value;
            }
        }

        public LinearGradient Fill
        {
            get
            {
                return brush;
            }
            set
            {
                // Assigning null clears the gradient and sends later renders back to the solid
                // Background paths.
                if (brush != value)
                {
                    brush = value;
                    OnInvalidate();
                }
            }
        }
    }
}
