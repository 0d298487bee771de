/*
 * Runs the terminal's disconnected state: it shows the disconnected screen, starts connections,
 * and opens the about, GPS monitor and update prompt views plus a set of option screens as child
 * views. Controller events for success, denial, failure, a needed update and an update timeout are
 * routed back here. Handlers that can arrive off the UI thread re-post themselves to HostForm with
 * BeginInvoke. Each secondary view lives in a private field that is created on first use, shown,
 * and set back to null when it closes, so the next open builds a fresh one. Option screens copy
 * current values in from the controller or its Options store, and on save copy them back before
 * closing.
 */
using System;
using System.Windows.Forms;
using Max.Communications;
using GlobalTypes.Diagnostics;
using Max.Signaling;
using ClientTypesWM.UI.ColorSchemes;
using GlobalTypesWM;

namespace Max.ViewRepresentersForStates
{
    class RepresenterForStateDisconnected : RepresenterForDriverTerminalState
    {
        public RepresenterForStateDisconnected(Max.Client.DriverTerminalClientController clientController)
            : base(clientController)
        {
            // The factory result is cast with as, so a view of the wrong type comes back as null;
            // the following ArgNotNull check catches that before any handler is attached.
            this.DisconnectedView = DriverTerminalViewsFactory.GetClientView(ViewType.Disconnected) as IDisconnectedClientView;
            GlobalTypes.TestParams.ArgNotNull(this.DisconnectedView);
            // The view's buttons and the controller's connection events all land in handlers of
            // this class; Dispose detaches these subscriptions with equal delegates.
            this.DisconnectedView.OnConnect += new EventHandler(DisconnectedView_OnConnect);
            this.DisconnectedView.OnOptions += new EventHandler(disconnectedView_OnChangeOptions);
            this.DisconnectedView.OnAbout += new EventHandler(DisconnectedView_OnAbout);
            this.DisconnectedView.OnCloseView += new EventHandler(DisconnectedView_OnCloseView);
            this.DisconnectedView.OnGPS += new EventHandler(DisconnectedView_OnGPS);
            clientController.OnDeniedConnect += new ClientTypesWM.ClientControllerEventHandler(clientController_OnDeniedConnect);
            clientController.OnSuccessConnect += new ClientTypesWM.ClientControllerEventHandler(clientController_OnSuccessConnect);
            clientController.OnConnectionFail += new ClientTypesWM.ClientControllerEventHandler(clientController_OnConnectionFail);
            clientController.OnInitConnectionFail += new EventHandler(clientController_OnInitConnectionFail);
            clientController.OnNeedUpdate += new EventHandler(clientController_OnNeedUpdate);
            clientController.OnUpdateCanceledByTimeout += new EventHandler(clientController_OnUpdateCanceledByTimeout);
        }

        /// <summary>
        /// Update timeout: any pending connection is stopped and dropped before returning to the
        /// disconnected screen. ShowMainForm handles its own thread switch, and any failure is
        /// logged rather than thrown back to the controller.
        /// </summary>
        void clientController_OnUpdateCanceledByTimeout(object sender, EventArgs e)
        {
            try
            {
                if (DriverTerminalClientController != null)
                {
                    DriverTerminalClientController.CancelConnecting();
                    DriverTerminalClientController.Disconnect();
                }
                this.ShowMainForm();
            }
            catch (Exception exc)
            {
                ExceptionUtils.Process("Ошибка при отмене обновления по таймауту", exc);
            }
        }

        /// <summary>
        /// Runs on the UI thread (see the handler below). It removes the connecting view without a
        /// normal close, then warns the user that initialization failed and the network should be
        /// checked.
        /// </summary>
        void ProcessInitConnectionFail()
        {
            try 
	        {	        
                this.CloseConnectingViewForce();
                ShowWarning(string.Format("Не удалось инициализировать подключение.{0}Убедитесь, что сеть доступна.", Environment.NewLine));
	        }
	        catch (Exception exc)
	        {
                ClientTypesWM.ClientExceptionUtils.Process("Ошибка при отмене подключения", exc);
	        }
        }
        /// <summary>
        /// The controller may raise this from a non-UI thread; in that case the work is queued to
        /// HostForm with BeginInvoke and this returns at once, otherwise it runs inline. A null
        /// HostForm also takes the inline path.
        /// </summary>
        void clientController_OnInitConnectionFail(object sender, EventArgs e)
        {
            try
            {
                if ((HostForm != null) && (HostForm.InvokeRequired)){
                    HostForm.BeginInvoke(new EmptyParamsDelegate(ProcessInitConnectionFail));
                }else{
                    ProcessInitConnectionFail();
                }                
            }
            catch (Exception exc)
            {
                ExceptionUtils.Process("Ошибка в процессе выполнения отмены подключения", exc);
            }
        }

