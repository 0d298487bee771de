/*
 * Turns a form full-screen and applies the current StyleProvider to the form, its Canvas and its
 * direct child controls. OnPaint reapplies the style lazily whenever StyleProvider.Instance or
 * StyleProvider.ButtonsFontSize has changed since it was last applied.
 */
using System;
using System.Windows.Forms;

using ClientTypesWM.UI.ColorSchemes;
using GlobalTypesWM;

namespace ClientTypesWM.Forms
{
    /// <summary>
    /// Создаёт окно на весь экран с применением цветовой схемы.
    /// Используется для терминалов
    /// </summary>
    public class ColorSchemeForm : ClientTypesWM.BaseControls.UIForm
    {
        public ColorSchemeForm() : base()
        {
        }
        private StyleProvider lastUsedStyleProvider;
        /// <summary>
        /// Применить цвет для основных контролов
        /// </summary>
        public virtual void AppyColorScheme(StyleProvider styleProvider)
        {
            WindowUtils.SetFullScreen(this.Handle);
            // The offset is static, so the form styled last sets it for every UIElement.
            BaseControls.UIElement.ZeroPointOffsetY = -1 * this.PointToScreen(new System.Drawing.Point(0,0)).Y;
            
            AutoScroll = false;
            Canvas.AppyColorScheme(styleProvider);
            
            // Only direct children get colours; controls nested inside them keep their own.
            foreach (Control control in Controls)
            {
                styleProvider.ApplyStyle(control);
            }
            
            Invalidate();
        }
        /// <summary>
        /// Применяет текущую цветовую схему
        /// </summary>
        protected virtual void ApplyCurrentColorScheme()
        {
            // Instance is compared by reference. Its getter never returns null, so the first paint
            // always applies the scheme, because lastUsedStyleProvider starts as null.
            if (lastUsedStyleProvider != StyleProvider.Instance ||
                lastUsedButtonsFontSize != StyleProvider.ButtonsFontSize)
            {
                lastUsedStyleProvider = StyleProvider.Instance;
                lastUsedButtonsFontSize = StyleProvider.ButtonsFontSize;
                AppyColorScheme(StyleProvider.Instance);
            }
        }
        int lastUsedButtonsFontSize = 0;
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                ApplyCurrentColorScheme();
                
                base.OnPaint(e);
            }
            catch (Exception ex)
            {
                // Errors from styling or painting go to ClientExceptionUtils.Process instead of
                // leaving the paint handler.
                ClientExceptionUtils.Process("Ошибка в методе ColorSchemeForm.OnPaint", ex);
            }
        }
    }
}
