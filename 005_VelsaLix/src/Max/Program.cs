/*
 * Starts the terminal application. It sets the log size limit, opens a logger and fills in the
 * product and resource-file settings. It then builds the server representer and the client
 * controller inside nested using blocks, so both are disposed once the main form closes. The
 * controller's options choose the colour scheme and font sizes. The main form becomes the host for
 * the representer, GPS and state views, and only then is the controller put into the Disconnected
 * state and the message loop started. Controller signals go to a SignalPlayer. The signal volume
 * read at start is restored in a finally block even if startup throws.
 */
using System;
using System.Windows.Forms;
using GlobalTypes;
using GlobalTypesWM;
using GlobalTypesWM.Diagnostics;
using Max.Client;
using Max.Communications;
using Max.Controls;
using Max.Signaling;
using Max.ViewRepresentersForStates;
using TaxiGlobalTypes.DriverTerminals;
using ClientTypesWM.UI.ColorSchemes;

namespace Max
{
    static class Program
    {
        public static Form clientPointConverter;

        static ClientTypesWM.LocalizerEmpty localizer;
        /// <summary>
        /// Created from the controller's options before OnSignal is subscribed, because both signal
        /// handlers call it without a null check.
        /// </summary>
        private static SignalPlayer player;

        public static MainForm mainForm;
        public static DriverTerminalClientController taxiClientController;
        public static StatesController statesController;

