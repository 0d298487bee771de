/*
 * A base presenter that links views to a ClientController. The constructor subscribes to the
 * controller's events: long-operation notices go to abstract hooks, and messages go straight to
 * ShowMessageFromClientController. ShowView styles, shows and raises a view, recording it as the
 * latest view and adding it to the list of open views. CloseView removes it from both and closes
 * it, and the two methods share one lock. Dispose closes every recorded view, removes their
 * OnShowView handlers and unsubscribes from the controller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ClientTypesWM.UI.ColorSchemes;
using GlobalTypes;

namespace ClientTypesWM
{
    public abstract class ViewPresenter:IDisposable
    {
        protected IClientView lastShownClientView;

        /// <summary>
        /// Subclasses implement these hooks; each one is called from the matching private handler
        /// for the controller's long-operation events.
        /// </summary>
        protected abstract void ProcessLongOperationNotComplited();

        protected abstract void ProcessStopLongOperation();

        protected abstract void ProcessStartLongOperation();

        protected abstract void ShowMessageFromClientController(string caption, string message);

        /// <summary>
        /// Guards lastShownClientView and lastShownClientViews, so ShowView and CloseView never
        /// update them at the same time.
        /// </summary>
        protected object syncObj = new object();

        /// <summary>
        /// Holds every view passed to ShowView that CloseView has not yet removed; Dispose walks it
        /// to close whatever is still open.
        /// </summary>
        protected List<IClientView> lastShownClientViews = new List<IClientView>();

        /// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="clientController">Объект ClientController, необходимый для связи с PrismClient.</param>
		public ViewPresenter( ClientController clientController )
        {
            TestParams.ArgNotNull( clientController );
            ClientController = clientController;
            // Every handler added here is removed in Dispose, which needs ClientController still
            // set to do so.
            ClientController.OnClientEvent += ClientController_OnClientEvent;
            ClientController.OnShowMessage += ShowMessageFromClientController;
            ClientController.OnStartLongOperation += ClientController_OnStartLongOperation;
            ClientController.OnStopLongOperation += ClientController_OnStopLongOperation;
            ClientController.OnLongOperationNotComplited += ClientController_OnLongOperationNotComplited;
        }

		private void ClientController_OnLongOperationNotComplited(object sender, EventArgs e)
		{
			ProcessLongOperationNotComplited();
		}

		private void ClientController_OnStopLongOperation(object sender, EventArgs e)
		{
            ProcessStopLongOperation();
		}

		private void ClientController_OnStartLongOperation(object sender, EventArgs e)
		{
            ProcessStartLongOperation();
		}

        /// <summary>
        /// A no-op by default; subclasses override it to react to controller events.
        /// </summary>
        protected virtual void ClientController_OnClientEvent(ClientControllerEvent clientControllerEvent)
        {
        }

        protected ClientController ClientController { get; set; }

        /// <summary>
		/// Загружает форму ClientView и отображает ее.
		/// </summary>
		/// <param name="clientView"></param>
		protected virtual void ShowView( IClientView clientView )
		{
            lock ( syncObj )
            {
                if ( clientView != null )
                {
                    // A control that is already disposed is neither recorded nor shown.
                    if ( clientView is Control && ( ( Control )clientView ).IsDisposed )
                    {
                        ( ( Control )clientView ).Dispose();
                        clientView = null;
                    }
                    else
                    {
                        lastShownClientView = clientView;
                        lastShownClientViews.Add( clientView );
                        // The handler stays attached until Dispose removes it; CloseView does not
                        // remove it.
                        clientView.OnShowView += clientView_OnShowView;
                        clientView.ApplyStyle( StyleProvider.Instance);
                        clientView.ShowView();
                        clientView.BringToFront();
                    }
                }   
            }
		}

        /// <summary>
        /// A no-op by default; it runs when a shown view raises OnShowView.
        /// </summary>
        protected virtual void clientView_OnShowView( IClientView view, PrepareForShowViewDelegate prepareForShowViewMethod)
		{
		}

		/// <summary>
		/// Закрывает форму с отображаемым ClientView.
		/// </summary>
		/// <param name="clientView"></param>
		protected virtual void CloseView( IClientView clientView )
		{
            lock ( syncObj )
            {
                if ( clientView != null )
                {
                    if ( lastShownClientViews.Contains( clientView ) )
                    {
                        lastShownClientViews.Remove( clientView );
                    }

                    clientView.CloseView();

                    // Only the latest view is cleared here; it is not reset to an earlier view
                    // still in the list.
                    if ( lastShownClientView == clientView )
                    {
                        lastShownClientView = null;
                    }

                    clientView = null;
                }
            }
		}

        /// <summary>
        /// Освобождение ресурсов.
        /// </summary>
        public virtual void Dispose()
        {
            // The most recent view is closed and unsubscribed first, then every other view still
            // in the list.
            if ( lastShownClientView != null )
            {
                IClientView view = lastShownClientView;
                CloseView( view );
                view.OnShowView -= clientView_OnShowView;
                lastShownClientView = null;
            }

            // ToArray takes a snapshot because CloseView removes each view from the list, and
            // changing a List during foreach would throw InvalidOperationException.
            foreach ( IClientView view in lastShownClientViews.ToArray() )
            {
                CloseView( view );
                view.OnShowView -= clientView_OnShowView;
            }

            lastShownClientViews.Clear();

            // After a first Dispose the property is null, so a second call skips the
            // unsubscription, and the view list is already empty.
            if ( this.ClientController != null )
            {
                this.ClientController.OnClientEvent -= ClientController_OnClientEvent;
                this.ClientController.OnShowMessage -= ShowMessageFromClientController;
                this.ClientController.OnStartLongOperation -= ClientController_OnStartLongOperation;
                this.ClientController.OnStopLongOperation -= ClientController_OnStopLongOperation;
                this.ClientController.OnLongOperationNotComplited -= ClientController_OnLongOperationNotComplited;
                this.ClientController = null;
            }
        }
    }
}
