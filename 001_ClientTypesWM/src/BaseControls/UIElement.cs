/*
 * Provides the base for self-drawn elements that are not Windows Forms controls. Each element
 * holds its own bounds, colours, opacity and visibility. It exposes mouse, click, key and
 * invalidate events, which a host raises through the public On… methods. Drawing goes from Render
 * to the overridable OnRender. A change of size or foreground calls Reset and then raises
 * Invalidate so the host can repaint. Each new element takes colours from StyleProvider.Instance
 * at once, and later style changes arrive through AppyColorScheme.
 */
using System;
using System.Drawing;
using ClientTypesWM.UI.ColorSchemes;
using System.Windows.Forms;

namespace ClientTypesWM.BaseControls
{
    /// <summary>
    /// The virtual hooks ProcessLayout, Reset, OnRender and Dispose are empty here, so a subclass
    /// overrides only the ones it needs.
    /// </summary>
    public abstract class UIElement : IDisposable
    {
        /// <summary>
        /// These private delegates back the public events with custom add/remove accessors. Such an
        /// event cannot be invoked by its public name, so the On… methods below invoke these
        /// fields.
        /// </summary>
        event MouseEventHandler MouseMoveEvent;
        public event MouseEventHandler MouseMove { add { MouseMoveEvent += value; } remove { MouseMoveEvent -= value; } }
        
        event MouseEventHandler MouseDownEvent;
        public event MouseEventHandler MouseDown { add { MouseDownEvent += value; } remove { MouseDownEvent -= value; } }
        
        event MouseEventHandler MouseUpEvent;
        public event MouseEventHandler MouseUp { add { MouseUpEvent += value; } remove { MouseUpEvent -= value; } }
        
        event EventHandler ClickEvent;
        public event EventHandler Click { add { ClickEvent += value; } remove { ClickEvent -= value; } }
        
        event EventHandler InvalidateEvent;
        public event EventHandler Invalidate { add { InvalidateEvent += value; } remove { InvalidateEvent -= value; } }
        
        event KeyEventHandler KeyDownEvent;
        public event KeyEventHandler KeyDown { add { KeyDownEvent += value; } remove { KeyDownEvent -= value; } }

        internal static string ApplicationPath;
        private byte opacity;
        private bool visible;
        private string name;
        /// <summary>
        /// Subclasses can write these bounds fields directly. Doing so skips the change checks in
        /// the properties, so no OnResize, Reset or Invalidate follows.
        /// </summary>
        protected int height;
        protected int width;
        protected int left;
        protected int top;
        private Color foreground;
        private Color background;
        private UIElement parent;

        public UIElement()
        {
            visible = true;
            name = "";

            // 255 is fully opaque. The style is applied after these defaults, so the provider's
            // colours override the zero-initialised foreground and background.
            opacity = 255;

            // проверяю, возможно контрол создался позже подключения стиля
            StyleProvider.Instance.ApplyStyle(this);
        }
        /// <summary>
        /// Shared by every element. ColorSchemeForm.AppyColorScheme sets it to minus the screen Y
        /// of its client origin, for example -26 when the client area starts 26 pixels down.
        /// </summary>
        private static int zeroPointOffsetY;
        /// <summary>
        /// Смещение координат Y для точки начала
        /// </summary>
        public static int ZeroPointOffsetY 
        {
            get { return zeroPointOffsetY; }
            set
            {
                if (zeroPointOffsetY != value)
                    zeroPointOffsetY = value;
            }
        }

        /// <summary>
        /// Left and Top only store the value. Moving an element neither calls Reset nor raises
        /// Invalidate, unlike Width and Height.
        /// </summary>
        public int Left
        {
            get
            {
                return left;
            }
            set
            {
                if (left != value)
                    left = value;
            }
        }
        public virtual int Top
        {
            get
            {
                return top;
            }
            set
            {
                if(top != value)
                    top = value;
            }
        }
        /// <summary>
        /// Built fresh from the four fields on each read. For example, left 10, top 20, width 100
        /// and height 30 covers x 10..109 and y 20..49.
        /// </summary>
        public Rectangle Rectangle
        { 
            get { return new Rectangle(left, top, width, height); }
        }
        