        /// <summary>
        /// The GPS monitor view is reused if one is held, else created; its close and on/off
        /// handlers are attached each time it is shown.
        /// </summary>
        void DisconnectedView_OnGPS(object sender, EventArgs e)
        {
            if (this.gpsView == null)
            {
                this.gpsView = DriverTerminalViewsFactory.GetClientView(ViewType.GPSMonitor) as IViewGPSMonitor;
            }
            GlobalTypes.TestParams.ArgNotNull(this.gpsView);
            this.gpsView.OnCloseView += new EventHandler(gpsView_OnCloseView);
            this.gpsView.OnTurnOnOffGPS += new EventHandler(gpsView_OnTurnOnOffGPS);
            this.ShowView(this.gpsView);
        }

        /// <summary>
        /// Detaches the toggle handler, closes the view and clears the field, so the next GPS
        /// request creates a new monitor.
        /// </summary>
        void gpsView_OnCloseView(object sender, EventArgs e)
        {
            this.gpsView.OnTurnOnOffGPS -= new EventHandler(gpsView_OnTurnOnOffGPS);
            this.CloseView(this.gpsView);
            this.gpsView = null;
        }

        /// <summary>
        /// Toggle: after a light GPS check, an Unknown device state is taken as off and the GPS is
        /// started; any other state stops it.
        /// </summary>
        void gpsView_OnTurnOnOffGPS(object sender, EventArgs e)
        {
            GPSWM.GPSEnvironment.LightCheckGPS();
            if ( this.DriverTerminalClientController.GPSState == GPSWM.Devices.GPSDeviceState.Unknown){
                this.DriverTerminalClientController.StartGps();
            }else{
                this.DriverTerminalClientController.StopGps();
            }
        }

        /// <summary>
        /// Does nothing when no connecting view exists. Otherwise it detaches the cancel handler
        /// before closing and drops the error analyzer as well, which ends error tracking for the
        /// current attempt.
        /// </summary>
        void CloseConnectingViewForce(){
            if (this.connectingView != null)
            {
                this.connectingView.OnCancelConnection -= new EventHandler(connectingView_OnCancelConnection);
                this.CloseView(this.connectingView);
                this.connectingView = null;
                this.socketErrorFrequencyAnilizator = null;
            }

        }
        /// <summary>
        /// An update is required: the connecting view is torn down first, then a Yes/No prompt is
        /// shown whose answer is read in askUpdate_OnCloseView.
        /// </summary>
        void clientController_OnNeedUpdate(object sender, EventArgs e)
        {
            CloseConnectingViewForce();
            askUpdate = DriverTerminalViewsFactory.GetMessageView(ClientTypesWM.MessageViewType.YesNo);
            this.askUpdate.Message = "Необходимо обновить терминал. Выполнить обновление?";
            this.askUpdate.OnCloseView += new EventHandler(askUpdate_OnCloseView);
            this.ShowView(this.askUpdate);
        }

        void askUpdate_OnCloseView(object sender, EventArgs e)
        {
            try
            {
                // The answer must be read before CloseView and the null assignment below, because
                // the field is gone afterwards.
                ClientTypesWM.MessageResult messRes = this.askUpdate.MessageResult;
                this.CloseView(this.askUpdate);
                this.askUpdate = null;
                if (messRes == ClientTypesWM.MessageResult.Yes)
                {
                    this.updatingView = DriverTerminalViewsFactory.GetMessageView(ClientTypesWM.MessageViewType.Updating);
                    GlobalTypes.TestParams.ArgNotNull(this.updatingView);
                    this.updatingView.Message = "Выполняется загрузка обновления...";
                    this.ShowView(this.updatingView);
                    // Pumps pending window messages so the updating view is drawn before
                    // StartUpdate runs on this thread.
                    Application.DoEvents();
                    DriverTerminalClientController.StartUpdate();
                }
                else
                {
                    // Declining the update ends the connection.
                    DriverTerminalClientController.Disconnect();
                }
            }
            catch (Exception exc)
            {
                ClientTypesWM.ClientExceptionUtils.Process("Ошибка при обновлении", exc);
            }
        }
        /// <summary>
        /// Creates the connecting view and a fresh error frequency analyzer only when none is open,
        /// so repeated failures during one attempt keep the same view and counter. The view is
        /// bound to the shared host form and shown at once.
        /// </summary>
        void InitConnectingView()
        {
            if (this.connectingView == null)
            {
                this.connectingView = DriverTerminalViewsFactory.GetClientView(ViewType.Connecting) as IViewConnecting;
                this.connectingView.HostForm = RepresenterForTerminalState.HostForm;
                this.connectingView.ShowView();
                this.connectingView.OnCancelConnection += new EventHandler(connectingView_OnCancelConnection);
                this.socketErrorFrequencyAnilizator = new LogErrorFrequencyAnilizator();

            }
        }

