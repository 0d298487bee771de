using System;
using System.Drawing;
using System.Windows.Forms;
using ClientTypesWM.UI.ColorSchemes;

namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Элемент, содержащий дочерние элементы: рисует их поверх своего фона и передаёт им ввод.
    /// Координаты мыши у всех элементов - клиентские координаты формы
    /// </summary>
    public class Canvas : UIElement
    {
        private VisualCollection children;
        // Элемент, получивший нажатие: ему же идут перемещение, отпускание и щелчок
        private UIElement pressedChild;

        public Canvas()
        {
            children = new VisualCollection(this);
            MouseDown += new MouseEventHandler(Canvas_MouseDown);
            MouseMove += new MouseEventHandler(Canvas_MouseMove);
            MouseUp += new MouseEventHandler(Canvas_MouseUp);
            Click += new EventHandler(Canvas_Click);
            KeyDown += new KeyEventHandler(Canvas_KeyDown);
        }

        public VisualCollection Children
        {
            get { return children; }
        }

        /// <summary>
        /// Дочерний элемент просит перерисовки: событие Invalidate уходит дальше с этим элементом
        /// </summary>
        public void InvalidateChild(UIElement element)
        {
            OnInvalidate(element);
        }

        public override void AppyColorScheme(StyleProvider styleProvider)
        {
            base.AppyColorScheme(styleProvider);
            foreach (UIElement child in children.ToArray())
                child.AppyColorScheme(styleProvider);
        }

        protected override void OnRender(Graphics graphics)
        {
            if (Background.A != 0 && Width > 0 && Height > 0)
                using (Brush brush = new SolidBrush(Background))
                    graphics.FillRectangle(brush, Rectangle);
            foreach (UIElement child in children.ToArray())
            {
                if (child.Visible)
                    child.Render(graphics);
            }
            base.OnRender(graphics);
        }

        /// <summary>
        /// Верхний (добавленный последним) видимый элемент под точкой
        /// </summary>
        private UIElement GetChildAt(Point point)
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                if (children[i].Visible && children[i].HitTest(point))
                    return children[i];
            }
            return null;
        }

        void Canvas_MouseDown(object sender, MouseEventArgs e)
        {
            pressedChild = GetChildAt(new Point(e.X, e.Y));
            if (pressedChild != null)
                pressedChild.OnMouseDown(e);
        }

        void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (pressedChild != null)
                pressedChild.OnMouseMove(e);
        }

        void Canvas_MouseUp(object sender, MouseEventArgs e)
        {
            if (pressedChild != null)
                pressedChild.OnMouseUp(e);
        }

        void Canvas_Click(object sender, EventArgs e)
        {
            if (pressedChild != null)
                pressedChild.OnClick(e);
        }

        /// <summary>
        /// Клавиши получают все видимые элементы по порядку, пока клавиша не обработана
        /// </summary>
        void Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            foreach (UIElement child in children.ToArray())
            {
                if (e.Handled)
                    break;
                if (child.Visible)
                    child.OnKeyDown(e);
            }
        }
    }
}
