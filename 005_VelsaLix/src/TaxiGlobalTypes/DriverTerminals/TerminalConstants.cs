/*
 * Numeric codes for terminals: SignalForTerminal names the events that can signal the driver,
 * numbered 0 to 14, and TerminalOptionId gives each terminal option a fixed id.
 */
using Communications;

namespace TaxiGlobalTypes.DriverTerminals
{
    public enum SignalForTerminal
    {
        None = 0,
        NewOrder = 1,
        NEW_ORDER_ASSIGN = 2,
        MESSAGE = 3,
        SET_SIGNAL_INDICATOR = 4,
        CONNECTION_LOST = 5,
        CONNECTION_RESTORE = 6,
        GPS_LOST = 7,
        GPS_RESTORE = 8,
        ASSIGN_BOOKING_ORDER = 9,
        BALANCE_ALERT = 10,
        BALANCE_LEFT = 11,
        ASSIGNED_CAKE = 12,
        ASSIGNED_KNOUTE = 13,
        WinTrip = 14
    }

    /// <summary>
    /// Ids are explicit and leave many numbers unused, such as 4, 72 to 75, 130, 133 and 137.
    /// BluetoothName, CommAddr and PersonalUpdatePath get 6, 7 and 8 by counting on from
    /// BluetoothAddr = 5.
    /// </summary>
    public enum TerminalOptionId
    {
        Login = 1,
        Password = 2,
        Ip = 3,
        
        BluetoothAddr = 5,
        BluetoothName,
        CommAddr,
        PersonalUpdatePath,

        FontSize = 65,
        FontSizeMenu = 66,

        GpsCurrentProvider = 67,
        OrderNotifMode = 68,
        OrderNotifVol = 69,

        ColorScheme = 70,

        /// <summary>
        /// Declared before LeftIdentInCaption but numbered 76; member order does not affect the
        /// values.
        /// </summary>
        TaxometerSaveCacheOnServerInterval = 76,

        LeftIdentInCaption = 71,

        AvgSpeedPoints = 77,

        PdaMenuHeight = 78,
        PdaMenuItemHeight = 79,
        PdaListItemHeight = 80,

        BacklightRefreshInterval = 81,
        BacklightBrightness = 82,
        NewOrderNotifyUseVibrationSec = 83,
        NewOrderNotifyUseBlinkCount = 84,

        GpsRememberBluetooth = 128,

        FullScreen = 129,

        PdaMode = 131,
        BacklightRefreshAuto = 132,

        NewOrderNotifyUseSound = 134,
        NewOrderNotifyUseVibration = 135,
        NewOrderNotifyUseBlink = 136,

        HideLogin = 138,
        HidePassword = 139,
        HideSrverAdress = 140,

        MidiFirst = 141,

        /// <summary>
        /// Each Signal_ id equals MidiFirst (141) plus the matching SignalForTerminal value:
        /// Signal_NewOrder is 141 + 1 = 142, and Signal_WinTrip is 141 + 14 = 155.
        /// </summary>
        Signal_NewOrder = 142,
        Signal_NewOrderAssign = 143,
        Signal_Message = 144,
        Signal_Indicator = 145,
        Signal_ConnectionLost = 146,
        Signal_ConnectionRestore = 147,
        Signal_GPSLost = 148,
        Signal_GPSRestore = 149,
        Signal_BookingOrder = 150,
        Signal_BalanceAlert = 151,
        Signal_BalanceLeft = 152,
        Signal_AssignedCake = 153,
        Signal_AssignedKnoute = 154,
        Signal_WinTrip = 155
    }
}
