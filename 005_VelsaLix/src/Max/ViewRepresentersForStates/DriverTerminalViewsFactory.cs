/*
 * Creates the view objects the client shows for each state. A ViewType selects a new view instance
 * on every call, all message kinds map to one message form, and query input gets its own view. Any
 * created view that implements ITerminalClientView has its alert event wired to a shared handler
 * that forwards to the client controller. Unsupported types throw instead of returning null, so
 * callers get either a usable view or an exception.
 */
using System;
using Max.ViewRepresentersForStates.Views;
using Max.ViewRepresentersForStates.Views.Options;
using ClientTypesWM;
using ClientTypesWM.Forms;

namespace Max.ViewRepresentersForStates
{
    public static class DriverTerminalViewsFactory
    {
        /// <summary>
        /// Returns a fresh instance per call and caches nothing, so two calls with the same type
        /// yield two separate views.
        /// </summary>
        public static ClientTypesWM.IClientView GetClientView(ViewType viewType)
        {
            // Every case that does not throw assigns retVal before its break, which keeps it
            // definitely assigned at the check below.
            IClientView retVal;
            switch (viewType)
            {
                case ViewType.Options:
                    retVal = new Options();
                    break;

                case ViewType.About:
                    retVal = new ViewAbout();
                    break;

                case ViewType.OptionsNetwork:
                    retVal = new OptionsNetwork();
                    break;

                case ViewType.OptionsColorScheme:
                    retVal = new OptionsColorScheme();
                    break;

                case ViewType.OptionsGPS:
                    retVal = new OptionsGPS();
                    break;

                case ViewType.OptionsNewOrder:
                    retVal = new OptionsNewOrder();
                    break;

                case ViewType.OptionsInterface:
                    retVal = new OptionsInterface();
                    break;


                case ViewType.Connected:
                    retVal = new ViewConnected();
                    break;

                case ViewType.Disconnected:
                    retVal = new ViewDisconnected();
                    break;

                case ViewType.Connecting:
                    retVal = new ViewConnecting();
                    break;

                case ViewType.CustomizingMessage:
                    retVal = new ViewCustomizingMessage();
                    break;

                case ViewType.Indicators:
                    retVal = new ViewIndicators();
                    break;

                case ViewType.CustomizingList:
                    retVal = new ViewCustomizingList();
                    break;

                case ViewType.CustomizingGrid:
                    retVal = new ViewGrid();
                    break;

                // CustomSelect builds the same list view class as CustomizingList; only the
                // requested type differs.
                case ViewType.CustomSelect:
                    retVal = new ViewCustomizingList();
                    break;

                case ViewType.Order_WaitCost:
                    retVal = new ViewOnOrder_WaitCost();
                    break;

                case ViewType.Taxometer:
                    retVal = new ViewTaxometer();
                    break;

                case ViewType.Selector:
                    retVal = new ViewSelector();
                    break;

                case ViewType.Order_Complited:
                    retVal = new ViewComplitedOrder();
                    break;

                case ViewType.Order_CompliteInfo:
                    retVal = new ViewCompliteOrderInfo();
                    break;

                case ViewType.SendStandartMessage:
                    retVal = new ViewSendStandartMessage();
                    break;

                case ViewType.SendTextMessage:
                    retVal = new ViewSendTextMessage();
                    break;

                case ViewType.IdleView:
                    retVal = new ViewIdle();
                    break;

                case ViewType.SearchAreaByGPS:
                    retVal = new ViewSearchAreaByGPS();
                    break;

                case ViewType.GPSMonitor:
                    retVal = new ViewGPSMonitor();
                    break;

                case ViewType.InputView:
                    retVal = new ViewInput();
                    break;

                // Unknown and any value without its own case end here, and the exception message
                // names the value that was passed in.
                case ViewType.Unknown:
                default:
                    throw new Exception(string.Format("Данный тип представления не поддерживается: {0}", viewType));
            }

            // Only terminal views expose the alert event; other views are returned without any
            // subscription. The handler is static, so the view holds the delegate while the
            // factory holds no reference to the view.
            if (retVal is ITerminalClientView)
                ((ITerminalClientView)retVal).OnAlert += new EventHandler(DriverTerminalViewsFactory_OnAlert);

            return retVal;
        }

        /// <summary>
        /// Shared by all subscribed views; sender and arguments are ignored, and each alert becomes
        /// one RaiseAlert call on the controller.
        /// </summary>
        private static void DriverTerminalViewsFactory_OnAlert(object sender, EventArgs e)
        {
            // A failure while raising the alert is reported here, so it does not propagate back
            // into the view that fired the event.
            try
            {
                Program.taxiClientController.RaiseAlert();
            }
            catch (Exception ex)
            {
                GlobalTypesWM.ExceptionUtils.Process("Ошибка при отправке сигнала \"Тревога\"", ex);
            }
        }

        /// <summary>
        /// Every message type shares one form that receives the type. Unknown and any other
        /// value throw.
        /// </summary>
        public static IMessageView GetMessageView(ClientTypesWM.MessageViewType viewType)
        {
            switch (viewType)
            {
                case ClientTypesWM.MessageViewType.Info:
                case ClientTypesWM.MessageViewType.Warning:
                case ClientTypesWM.MessageViewType.Error:
                case ClientTypesWM.MessageViewType.YesNo:
                case ClientTypesWM.MessageViewType.TwoButtonsMessageViewType:
                case ClientTypesWM.MessageViewType.Updating:
                case ClientTypesWM.MessageViewType.MessageYellow:
                    return new MessageForm(viewType);

                case ClientTypesWM.MessageViewType.Unknown:
                default:
                    throw new Exception(string.Format("Данный тип представления не поддерживается: {0}", viewType));
            }
        }

        /// <summary>
        /// Returns a new query input view on each call; no type selection applies.
        /// </summary>
        public static IQueryInputView GetQueryInput()
        {
            return new ViewRepresentersForStates.Views.ViewQueryInput();
        }
    }
}
