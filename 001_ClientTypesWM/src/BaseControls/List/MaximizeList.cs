/*
 * Wraps an OwnerDrawList so it can sit as one element on a form: the list is kept in the element's
 * rectangle, draws through it, and gets all its mouse and key input forwarded unchanged.
 * Invalidate requests from the list are raised again as this element's own, and maximizing only
 * raises MaximizeMinimizeEvent for a subscriber to act on.
 */
using System.Drawing;
using System.Windows.Forms;
using ClientTypesWM.Forms;
using ClientTypesWM.UI.ColorSchemes;

namespace ClientTypesWM.BaseControls.List
{
    /// <summary>
    /// Список (OwnerDrawList) на месте элемента формы, который можно развернуть на всю форму
    /// </summary>
    public class MaximizeList : UIElement, INeedOwnerForm, IMaximizible
    {
        private OwnerDrawList list;

        public MaximizeList(int zeroPointOffsetY)
        {
            list = new OwnerDrawList(zeroPointOffsetY);
            // The list's request is raised again without the list as argument, so the owner sees
            // this element as the one to redraw.
            list.Invalidate += (sender, e) => OnInvalidate();
            MouseDown += (sender, e) => list.OnMouseDown(e);
            MouseMove += (sender, e) => list.OnMouseMove(e);
            MouseUp += (sender, e) => list.OnMouseUp(e);
            Click += (sender, e) => list.OnClick(e);
            KeyDown += (sender, e) => list.OnKeyDown(e);
        }

        public OwnerDrawList List
        {
            get { return list; }
        }

        public Form Owner { get; set; }

        public event MaximizeMinimizeDelegate MaximizeMinimizeEvent;

        public void MaximizeMinimize(bool maximize)
        {
            if (MaximizeMinimizeEvent != null)
                MaximizeMinimizeEvent(maximize);
        }

        /// <summary>
        /// Список занимает прямоугольник элемента
        /// </summary>
        protected override void OnResize()
        {
            list.Left = Left;
            list.Top = Top;
            list.Width = Width;
            list.Height = Height;
            base.OnResize();
        }

        protected override void OnRender(Graphics graphics)
        {
            // Left and Top are copied again before each draw so the list follows the element's
            // current position; width and height are copied only in OnResize.
            list.Left = Left;
            list.Top = Top;
            list.Render(graphics);
            base.OnRender(graphics);
        }

        public override void AppyColorScheme(StyleProvider styleProvider)
        {
            base.AppyColorScheme(styleProvider);
            list.AppyColorScheme(styleProvider);
        }

        public override void Dispose()
        {
            list.Dispose();
            base.Dispose();
        }
    }
}