        /// <summary>
        /// Only a real change calls OnResize; assigning the same height does nothing.
        /// </summary>
        public virtual int Height
        {
            get
            {
                return height;
            }
            set
            {
                if(height != value)
                {
                    height = value;
                    OnResize();
                }
            }
        }
        /// <summary>
        /// A plain reference: setting it neither adds the element to a container nor moves it.
        /// </summary>
        public UIElement Parent 
        {
            get { return parent; }
            set { parent = value; }
        }
        public virtual int Width
        {
            get 
            {
                return width;
            }
            set 
            {
                if(width != value)
                {
                    width = value;
                    OnResize();
                }
            }
        }
        public string Name 
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Прозрачность (0 - полностью прозрачно, 255 - полностью непрозрачно)
        /// </summary>
        public virtual byte Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }
        /// <summary>
        /// Like Opacity, Visible only stores the value. Neither raises Invalidate, so changing them
        /// requests no repaint here.
        /// </summary>
        public virtual bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        public virtual Color Foreground
        {
            get
            {
                return foreground;
            }
            set
            {
                if (foreground != value)
                {
                    foreground = value;
                    // Приходится пересоздавать, т.к. кисти передаются в элементы по ссылкам
                    // для сокращения создания/разрушения кистей внутри Direct3D - иначе было
                    // много создания кисточек и перезапись памяти - создавало дамп
                    Reset();
                    // Raised after Reset, so a handler that repaints in response sees the rebuilt
                    // state.
                    OnInvalidate();
                }
            }
        }

        /// <summary>
        /// An override that does not call the base loses both the Reset and the Invalidate.
        /// </summary>
        protected virtual void OnResize()
        {
            Reset();
            OnInvalidate();
        }

        /// <summary>
        /// Writes the fields rather than the properties, so OnResize is not called and no
        /// Invalidate is raised.
        /// </summary>
        public void ClearRectangle()
        {
            left = 0;
            top = 0;
            height = 0;
            width = 0;
        }

        /// <summary>
        /// Рассчитывает масштаб и применяет его к элементу
        /// </summary>
        public virtual void ProcessLayout()
        {

        }

        public virtual void Reset()
        {

        }

        /// <summary>
        /// Rectangle.Contains includes the left and top edges and excludes the right and bottom.
        /// With bounds at (10,20) and size 100x30, point (109,49) hits and (110,20) misses. Visible
        /// is not checked.
        /// </summary>
        public bool HitTest(Point point)
        {
            return Rectangle.Contains(point);
        }

        public void Render(Graphics graphics)
        {
            OnRender(graphics);
        }

        protected virtual void OnRender(Graphics graphics)
        {

        }

        /// <summary>
        /// Lets a container raise its own Invalidate event with a child element as the sender.
        /// </summary>
        public void OnInvalidate(UIElement element)
        {
            if(InvalidateEvent != null)
                InvalidateEvent(element, null);
        }
        public void OnInvalidate()
        {
            if(InvalidateEvent != null)
                InvalidateEvent(this, null);
        }

        // Запуск событие можно вызывать только в самом классе
        public void OnClick(EventArgs e)
        {
            if(ClickEvent != null)
               ClickEvent(this, e);
        }

        /// <summary>
        /// Each raise method checks for null first, so calling it with no subscribers does nothing.
        /// </summary>
        public void OnMouseDown(MouseEventArgs e)
        {
            if(MouseDownEvent != null)
               MouseDownEvent(this, e);
        }
        public void OnMouseUp(MouseEventArgs e)
        {
            if(MouseUpEvent != null)
               MouseUpEvent(this, e);
        }
        public void OnMouseMove(MouseEventArgs e)
        {
            if(MouseMoveEvent != null)
               MouseMoveEvent(this, e);
        }
        public void OnKeyDown(KeyEventArgs e)
        {
            if(KeyDownEvent != null)
               KeyDownEvent(this, e);
        }

        /// <summary>
        /// A background change raises Invalidate but, unlike Foreground, does not call Reset.
        /// </summary>
        public virtual Color Background
        {
            get
            {
                return background;
            }
            set
            {
                if (background != value)
                {
                    background = value;
                    OnInvalidate();
                }
            }
        }

        /// <summary>
        /// By default this only reapplies the provider's element style; an override can restyle
        /// child elements too.
        /// </summary>
        public virtual void AppyColorScheme(StyleProvider styleProvider)
        {
            styleProvider.ApplyStyle(this);
        }

        /// <summary>
        /// Empty here; nothing in this class detaches event handlers.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
