/*
 * Declares the contracts between terminal screens and the code that drives them. ViewType names
 * each screen. Each interface lists what one screen accepts through set-only properties and
 * Set/Update methods, and what it reports back through events built on the delegates here. Screens
 * for orders, lists, messages, indicators and GPS extend IDriverTerminalClientView, which adds a
 * command event, captions and a signal event to ITerminalClientView. The connection, about,
 * options and input screens extend ITerminalClientView directly. List and grid views also take on
 * ITableStorageUser, so they request table data through events and receive it through RecivedTable
 * calls. Interfaces without an access modifier are internal to the assembly.
 */
using System;
using System.Collections.Generic;
using ClientTypesWM;
using Max.Communications;
using Max.Client;
using VelsaLix.Terminals;
using Max.Resources;
using TaxiGlobalTypes.Terminals;
using TaxiGlobalTypes.DriverTerminals;
using GlobalTypes;

namespace Max
{
    namespace ViewRepresentersForStates
    {
        /// <summary>
        /// One value per screen, numbered 0 to 27 with no gaps, so default(ViewType) is Unknown.
        /// The numbers are explicit, so reordering members does not change them, but editing a
        /// number changes which member that number maps to.
        /// </summary>
        public enum ViewType
        {
            Unknown = 0,
            Options = 1,
            About = 2,
            OptionsNetwork = 3,
            OptionsNewOrder = 4,
            OptionsGPS = 5,
            OptionsColorScheme = 6,
            OptionsInterface = 7,
            OptionsOthers = 8,
            Connected = 9,
            Connecting = 10,
            Disconnected = 11,
            CustomizingList = 12,
            CustomizingMessage = 13,
            Indicators = 14,
            CustomSelect = 15,
            Selector = 16,
            Taxometer = 17 ,
            Order_WaitCost = 18,
            Order_Complited = 19,
            Order_CompliteInfo = 20,
            SendStandartMessage = 21,
            SendTextMessage = 22,
            SearchAreaByGPS = 23,
            IdleView = 24,
            GPSMonitor = 25,
            InputView = 26 ,
            CustomizingGrid = 27
        }


        /// <summary>
        /// Passes only the signal, with no sender; IDriverTerminalClientView.OnSignal is declared
        /// with it.
        /// </summary>
        public delegate void RaiseSignalDelegate(SignalForTerminal signal);
        public delegate void SendMessageDelegate(string message);
        /// <summary>
        /// Raised through IDriverTerminalClientView.OnExecuteCommand with an operation id alongside
        /// the command code.
        /// </summary>
        public delegate void ExecuteCommandDelegate(int idOperation, TerminalCommandCodes commandCode);
        /// <summary>
        /// Used by ITableStorageUser.OnGetTable. Unlike an ordinary event, the handler returns the
        /// table, so when several handlers are attached the raiser gets only the last one's result.
        /// </summary>
        public delegate TerminalTableDataInfo_Table RequetTableInfoDelegate(short idTable, int tableHash, bool checkHash);
        /// <summary>
        /// Row counterpart of the table request: a row is named by a string id within a short table
        /// id, and its hash is a byte rather than the int used for a whole table.
        /// </summary>
        public delegate TerminalTableDataInfo_Row RequetTableRowInfoDelegate(short idTable, string idRow, byte rowHash, bool checkHash);

        /// <summary>
        /// Numeric-entry dialog. It is IDisposable, so it should be disposed once input is
        /// finished.
        /// </summary>
        public interface IQueryInputView : IDisposable
        {
            /// <summary>
            /// Параметр задаёт для окна ввода значения, отображаемый ему текст ("50,00 р. Введите сумму, которую пассажир даёт в качестве чаевых").
            /// Это свойство устанавливается перед вызовом метода GetInputValue.
            /// </summary>
            string Prompt
            {
                set;
            }
            /// <summary>
            /// Этот метод вызывается для приглашения пользователя ввести числовое значение. 
            /// Возвращает false, если пользователь нажал кнопку Cancel и отказался от ввода, или true - если значение было введено и принято пользователем.
            /// </summary>
            /// <param name="inputValue">Вокозвращает введённое пользователем значение.</param>
            /// <returns></returns>
            bool GetInputValue(ref double inputValue);

            /// <summary>
            /// Read-write, so the WinForms form tied to this input view can be both supplied and
            /// read back.
            /// </summary>
            System.Windows.Forms.Form HostForm
            {
                get;
                set;
            }
        }