        /// <summary>
        /// User cancel: the controller stops connecting before the view closes.
        /// </summary>
        void connectingView_OnCancelConnection(object sender, EventArgs e)
        {
            if (DriverTerminalClientController != null)
            {
                DriverTerminalClientController.CancelConnecting();
            }
            this.CloseConnectingView();
        }

        void clientController_OnConnectionFail(ClientTypesWM.ClientControllerEvent clientControllerEvent)
        {
            ServerConnectionError();
        }

        /// <summary>
        /// Handles one failed connection attempt. It makes sure a connecting view exists, advances
        /// its attempt display, then asks the analyzer whether errors are frequent enough to give
        /// up. The analyzer check must come before CloseConnectingViewForce, which sets it to null.
        /// On giving up, the view is closed, connecting is cancelled and an error about the server
        /// address is shown.
        /// </summary>
        void ServerConnectionError()
        {
            this.InitConnectingView();
            GlobalTypes.TestParams.ArgNotNull(this.connectingView);
            this.connectingView.NextConnectAttempt();
            if (this.socketErrorFrequencyAnilizator.IsStopError())
            {
                this.CloseConnectingViewForce();
                this.DriverTerminalClientController.CancelConnecting();
                ShowError( string.Format( "Ошибка связи с сервером.{0}Убедитесь, что адрес сервера указан верно.", Environment.NewLine ) );
            }
        }


