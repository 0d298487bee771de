using System;
using System.Drawing;
using System.Windows.Forms;

namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// Форма, рисующая свои элементы на Canvas. Мышь и клавиши передаются элементам Canvas
    /// в клиентских координатах, центральная клавиша - в ProcessFireEvent, а росчерк пальцем - в OnGesture
    /// </summary>
    public class UIForm : Form
    {
        /// <summary>
        /// Направление росчерка по экрану
        /// </summary>
        [Flags]
        public enum Gestures
        {
            None = 0,
            Left = 1,
            Right = 2,
            Up = 4,
            Down = 8,
            LeftUp = Left | Up,
            LeftDown = Left | Down,
            RightUp = Right | Up,
            RightDown = Right | Down
        }

        private Canvas canvas;
        private Point mouseDownPoint;

        public UIForm()
        {
            DoubleBuffered = true;
            canvas = new Canvas();
            canvas.Invalidate += new EventHandler(canvas_Invalidate);
            AddChilds();
            // Как на КПК: окно создаётся сразу, BeginInvoke доступен уже в конструкторах наследников
            CreateHandle();
        }

        public Canvas Canvas
        {
            get { return canvas; }
        }

        /// <summary>
        /// Добавляет дочерние элементы в Canvas. Вызывается из конструктора, до конструкторов наследников
        /// </summary>
        protected virtual void AddChilds()
        {
        }

        /// <summary>
        /// Обработка центральной клавиши. true - клавиша обработана
        /// </summary>
        protected virtual bool ProcessFireEvent()
        {
            return false;
        }

        protected virtual void OnGesture(Gestures gestures)
        {
        }

        public void CloseInternal()
        {
            Close();
        }

        void canvas_Invalidate(object sender, EventArgs e)
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            canvas.Render(e.Graphics);
        }

        protected override void OnResize(EventArgs e)
        {
            canvas.Width = ClientSize.Width;
            canvas.Height = ClientSize.Height;
            base.OnResize(e);
            Invalidate();
        }

        protected override void OnShown(EventArgs e)
        {
            // Без оконного менеджера форма сама не получает фокус
            Activate();
            base.OnShown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && ProcessFireEvent())
                e.Handled = true;
            else
                canvas.OnKeyDown(e);
            base.OnKeyDown(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            mouseDownPoint = new Point(e.X, e.Y);
            canvas.OnMouseDown(e);
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            canvas.OnMouseMove(e);
            base.OnMouseMove(e);
        }

        protected override void OnClick(EventArgs e)
        {
            canvas.OnClick(e);
            base.OnClick(e);
        }

        /// <summary>
        /// Росчерком считается сдвиг больше четверти меньшей стороны окна
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            canvas.OnMouseUp(e);
            base.OnMouseUp(e);
            int dx = e.X - mouseDownPoint.X, dy = e.Y - mouseDownPoint.Y;
            int min = Math.Min(ClientSize.Width, ClientSize.Height) / 4;
            Gestures gestures = (dx > min ? Gestures.Right : dx < -min ? Gestures.Left : Gestures.None)
                | (dy > min ? Gestures.Down : dy < -min ? Gestures.Up : Gestures.None);
            if (gestures != Gestures.None)
                OnGesture(gestures);
        }
    }
}
