using System;

namespace VelsaLix.Terminals
{
    /// <summary>
    /// Option ids sent by the server. The trailing comment on a member names the value type it
    /// carries.
    /// </summary>
    public enum TerminalOptionsFromServer
    {
        /// <summary>
        /// Unknown is -1, and 0, 1 and 33 have no member. So default(TerminalOptionsFromServer) is
        /// 0, which names no option.
        /// </summary>
        Unknown                       = -1,
        SendGpsData                   =  2, //bool
        SendGpsDataInterval           =  3, //int
        CurrentDomainTimeDelta        =  4, //int
        ServicePhones                 =  5, //string ("0=&1=;&2=" & ДВЕ)
        OnOrderCommandProcessingInfo  =  6, //string (_GUID_order#msg), или пустые скобки "()"
        ManualMargins                 =  7, //bool
        UseTaxometerEvenNoGPS         =  8, //bool
        AllowDriverToCallIntoDispatch =  9, //bool
        DispatchPhoneNumberForDrivers = 10, //string
        RoundOrderCostType            = 11, //int
        RoundOrderCostValue           = 12, //int
        ServersList                   = 13, //string
        HideServerAddress             = 14, //bool
        HideLogin                     = 15, //bool
        HidePassword                  = 16, //bool
        PingInterval                  = 17, //int
        PingCheckInterval             = 18, //int
        //Кнопки, коды которых не показывать при нажатии (скрываются быстрые кнопки и пункты меню, которым назначены эти коды) bool
        HideButtonCodes               = 19, //bool
        BacklightProcessing           = 20, //byte, Битовая маска состояния подсветки см enum Terminal_BacklightConrol.TerminalBacklighProcessing. 
        /// <summary>
        /// Eight numbers, each ended by ';', in the order shown: four driver values, then four
        /// dispatcher values. The trailing ';' makes Split(';') return nine parts, the last empty;
        /// e.g. "6;0;21;30;7;0;20;0;" splits into 6, 0, 21, 30, 7, 0, 20, 0 and "".
        /// </summary>
        AutoSwitchBacklightRules      = 21, //driverRuleSunHour.ToString() + ";" + driverRuleSunMinutes.ToString() + ";" + driverRuleSunsetHour.ToString() + ";" + driverRuleSunsetMinutes.ToString() + ";" + dispatcherRuleSunHour.ToString() + ";" + dispatcherRuleSunMinutes.ToString() + ";" + dispatcherRuleSunsetHour.ToString() + ";" + dispatcherRuleSunsetMinutes.ToString() + ";";
        AutoSwitchBacklightTheme_Day  = 22, //int
        AutoSwitchBacklightTheme_Night= 23, //int
        Signaling_DisableSignals      = 24, //bool 
        Interface_DisableElements     = 25, //bool 
        Interface_ShowListItemsDelimeter = 26,//bool
        DeviceLogEnable = 27,
        HideAutodistribTime=28,

        AllowDirectCallToClient       = 29,

        CanTakeOrderOnlyInDescription = 30,

        ColorizePrettyAreas = 31,

        MinTimeWithClient = 32,

        DefaultButton_WatingOrders = 34,
        DefaultButton_TakeOrder = 35,
        DefaultButton_HasLeft = 36,
        DefaultButton_Rode = 37,
        DefaultButton_WithClient = 38,
        DefaultButton_Finish = 39,

        YaLocator_APIKey = 40,

        FreeMMS_ImageDimension = 41,

        /// <summary>
        /// Each TableHash_* name mirrors a TerminalTableId member, e.g. TableHash_StandartMessages
        /// with StandartMessages (83), and TableHash_OnOrder_WithClient_LeftButtons with
        /// Buttons_OnOrder_WithClient_Left (87). The option numbers differ from the table ids.
        /// </summary>
        TableHash_AreasContextMenuCommands = 42,
        TableHash_Connected_Buttons = 43,
        TableHash_Connected_ButtonsYesterday = 44,
        TableHash_StandartMessages = 45,
        TableHash_StandartMessages_LeftButtons = 46,
        TableHash_StandartMessages_RightButtons = 47,

        TableHash_OnOrder_WithClient_LeftButtons = 48,
        TableHash_OnOrder_OrderComplited_LeftButtons = 49,
        TableHash_OnOrder_HasLeft_LeftButtons = 50,
        TableHash_OnOrder_PreWaitingClient_LeftButtons = 51,
        TableHash_OnOrder_WaitingClient_LeftButtons = 52,

        OfflineKmFactor = 53,
        RefreshAreasIntervalSec = 54,

        TableHash_OnOrder_TookOrder_LeftButtons = 55,
        AutoShowMap_Distance_Meters = 56,

        ServerVersion = 57,

        FreeMMS_ImageDimension_Height = 58,
        FreeMMS_ImageDimension_Width = 59,

        DriverInfo_PhotoHeght      = 60, // byte
        DriverInfo_Rating          = 61, // int
        DriverInfo_Settlement      = 62, // int
        DriverInfo_Score           = 63, // int
        DriverInfo_Balance         = 64, // int
        DriverInfo_RefreshIntervalSec  = 65, // int
        DriverInfo_PhotoSize       = 66, // int (0 - нет фотографии, иначе ее размер в байтах)
        DriverInfo_PhotoHash       = 67, // int (0 - нет фотографии, иначе ее хеш)
        DriverInfo_PhotoWidth      = 689, // int
        DriverInfo_Guid            = 69, // Guid
        DriverInfo_WebApiPort      = 70, // int
        DriverInfo_AllowRating     = 71, // bool
        DriverInfo_AllowPhoto      = 72, // bool
    }
}
