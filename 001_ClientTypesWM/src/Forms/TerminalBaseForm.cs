/*
 * Serves as the base for terminal views. It implements ITerminalClientView and IClientView by
 * raising close, alert and show-view events to its subscribers. Yes/no questions go through a
 * delegate supplied from outside. ShowView reapplies the current style before showing. CloseView
 * detaches every subscriber before closing, while DisposeView closes directly or by queuing onto
 * the form's thread.
 */
using System;
using System.Windows.Forms;

using ClientTypesWM.UI.ColorSchemes;

namespace ClientTypesWM.Forms
{
    public class TerminalBaseForm : ColorSchemeForm, ITerminalClientView, IClientView
    {
        public TerminalBaseForm() : base()
        {
            // Queued through BeginInvoke, so InitForm runs later from the message loop, after this
            // constructor and any subclass constructor have finished.
            BeginInvoke(new EmptyDelegate(InitForm));
            AutoScroll = false;
        }
        /// <summary>
        /// Устанавливает родительскую форму
        /// </summary>
        public Form HostForm
        {
            get
            {
                return base.Owner;
            }
            set
            {
                // Ignored once the form is disposed, and assigns only on a change.
                if (!this.IsDisposed && base.Owner != value)
                    base.Owner = value;
            }
        }
        private void InitForm()
        {
            // Re-queues only when called from another thread; on the form's thread it calls
            // InternalInitForm directly, which is empty here.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EmptyDelegate(InternalInitForm));
                return;
            }
            InternalInitForm();
        }

        private void InternalInitForm()
        {
        }
        
        /// <summary>
        /// На Pocket PC не выходит из полноэкранного режима
        /// при закрытии окна диалога MessageBox. Для решения
        /// этой проблемы добавлена это переопределение.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            // Set again on every activation rather than once in the constructor.
            MinimizeBox = false;

            base.OnActivated(e);
        }
        /// <summary>
        /// Показать вопрос да/нет
        /// </summary>
        protected void ShowAskMessage(string caption,
                string text, 
                string yesButtonText, 
                string noButtonText, 
                ShowMessageResultDelegate
                showMessageResultDelegate)
        {
            // With no delegate set through SetShowMessageDelegate, the question is dropped and
            // showMessageResultDelegate is never called.
            if (showMessageDelegate != null)
                showMessageDelegate(caption, text,
                    yesButtonText, noButtonText,
                    showMessageResultDelegate);
        }

        #region ITerminalClientView Members
        // Реализация событий ITerminalClientView
        public virtual event EventHandler OnCloseView;
        protected virtual void WantCloseView()
        {
            if (OnCloseView != null)
                OnCloseView(this, EventArgs.Empty);
        }
        public virtual event EventHandler OnAlert;
        protected void RaiseAlert()
        {
            if (OnAlert != null)
                OnAlert(this, EventArgs.Empty);
        }
        /// <summary>
        /// Показать окно
        /// </summary>
        public virtual void ShowView()
        {
            if (this.IsDisposed)
            {
                return;
            }
            AppyColorScheme(StyleProvider.Instance);
            this.Show();
        }
        /// <summary>
        /// Закрыть окно
        /// </summary>
        public virtual void CloseView()
        {
            // Subscribers are cleared before CloseInternal, so none of these three events reaches
            // its former handlers from then on.
            OnCloseView = null;
            OnShowView = null;
            OnAlert = null;

            CloseInternal();
        }
        /// <summary>
        /// Закрыть окно, в том числе из другого потока
        /// </summary>
        public virtual void DisposeView()
        {
            // Unlike CloseView, this keeps the event subscribers. From another thread the close is
            // only queued, and the method returns before the form closes.
            if (!this.InvokeRequired)
            {
                // выполняется синхронный вызов
                CloseInternal();
                return;
            }
            BeginInvoke(new EmptyDelegate(CloseInternal));
        }

        delegate void EmptyDelegate();

        public event ShowViewDelegate OnShowView;
        /// <summary>
        /// Вызов события открытия контрола
        /// </summary>
        protected void RaiseShowView(
            IClientView view,
            PrepareForShowViewDelegate prepareForShowViewMethod)
        {
            if (OnShowView != null)
                OnShowView(view, prepareForShowViewMethod);
        }
        #endregion
        #region IClientView Members
        /// <summary>
        /// The interface's styling goes through AppyColorScheme, so it also sets full screen and
        /// the shared ZeroPointOffsetY.
        /// </summary>
        public void ApplyStyle(StyleProvider styleProvider)
        {
            this.AppyColorScheme(styleProvider);
        } 
        public void SetShowMessageDelegate(ShowMessageDelegate showMessageDelegate)
        {
            this.showMessageDelegate = showMessageDelegate;
        }
        /// <summary>
        /// An explicit implementation that forwards the interface call to the form's own
        /// BringToFront.
        /// </summary>
        void IClientView.BringToFront()
        {
            this.BringToFront();
        }
        private ShowMessageDelegate showMessageDelegate;
        #endregion
    }
}