        #region Delegates
        /// <summary>
        /// Carries the string id of one picked item; ICustomizingListView exposes it as
        /// OnCustomListItemSelected.
        /// </summary>
        public delegate void CustomListItemSelectedDelegate(string idListItem);
        /// <summary>
        /// Carries the list id, the selected item ids as a list (so more than one may be passed)
        /// and the command code chosen with them; IBaseCustomizingListView.OnListItemSelected uses
        /// it.
        /// </summary>
        public delegate void CustomizingListItemSelectedDelegate(short idList, List<string> idListItems,TerminalCommandCodes selectedCommandCode); 
        /// <summary>
        /// Registers a wait for a table together with the ITableInfoListener to notify; the row
        /// variant on the next line takes no listener.
        /// </summary>
        public delegate void AddWaitTableInfoDelegate(short idTable,ITableInfoListener listener);
        public delegate void AddWaitTableRowInfoDelegate(short idTable,string idRow);
        /// <summary>
        /// Carries the waiting state as a single flag; ITableStorageUser.OnWaiting uses it.
        /// </summary>
        public delegate void WaitingDelegate(bool isWaiting);

        /// <summary>
        /// Seconds a message view shown with this timeout stays open before it closes itself.
        /// </summary>
        static class MessageViewTimeout
        {
            public const int ShowMessageViewSpecifiedTimeout = 10;
        }

        #endregion Delegates


        #region Interfaces

        /// <summary>
        /// Base for the screens that issue commands: besides ITerminalClientView it raises commands
        /// and signals as events. Caption and GlobalCaption are set-only, so callers cannot read
        /// back what a view displays.
        /// </summary>
        public interface IDriverTerminalClientView : ITerminalClientView
        {
            event ExecuteCommandDelegate OnExecuteCommand;
            string Caption
            {
                set;
            }
            string GlobalCaption
            {
                set;
            }
            event RaiseSignalDelegate OnSignal;
        }

        /// <summary>
        /// UseDoubleSelect can be read and written, unlike the set-only captions inherited from
        /// IDriverTerminalClientView.
        /// </summary>
        interface IBaseListView : IDriverTerminalClientView
        {
            bool UseDoubleSelect
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Shared by list and grid views. It joins the list contract with ITableStorageUser, so an
        /// implementation both raises table requests and receives tables. SetCustomListParams and
        /// GetCustomListParams pass the same descriptor type in and out, and IdList is read-only.
        /// </summary>
        interface IBaseCustomizingListView : IBaseListView, ITableStorageUser
        {
            event CustomizingListItemSelectedDelegate OnListItemSelected;
            void SetCustomListParams(CustomizingListViewDescriptor customizingListDescriptor);
            CustomizingListViewDescriptor GetCustomListParams();
            short IdList
            {
                get;
            }
            void UpdateContent(CustomizingListViewDescriptor customizingListDescriptor);
            /// <summary>
            /// Takes the same default item and item collection that CustomListUpdateDelegate
            /// carries. That delegate also carries a list id, which a caller can compare with
            /// IdList before calling.
            /// </summary>
            void UpdateContent(string defultItem, IdStringUniqueCollection listItems);
            /// <summary>
            /// Takes the same item list that OnUpdateCustomSelectDelegate and
            /// OnUpdateCustomSelectListDelegate carry.
            /// </summary>
            void UpdateCustomSelect(List<CustomListItem> updateItems);
        }

        interface ICustomizingListView : IBaseCustomizingListView, ITableStorageUser
        {       
            /// <summary>
            /// Adds a single-item selection event next to the multi-item OnListItemSelected
            /// inherited from IBaseCustomizingListView.
            /// </summary>
            event CustomListItemSelectedDelegate OnCustomListItemSelected;         
        }

        /// <summary>
        /// Declares no members, so a grid view has exactly the contract of
        /// IBaseCustomizingListView; being a separate type, it can still be told apart with an is
        /// check.
        /// </summary>
        interface ICustomizingGridView : IBaseCustomizingListView
        {
        }

        /// <summary>
        /// Message screen: configured from a descriptor, after which its text is replaced through
        /// UpdateMessage and its display time is set through ShowingTimeout.
        /// </summary>
        public interface ICustomMessageClientView : IDriverTerminalClientView
        {
            void SetCustomMessageParams(CustomizingMessageViewDescriptor customMessageDescriptor);
            int ShowingTimeout
            {
                set;
            }
            void UpdateMessage(string newMessage);
        }

        /// <summary>
        /// Extends ITerminalClientView directly, so it has no command or signal events. It reports
        /// its four actions (connect, options, about, GPS) as plain EventHandler events.
        /// </summary>
        interface IDisconnectedClientView : ITerminalClientView
        {
            event EventHandler OnConnect;
            event EventHandler OnOptions;
            event EventHandler OnAbout;
            event EventHandler OnGPS;
        }