        /// <summary>
        /// Teardown must run on the UI thread. Called from another thread, it re-posts itself to
        /// HostForm and returns, so handlers are detached later rather than by the time this call
        /// returns. Subscriptions are removed with newly built delegates, which -= matches by
        /// target and method.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (HostForm.InvokeRequired)
                {
                    HostForm.BeginInvoke(new EmptyParamsDelegate(this.Dispose));
                }
                else
                {
                    this.DisconnectedView.OnConnect -= new EventHandler(DisconnectedView_OnConnect);
                    this.DisconnectedView.OnOptions -= new EventHandler(disconnectedView_OnChangeOptions);
                    this.DisconnectedView.OnAbout -= new EventHandler(DisconnectedView_OnAbout);
                    this.DisconnectedView.OnCloseView -= new EventHandler(DisconnectedView_OnCloseView);
                    if (DriverTerminalClientController != null)
                    {
                        DriverTerminalClientController.OnDeniedConnect -= new ClientTypesWM.ClientControllerEventHandler(clientController_OnDeniedConnect);
                        DriverTerminalClientController.OnSuccessConnect -= new ClientTypesWM.ClientControllerEventHandler(clientController_OnSuccessConnect);
                        DriverTerminalClientController.OnConnectionFail -= new ClientTypesWM.ClientControllerEventHandler(clientController_OnConnectionFail);
                        DriverTerminalClientController.OnInitConnectionFail -= new EventHandler(clientController_OnInitConnectionFail);
                        DriverTerminalClientController.OnNeedUpdate -= new EventHandler(clientController_OnNeedUpdate);
                        DriverTerminalClientController.OnUpdateCanceledByTimeout -= new EventHandler(clientController_OnUpdateCanceledByTimeout);
                    }
                    // The disconnected view is disposed before the base class releases its own
                    // resources.
                    this.DisconnectedView.DisposeView();
                    base.Dispose();
                }
            }
            catch (Exception exc)
            {
                ExceptionUtils.Process(exc);
            }
        }
        /// <summary>
        /// Main screen of this state; set in the constructor, shown by ShowMainForm and cleared by
        /// ExitApp.
        /// </summary>
        IDisconnectedClientView DisconnectedView {get;set;}
        void DisconnectedView_OnCloseView(object sender, EventArgs e)
        {
            ExitApp();
        }
        /// <summary>
        /// Order of shutdown: the disconnected view is closed and cleared, the host form is closed,
        /// and only then is the controller told to close the application.
        /// </summary>
        void ExitApp(){
            this.DisconnectedView.CloseView();
            this.DisconnectedView = null;
            RepresenterForTerminalState.HostForm.CloseInternal();
            DriverTerminalClientController.CloseApp();
        }
        /// <summary>
        /// Yes exits the application; either way the prompt is then closed and its field cleared.
        /// </summary>
        void askExitView_OnCloseView(object sender, EventArgs e)
        {
            GlobalTypes.TestParams.ArgNotNull(this.askExitView);
            if (askExitView.MessageResult == ClientTypesWM.MessageResult.Yes)
            {
                this.ExitApp();
            }
            this.CloseView(this.askExitView);
            this.askExitView = null;

        }

        /// <summary>
        /// Product name and version are copied from VE into the about view each time it is shown.
        /// </summary>
        void DisconnectedView_OnAbout(object sender, EventArgs e)
        {
            if (this.aboutView == null)
            {
                this.aboutView = DriverTerminalViewsFactory.GetClientView(ViewType.About) as IAboutClientView;
            }
            GlobalTypes.TestParams.ArgNotNull(this.aboutView);
            this.aboutView.OnCloseView += new EventHandler(aboutView_OnCloseView);
            this.aboutView.ProductName = VE.ProductName;
            this.aboutView.ProductVersion = VE.ProductVersion;
            this.ShowView(this.aboutView);
        }
        /// <summary>
        /// Detaches, closes and clears, so the next About request creates a new view.
        /// </summary>
        void aboutView_OnCloseView(object sender, EventArgs e)
        {
            this.aboutView.OnCloseView -= new EventHandler(aboutView_OnCloseView);
            this.CloseView(this.aboutView);
            this.aboutView = null;
        }

        /// <summary>
        /// Options menu: each entry opens its own sub-screen handled below, and back and close both
        /// end in CloseOptionsView.
        /// </summary>
        void disconnectedView_OnChangeOptions(object sender, EventArgs e)
        {
            if (this.optionsView == null)
            {
                this.optionsView = DriverTerminalViewsFactory.GetClientView(ViewType.Options) as IOptionsClientView;
            }
            GlobalTypes.TestParams.ArgNotNull(this.optionsView);
            this.optionsView.OnCloseView += new EventHandler(optionsView_OnCloseView);
            this.optionsView.OnOptionsBack += new EventHandler(optionsView_OnOptionsBack);
            this.optionsView.OnOptionsColorScheme += new EventHandler(optionsView_OnOptionsColorScheme);
            this.optionsView.OnOptionsGPS += new EventHandler(optionsView_OnOptionsGPS);
            this.optionsView.OnOptionsInterface += new EventHandler(optionsView_OnOptionsInterface);
            this.optionsView.OnOptionsNetwork += new EventHandler(optionsView_OnOptionsNetwork);
            this.optionsView.OnOptionsNewOrder += new EventHandler(optionsView_OnOptionsNewOrder);
            this.optionsView.OnOptionsResetOptions += new EventHandler(optionsView_OnOptionsResetOptions);
            this.ShowView(this.optionsView);
        }

        void CloseOptionsView() {
            this.CloseView(this.optionsView);
            this.optionsView = null;            
        }

        void optionsView_OnOptionsBack(object sender, EventArgs e)
        {
            this.CloseOptionsView();

        }

        

        /// <summary>
        /// The Yes/No prompt is reused if still held; its message is set each time, and the answer
        /// is acted on in resetView_OnCloseView.
        /// </summary>
        void optionsView_OnOptionsResetOptions(object sender, EventArgs e)
        {
            if (this.resetView == null)
            {
                this.resetView = DriverTerminalViewsFactory.GetMessageView(ClientTypesWM.MessageViewType.YesNo);
            }
            this.resetView.Message = "Вы действительно хотите сбросить все настройки в значение по-умолчанию?";
            this.resetView.OnCloseView += new EventHandler(resetView_OnCloseView);
            this.ShowView(this.resetView);
        }

        /// <summary>
        /// Only the current reset prompt is handled; a close from any other sender, or a null
        /// sender, is ignored. Yes resets all options through the controller, and the prompt is
        /// cleared either way.
        /// </summary>
        void resetView_OnCloseView(object sender, EventArgs e)
        {
            if (sender != null)
            {
                if (sender == this.resetView)
                {
                    if (this.resetView.MessageResult == ClientTypesWM.MessageResult.Yes)
                    {
                        this.ClientController.ResetOptions();
                    }
                    this.CloseView(this.resetView);
                    this.resetView = null;
                }
            }
        }

        /// <summary>
        /// Fills the new-order screen from the controller with the sound switch, volume, maximum
        /// volume and file, plus the per-signal settings.
        /// </summary>
        void optionsView_OnOptionsNewOrder(object sender, EventArgs e)
        {
            if (this.newOrderOptions == null)
            {
                this.newOrderOptions = DriverTerminalViewsFactory.GetClientView(ViewType.OptionsNewOrder) as IOptionsNewOrder;
            }
            GlobalTypes.TestParams.ArgNotNull(this.newOrderOptions);
            
            this.newOrderOptions.PlaySoundOnNewOrder = this.DriverTerminalClientController.PlaySoundOnNewOrder;
            this.newOrderOptions.SoundVolumeForNewOrder = this.DriverTerminalClientController.SoundVolumeForNewOrder;
            this.newOrderOptions.SoundVolumeForNewOrderMax = this.DriverTerminalClientController.SoundVolumeForNewOrderMax;
            this.newOrderOptions.SoundFileNameForNewOrder = this.DriverTerminalClientController.SoundFileNameForNewOrder;
            // Signals are numbered 1 to 14. Each one's on/off flag and sound file are copied from
            // the controller into the view.
            for (int i = 1; i < 15; i++ ){
                this.newOrderOptions.SetExecSignal((byte)i, this.DriverTerminalClientController.IsExecSignal((byte)i));
                this.newOrderOptions.SetSignalFile((byte)i, this.DriverTerminalClientController.GetSignalFile((byte)i));
            }
            this.newOrderOptions.OnChangedNewOrderSignal += new EventHandler(newOrderOptions_OnChangedNewOrderSignal);
            this.newOrderOptions.OnCloseView += new EventHandler(newOrderOptions_OnCloseView);
            this.newOrderOptions.OnCloseSave += new EventHandler(newOrderOptions_OnCloseSave);
            this.ShowView(this.newOrderOptions);

        }

        void newOrderOptions_OnChangedNewOrderSignal(object sender, EventArgs e)
        {
            try
            {
                // Previews the selected new-order sound. The view's volume is multiplied by 20
                // before the cast, so a setting of 3 is passed as 60. Playback errors are logged
                // and do not reach the view.
                SignalPlayer.ExecSignal(this.newOrderOptions.PlaySoundOnNewOrder, (SignalPlayer.Volume)(this.newOrderOptions.SoundVolumeForNewOrder * 20), this.newOrderOptions.SoundFileNameForNewOrder, false);                
            }
            catch (Exception exc)
            {
                ClientTypesWM.ClientExceptionUtils.Process("Ошибка при проигрывании сигнала о поступлении нового заказа (настройка)", exc);
            }
        }

        /// <summary>
        /// Save writes the switch, volume and file back to the controller (the maximum volume is
        /// only read), then closes through the normal close handler.
        /// </summary>
        void newOrderOptions_OnCloseSave(object sender, EventArgs e)
        {
            this.DriverTerminalClientController.PlaySoundOnNewOrder = this.newOrderOptions.PlaySoundOnNewOrder;
            this.DriverTerminalClientController.SoundVolumeForNewOrder = this.newOrderOptions.SoundVolumeForNewOrder;
            this.DriverTerminalClientController.SoundFileNameForNewOrder = this.newOrderOptions.SoundFileNameForNewOrder;
            // Same numbering, 1 to 14, copied back from the view into the controller.
            for (int i = 1; i < 15; i++)
            {
                this.DriverTerminalClientController.SetExecSignal((byte)i, this.newOrderOptions.IsExecSignal((byte)i));
                this.DriverTerminalClientController.SetSignalFile((byte)i, this.newOrderOptions.GetSignalFile((byte)i));
            }
            this.newOrderOptions_OnCloseView(sender, e);
        }

        void newOrderOptions_OnCloseView(object sender, EventArgs e)
        {
            this.CloseView(this.newOrderOptions);
            this.newOrderOptions = null;

        }

        /// <summary>
        /// Network settings come from the Options store under "login", "password" and "servers"
        /// with empty-string defaults. A stored value that is not a string reaches the view as null
        /// because of the as cast.
        /// </summary>
        void optionsView_OnOptionsNetwork(object sender, EventArgs e)
        {
            if (this.optionsNetwork == null)
            {
                this.optionsNetwork = DriverTerminalViewsFactory.GetClientView(ViewType.OptionsNetwork) as IOptionsNetworkClientView;
            }
            GlobalTypes.TestParams.ArgNotNull(this.optionsNetwork);
            this.optionsNetwork.OnCloseView += new EventHandler(optionsNetwork_OnCloseView);
            this.optionsNetwork.OnCloseSave += new EventHandler(optionsNetwork_OnCloseSave);
            this.optionsNetwork.Login = this.ClientController.Options.GetValue("login","") as string;
            this.optionsNetwork.Password = this.ClientController.Options.GetValue("password","") as string;
            this.optionsNetwork.Servers = this.ClientController.Options.GetValue("servers","") as string;
            this.ShowView(this.optionsNetwork);
        }

        /// <summary>
        /// All three values are written, then saved in a single SaveOptions call before the view
        /// closes.
        /// </summary>
        void optionsNetwork_OnCloseSave(object sender, EventArgs e)
        {
            this.ClientController.Options.SetValue("login", this.optionsNetwork.Login);
            this.ClientController.Options.SetValue("password", this.optionsNetwork.Password);
            this.ClientController.Options.SetValue("servers", this.optionsNetwork.Servers);
            this.ClientController.Options.SaveOptions();
            this.optionsNetwork_OnCloseView(sender, e);
        }

        void optionsNetwork_OnCloseView(object sender, EventArgs e)
        {
            this.CloseView(this.optionsNetwork);
            this.optionsNetwork = null;
        }

        void optionsView_OnOptionsInterface(object sender, EventArgs e)
        {
            if (this.optionsInterface == null)
            {
                this.optionsInterface = DriverTerminalViewsFactory.GetClientView(ViewType.OptionsInterface) as IOptionsInterface;
            }
            GlobalTypes.TestParams.ArgNotNull(this.optionsInterface);
            // Font sizes are read as Int32, with defaults of 9 for menu, title and list and 10 for
            // buttons; Convert.ToInt32 turns 9f into 9.
            this.optionsInterface.MenuFontSize = this.ClientController.Options.GetValue_Int32("interface_menu_font_size", Convert.ToInt32(9f));
            this.optionsInterface.TitleFontSize = this.ClientController.Options.GetValue_Int32("interface_title_font_size", Convert.ToInt32(9f));
            this.optionsInterface.ListFontSize = this.ClientController.Options.GetValue_Int32("interface_list_font_size", Convert.ToInt32(9f));
            this.optionsInterface.ButtonsFontSize = this.ClientController.Options.GetValue_Int32("interface_button_font_size", Convert.ToInt32(10f));
            this.optionsInterface.OnCloseView += new EventHandler(optionsInterface_OnCloseView);
            this.optionsInterface.OnCloseSave += new EventHandler(optionsInterface_OnCloseSave);
            this.ShowView(this.optionsInterface);
        }

        /// <summary>
        /// Persists the four sizes, then copies them into StyleProvider so they take effect without
        /// restarting.
        /// </summary>
        void optionsInterface_OnCloseSave(object sender, EventArgs e)
        {
            GlobalTypes.TestParams.ArgNotNull(this.optionsInterface);
            this.ClientController.Options.SetValue("interface_menu_font_size", this.optionsInterface.MenuFontSize);
            this.ClientController.Options.SetValue("interface_title_font_size", this.optionsInterface.TitleFontSize);
            this.ClientController.Options.SetValue("interface_list_font_size", this.optionsInterface.ListFontSize);
            this.ClientController.Options.SetValue("interface_button_font_size", this.optionsInterface.ButtonsFontSize);
            this.ClientController.Options.SaveOptions();

            StyleProvider.MenuFontSize = this.optionsInterface.MenuFontSize;
            StyleProvider.ButtonsFontSize = this.optionsInterface.ButtonsFontSize;
            StyleProvider.TitleFontSize = this.optionsInterface.TitleFontSize;
            StyleProvider.ListFontSize = this.optionsInterface.ListFontSize;
            this.optionsInterface_OnCloseView(sender, e);

        }

        void optionsInterface_OnCloseView(object sender, EventArgs e)
        {
            this.CloseView(this.optionsInterface);
            this.optionsInterface = null;
        }
        /// <summary>
        /// The lists of available GPS sources and baud rates are fetched from the controller on
        /// every open. Then the current port, rate and both alternative connection flags are
        /// selected in the view.
        /// </summary>
        void optionsView_OnOptionsGPS(object sender, EventArgs e)
        {
            if (this.gpsOptions == null)
            {
                this.gpsOptions = DriverTerminalViewsFactory.GetClientView(ViewType.OptionsGPS) as IOptionsGPSView;

            }
            GlobalTypes.TestParams.ArgNotNull(this.gpsOptions);
            this.gpsOptions.SetAvalibleGPSSources(this.DriverTerminalClientController.GetAvalibleGPSSources());
            this.gpsOptions.CurrentGPSSource = this.DriverTerminalClientController.GPSCommPort;
            this.gpsOptions.SetAvalibleCommBaudRates(this.DriverTerminalClientController.GetAvalibleCommBaudRates());
            this.gpsOptions.CurrentBaudRate = this.DriverTerminalClientController.CommBaudRate;
            this.gpsOptions.UseAlternativeCommConnection = this.DriverTerminalClientController.UseAlternativeCommConnection;
            this.gpsOptions.UseAlternativeCommConnectionCE = this.DriverTerminalClientController.UseAlternativeCommConnectionCE; 
            this.gpsOptions.OnCloseSave += new EventHandler(gpsOptions_OnCloseSave);
            this.gpsOptions.OnCloseView += new EventHandler(gpsOptions_OnCloseView);
            this.ShowView(this.gpsOptions);
        }

        void gpsOptions_OnCloseView(object sender, EventArgs e)
        {
            this.CloseView(this.gpsOptions);
            this.gpsOptions = null;
        }

        /// <summary>
        /// Only the selections are written back to the controller; the available lists are not.
        /// </summary>
        void gpsOptions_OnCloseSave(object sender, EventArgs e)
        {
            this.DriverTerminalClientController.GPSCommPort = this.gpsOptions.CurrentGPSSource;
            this.DriverTerminalClientController.CommBaudRate = this.gpsOptions.CurrentBaudRate;
            this.DriverTerminalClientController.UseAlternativeCommConnection = this.gpsOptions.UseAlternativeCommConnection;
            this.DriverTerminalClientController.UseAlternativeCommConnectionCE = this.gpsOptions.UseAlternativeCommConnectionCE;
            this.gpsOptions_OnCloseView(sender, e);
        }

        void optionsView_OnOptionsColorScheme(object sender, EventArgs e)
        {
            if (this.colorSchemeView == null)
            {
                this.colorSchemeView = DriverTerminalViewsFactory.GetClientView(ViewType.OptionsColorScheme) as IColorSchemeView;
            }
            GlobalTypes.TestParams.ArgNotNull(this.colorSchemeView);
            this.colorSchemeView.OnCloseView += colorSchemeView_OnCloseView;
            this.colorSchemeView.OnCloseSave += colorSchemeView_OnCloseSave;
            StyleProvider styleProvider;
            // Every style in StyleProvider.AvalibleStyles is offered, with its integer value as id
            // and the provider's Name as label.
            foreach (Style style in StyleProvider.AvalibleStyles)
            {
                styleProvider = TerminalColorSchemes.GetStyleProvider(style);                
                this.colorSchemeView.AddColorSchemeInfo((int)style, styleProvider, styleProvider.Name);
            }
            // The stored value is read with 0 as the default and passed through ToString and
            // int.Parse, so a stored 2 or "2" both select id 2.
            this.colorSchemeView.CurrentColorSchemeId = int.Parse(this.ClientController.Options.GetValue("color_scheme", 0).ToString());
            this.ShowView(this.colorSchemeView);
        }

        void colorSchemeView_OnCloseSave(object sender, EventArgs e)
        {
            this.ClientController.Options.SetValue("color_scheme", this.colorSchemeView.CurrentColorSchemeId);
            // The id is cast back to Style, the same value given to AddColorSchemeInfo, and the
            // scheme is applied before the options are saved.
            StyleProvider.Instance = TerminalColorSchemes.GetStyleProvider((Style)this.colorSchemeView.CurrentColorSchemeId);
            this.ClientController.Options.SaveOptions();
            this.colorSchemeView_OnCloseView(sender, e);

        }

        void colorSchemeView_OnCloseView(object sender, EventArgs e)
        {
            this.CloseView(this.colorSchemeView);
            this.colorSchemeView = null;
        }

        void optionsView_OnCloseView(object sender, EventArgs e)
        {
            this.CloseOptionsView();
        }

        /// <summary>
        /// The connecting view is shown before ConnectToServer so progress is visible; if starting
        /// the connection throws, that view is closed and the error is reported.
        /// </summary>
        void DisconnectedView_OnConnect(object sender, EventArgs e)
        {
            try
            {
                this.InitConnectingView();
                this.DriverTerminalClientController.ConnectToServer();
            }
            catch (Exception exc)
            {
                this.CloseConnectingView();
                ClientTypesWM.ClientExceptionUtils.Process("Не смогли подключиться к серверу",exc);
            }
        }

        void clientController_OnSuccessConnect(ClientTypesWM.ClientControllerEvent clientControllerEvent)
        {
            this.CloseConnectingView();
        }

        /// <summary>
        /// A denial must carry ClientControllerEventWithDescription, checked by ArgTrue before the
        /// cast; its description is shown after the connecting view closes.
        /// </summary>
        void clientController_OnDeniedConnect(ClientTypesWM.ClientControllerEvent clientControllerEvent)
        {
            GlobalTypes.TestParams.ArgTrue(clientControllerEvent is ClientTypesWM.ClientControllerEventWithDescription);
            this.CloseConnectingView();
            ShowError( string.Format( "Подключение не удалось:{0}{1}", Environment.NewLine, ((ClientTypesWM.ClientControllerEventWithDescription)clientControllerEvent).Description ) );
        }
        /// <summary>
        /// Unlike CloseConnectingViewForce, it neither checks for null nor detaches the cancel
        /// handler; like it, it clears the analyzer too.
        /// </summary>
        void CloseConnectingView()
        {
            this.CloseView(this.connectingView);
            this.connectingView = null;
            this.socketErrorFrequencyAnilizator = null;
        }
        /// <summary>
        /// Shows the disconnected screen, moving to the UI thread with BeginInvoke first when
        /// called from another thread.
        /// </summary>
        public override void ShowMainForm()
        {
            try
            {

                if (HostForm.InvokeRequired)
                {
                    HostForm.BeginInvoke(new EmptyParamsDelegate(this.ShowMainForm));
                }
                else
                {
                    this.ShowView(this.DisconnectedView);
                }
            }
            catch (Exception exc)
            {
                ExceptionUtils.Process(exc);
            }
        }

        /// <summary>
        /// Both arguments are ignored in this state.
        /// </summary>
        public override void UpdateCurrentInfo(string info, System.Collections.Generic.List<byte> subStates)
        {
        }
        /// <summary>
        /// While a connecting view is open, any reported error counts as one more failed connection
        /// attempt before the base class handles it.
        /// </summary>
        public override void SendError(Exception ex)
        {
            if (this.connectingView != null)
            {
                ServerConnectionError();
            }
            base.SendError(ex);
        }

        /// <summary>
        /// Holds the update question; updatingView holds the progress message shown once the update
        /// starts.
        /// </summary>
        private ClientTypesWM.IMessageView askUpdate;
        private ClientTypesWM.IMessageView updatingView;
        /// <summary>
        /// Created and cleared together with socketErrorFrequencyAnilizator; non-null means a
        /// connection attempt is on screen.
        /// </summary>
        private IViewConnecting connectingView;
        private LogErrorFrequencyAnilizator socketErrorFrequencyAnilizator;
        private IAboutClientView aboutView;
        private IOptionsClientView optionsView;
        private ClientTypesWM.IMessageView resetView;
        private IOptionsNetworkClientView optionsNetwork;
        private IColorSchemeView colorSchemeView;
        private IOptionsGPSView gpsOptions;
        private IOptionsNewOrder newOrderOptions;
        private IViewGPSMonitor gpsView;
        private ClientTypesWM.IMessageView askExitView;
        private IOptionsInterface optionsInterface;
    }
}