        [MTAThread]
        static void Main()
        {
            // 1.5 × 1024 × 1024 gives 1,572,864. The limit is set before the logger and its
            // LogFile are constructed below.
            GlobalTypes.Diagnostics.LogFile.MaxSizeLogFile = Convert.ToInt32(1.5*1024*1024);
            // Read before anything runs so the finally block can put the volume back however the
            // run ends.
            uint saveSignalVolume = SignalPlayer.SignalVolume;
            try
            {
                Logger.disableLog = true;
                // The same instance is also stored in l.Logger, and the using block disposes it
                // after the catch below has run.
                using (Logger logger = l.Logger = new Logger(new GlobalTypes.Diagnostics.LogFile(PlatformUtils.GetAppPath())))
                {
                    try
                    {
                        VE.ProductName = "Obsato Taxi для Windows Mobile / Windows CE";
                        VE.ProductVersion = "2.0.0.11";
                        VE.OptionsFileName = "terminal.mto";
                        // Prefixes the stored file name with the application folder. This is a
                        // plain concatenation, so running it a second time in the same process
                        // would prefix the path twice.
                        Resources.ResourceStorage.FILE_NAME = PlatformUtils.GetAppPath() + Resources.ResourceStorage.FILE_NAME;
                        Resources.TablesStorage.FILE_NAME = PlatformUtils.GetAppPath() + Resources.TablesStorage.FILE_NAME;
                        ClientTypesWM.BaseControls.OwnerDrawListItem.ExternalImageFactory = new Max.Controls.ExternalImageFactory();
                        // Routes packet log text to PacketExternalWriteLog below.
                        global::Communications.Sockets.Packets.Packet.ExternalWriteLog = 
                            new global::Communications.Sockets.Packets.Packet.ExternalWriteLogDelegate(PacketExternalWriteLog);

                        localizer = new ClientTypesWM.LocalizerEmpty();
                        clientPointConverter = new Form();
                        
                        // Paired with PowerMethods.Stop, which runs after Application.Run returns.
                        ClientTypesWM.PowerControl.PowerMethods.Start();

                        // Nested using blocks dispose in reverse order, so the client controller
                        // is disposed before the server representer it was given.
                        using (TaxiServerRepresenter taxiServerReperesenter = new TaxiServerRepresenter())
                        using (DriverTerminalClientController clientController = new DriverTerminalClientController(taxiServerReperesenter))
                        {
                            taxiClientController = clientController;
                            // The state controller wraps the same client controller that the rest
                            // of startup configures.
                            statesController = new StatesController(clientController);

                            player = new SignalPlayer(clientController.Options);
                            // A landscape screen gets one fifth of its height as the standard
                            // height and a portrait screen one sixth. For example, 320×240 gives
                            // 240/5 = 48, and 240×320 gives 320/6 = 53 by integer division.
                            if (Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height)
                            {
                                ClientTypesWM.Constants.Sizes.StandartHeight = Screen.PrimaryScreen.Bounds.Height / 5;
                            }
                            else
                            {
                                ClientTypesWM.Constants.Sizes.StandartHeight = Screen.PrimaryScreen.Bounds.Height / 6;
                            }

                            // The stored integer is cast straight to Style, and an absent option
                            // gives style 0.
                            Style style = (Style)clientController.Options.GetValue_Int32("color_scheme", 0);
                            ClientTypesWM.UI.ColorSchemes.StyleProvider.Instance =
                                ClientTypesWM.UI.ColorSchemes.TerminalColorSchemes.GetStyleProvider(style);

                            // Convert.ToInt32(9f) is simply 9. Menu, title and list fonts default
                            // to 9, and buttons default to 10.
                            ClientTypesWM.UI.ColorSchemes.StyleProvider.MenuFontSize = clientController.Options.GetValue_Int32("interface_menu_font_size",
                                Convert.ToInt32(9f));
                            ClientTypesWM.UI.ColorSchemes.StyleProvider.TitleFontSize = clientController.Options.GetValue_Int32("interface_title_font_size",
                                Convert.ToInt32(9f));
                            ClientTypesWM.UI.ColorSchemes.StyleProvider.ListFontSize = clientController.Options.GetValue_Int32("interface_list_font_size",
                                Convert.ToInt32(9f));
                            ClientTypesWM.UI.ColorSchemes.StyleProvider.ButtonsFontSize = clientController.Options.GetValue_Int32("interface_button_font_size",
                                Convert.ToInt32(10f));

                            // Subscribed only after player exists, since the handler uses it at
                            // once.
                            clientController.OnSignal += new OnSignalDelegate(clientController_OnSignal);
                            
                            mainForm = new MainForm();
                            mainForm.TaxiServerRepresenter = taxiServerReperesenter;
                            mainForm.DriverTerminalClientController = clientController;

                            // All hosts are assigned before SetInitialState, so they are already
                            // in place when the first state is applied.
                            taxiServerReperesenter.TerminalHost = mainForm;
                            clientController.TerminalGPSHost = mainForm;
                            RepresenterForTerminalState.HostForm = mainForm;

                            clientController.SetInitialState(VelsaLix.Terminals.TerminalState.Disconnected);

                            // Blocks until the main form closes. The cleanup lines below run only
                            // after that.
                            Application.Run(mainForm); 
                            
                            // A new delegate instance still removes the earlier handler, because
                            // delegate removal matches on target and method.
                            clientController.OnSignal -= new OnSignalDelegate(clientController_OnSignal);    
                            ClientTypesWM.PowerControl.PowerMethods.Stop();
                        }
                    }
                    catch (Exception err)
                    {
                        // This catch covers everything from startup through the end of
                        // Application.Run. The error is logged, and its message is also shown to
                        // the user.
                        ExceptionUtils.Process("Ошибка при запуске программы", err);
                        MessageBox.Show(string.Format("Ошибка при запуске программы:{0}{1}", Environment.NewLine, err.Message));
                    }
                }
            }
            finally
            {
                // Runs even when startup failed, restoring the volume saved before the logger was
                // opened.
                SignalPlayer.SignalVolume = saveSignalVolume;
            }
        }

        /// <summary>
        /// While the terminal is OnOrder, CONNECTION_LOST and CONNECTION_RESTORE are dropped. Every
        /// other signal, and these two in any other state, goes to the player.
        /// </summary>
        static void clientController_OnSignal(SignalForTerminal signal)
        {
            if (taxiClientController != null && taxiClientController.CurrentTerminalState == VelsaLix.Terminals.TerminalState.OnOrder)
            {
                if (signal == SignalForTerminal.CONNECTION_LOST || signal == SignalForTerminal.CONNECTION_RESTORE)
                {
                    return;// нет сигнала о потере/возобновлении связи на занятом экипаже
                }
            }
            player.ProcessSignal(signal);
        }

        /// <summary>
        /// Plays the NewOrder signal whatever the sender and event arguments are.
        /// </summary>
        static void clientController_OnChangedNewOrderSignal(object sender, EventArgs e)
        {
            player.ProcessSignal(SignalForTerminal.NewOrder);
        }

        /// <summary>
        /// Set as Packet.ExternalWriteLog at startup, and passes each message unchanged to
        /// l.WriteSafeMsg.
        /// </summary>
        private static void PacketExternalWriteLog(string message)
        {
            l.WriteSafeMsg(message);
        }
    }
}