        interface IConnectedClientView : IDriverTerminalClientView
        {
        }

        /// <summary>
        /// NextConnectAttempt is a call into the view, while OnCancelConnection is an event raised
        /// out of it.
        /// </summary>
        interface IViewConnecting : ITerminalClientView
        {
            void NextConnectAttempt();
            event EventHandler OnCancelConnection;
        }

        /// <summary>
        /// The event carries no on/off flag, so a handler has to work out the new GPS state itself.
        /// </summary>
        public interface IViewGPSMonitor : IDriverTerminalClientView
        {
            event EventHandler OnTurnOnOffGPS;
        }

        public interface ISearchAreaByGPS : IDriverTerminalClientView
        {
            void AddMessage(string message);
            void UpdateLastMessage(string message);
        }

        /// <summary>
        /// All five values are set-only ints, so nothing can be read back through this interface.
        /// Any derived figure, such as a cost from minutes, has to be computed before it is set.
        /// </summary>
        public interface IWaitCostClientView : IDriverTerminalClientView
        {
            int TotalWaitCost
            {
                set;
            }
            int TotalWaitMinutes
            {
                set;
            }
            int FreeWaitMinutes
            {
                set;
            }
            int PaimentMinutes
            {
                set;
            }
            int PaimentMinuteCost
            {
                set;
            }
        }

        /// <summary>
        /// SetPrice and SetIntervalType have the same signatures as ChangedTaxometerPriceDelegate
        /// and ChangedTaxometerIntervalTypeDelegate in Max.Client, so they can be attached to those
        /// events directly as method groups.
        /// </summary>
        public interface ITaxometerView : IDriverTerminalClientView
        {
            void SetParams(TaxometerViewDescriptor taxometerViewParams);
            void SetPrice(int newPrice);
            void SetIntervalValue(object calcType);
            void SetIntervalType(TaxometerIntervalType newIntervalType, object value);
            /// <summary>
            /// Takes the command code to remove and the code to put in its place.
            /// </summary>
            void ReplaceCommand(TerminalCommandCodes teminalCommandCodeOld, TerminalCommandCodes teminalCommandCodeNew);
            void ChangeTaxometerOptions(TaxometerOptionsOnTerminal taxometerOptions);
            
        }
        
        /// <summary>
        /// One event per options page. OptionsPageType lists the same pages plus Others, which has
        /// no event here.
        /// </summary>
        interface IOptionsClientView : ITerminalClientView
        {
            event EventHandler OnOptionsNetwork;
            event EventHandler OnOptionsNewOrder;
            event EventHandler OnOptionsGPS;
            event EventHandler OnOptionsColorScheme;
            event EventHandler OnOptionsInterface;
            event EventHandler OnOptionsResetOptions;            
            event EventHandler OnOptionsBack;
        }
        interface IAboutClientView : ITerminalClientView
        {
            string ProductName
            {
                get;
                set;
            }
            string ProductVersion
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Base of the five options-page views below, which all share this one OnCloseSave event.
        /// </summary>
        interface IOptionsPartClientView : ITerminalClientView
        {
            event EventHandler OnCloseSave;
        }

        public interface IIndicatorsClientView : IDriverTerminalClientView
        {
            void SetIndicatorsParams(IndicatorsViewDescriptor indicatorsViewDescriptor);
        }

        public interface IIdleView : IIndicatorsClientView
        {
        }

         /// <summary>
         /// Login, Password and Servers parallel the LOGIN, PASSWORD and SERVERS keys in
         /// TaxiOptions.
         /// </summary>
         interface IOptionsNetworkClientView : IOptionsPartClientView
        {
            string Login
            {
                get;
                set;
            }
            string Password
            {
                get;
                set;
            }
            string Servers
            {
                get;
                set;
            }
        }
        interface IOptionsNewOrder : IOptionsPartClientView
        {
            bool PlaySoundOnNewOrder
            {
                get;
                set;
            }
            
            int SoundVolumeForNewOrder
            {
                get;
                set;
            }
            /// <summary>
            /// Set-only upper bound for SoundVolumeForNewOrder; the interface itself does not
            /// enforce the range.
            /// </summary>
            int SoundVolumeForNewOrderMax
            {
                set;
            }
            string SoundFileNameForNewOrder
            {
                get;
                set;
            }
            event EventHandler OnChangedNewOrderSignal;
            /// <summary>
            /// These per-signal methods take the signal as a byte. SignalForTerminal values run 1
            /// to 14 and fit that range, which is the same numbering as the PLAY_SOUND_FOR_n and
            /// MELODY_n keys in TaxiOptions.
            /// </summary>
            bool IsExecSignal(byte signal);
            void SetExecSignal(byte signal, bool value);
            string GetSignalFile(byte signal);
            void SetSignalFile(byte signal, string value);
        }
        interface IOptionsGPSView : IOptionsPartClientView
        {
            void SetAvalibleGPSSources(List<string> sources);

            /// <summary>
            /// GPS должны хранить в настройках точку иперыёма не в читаемом виде ("COM1"), а в виде ИД ("0")
            /// </summary>
            string CurrentGPSSource
            {
                get;
                set;
            }
            void SetAvalibleCommBaudRates(List<string> baudRates);
            string CurrentBaudRate
            {
                get;
                set;
            }
            bool UseAlternativeCommConnection
            {
                get;
                set;
            }
            /// <summary>
            /// A flag separate from UseAlternativeCommConnection, paralleling the
            /// GPS_COMM_ALT_CONN_CE key beside GPS_COMM_ALT_CONN in TaxiOptions.
            /// </summary>
            bool UseAlternativeCommConnectionCE
            {
                get;
                set;
            }

            
        }
        /// <summary>
        /// Four font sizes, paralleling the four INTERFACE_*_FONT_SIZE keys in TaxiOptions.
        /// </summary>
        interface IOptionsInterface : IOptionsPartClientView
        {
            int MenuFontSize
            {
                get;
                set;
            }
            int TitleFontSize
            {
                get;
                set;
            }
            int ListFontSize
            {
                get;
                set;
            }
            int ButtonsFontSize
            {
                get;
                set;
            }
        }

        /// <summary>
        /// AddColorSchemeInfo takes a scheme with an int id, its provider and its name;
        /// CurrentColorSchemeId holds an id of the same kind.
        /// </summary>
        interface IColorSchemeView : IOptionsPartClientView
        {
            int CurrentColorSchemeId
            {
                get;
                set;
            }
            void AddColorSchemeInfo(int idStyle, ClientTypesWM.UI.ColorSchemes.StyleProvider styleProvider, string styleName);
        }


        /// <summary>
        /// Text and indicator lines are added one at a time, and ResetContent clears them. The
        /// margin command is added and removed through a pair of calls.
        /// </summary>
        interface ICompliteOrderInfoView : IDriverTerminalClientView
        {
            void AddTextLine(string text);
            void AddIndicatorLine(int value);
            void ResetContent();

            void SetCompliteInfoOrderParams(CompliteOrderInfoViewDescriptor viewDescriptor);

            void AddRemoveMarginCommand();
            void DeleteRemoveMarginCommand();
        }

        /// <summary>
        /// Has the same text-line and margin-command calls as ICompliteOrderInfoView but no
        /// indicator lines, and is configured through its own descriptor type.
        /// </summary>
        interface IComplitedOrderView : IDriverTerminalClientView
        {
            void SetComplitedOrderParams(ComplitedOrderViewDescriptor complitedOrderDescriptor);
            void AddRemoveMarginCommand();
            void DeleteRemoveMarginCommand();
            void AddTextLine(string text);
            void ResetContent();
        }

        public interface ISendTextMessageView : IDriverTerminalClientView
        {              
            event SendMessageDelegate OnSendMessage;            
        }

        /// <summary>
        /// Extends the text view. OnGetStandartMessages carries no data; the list arrives through
        /// SetStandartMessages, whose List&lt;string&gt; matches StandartMessagesRecivedDelegate.
        /// </summary>
        public interface ISendStandartMessageView : ISendTextMessageView
        {
            event EventHandler OnGetStandartMessages;
            void SetStandartMessages(List<string> standartMessages);
        }

        /// <summary>
        /// Each property mirrors one parameter of InputValuesRequestDeleagte (operationId, caption,
        /// showCancelButton, textOk, textCancel, needAnswer, inputValuesInfo), so a handler of that
        /// request can copy it onto a view field by field. Caption and ShowCancelButton are
        /// set-only; the rest can be read back.
        /// </summary>
        public interface IInputView : ITerminalClientView
        {            
            string Caption
            {
                set;
            }
            bool ShowCancelButton
            {
                set;
            }
            int OperationId
            { 
                get; 
                set;
            }
            string TextOk
            {
                get;
                set;
            }
            string TextCancel
            {
                get;
                set;
            }
            bool NeedAnswer
            {
                get;
                set;
            }
            List<InputValueInfo> InputValueInfos
            {
                get;
                set;
            }
            List<InputValueInfo> GetInputValueInfosForSend();
        }

        #endregion
    }
}
