/*
 * String keys for terminal options: servers, login and password, color scheme, GPS port settings,
 * font sizes, the new-order sound, per-signal sound flags and melodies, and flags for hiding
 * connection fields. Changing a value changes the key text everywhere the constant is used, while
 * renaming a constant does not.
 */
namespace Max
{
    public static class TaxiOptions
    {
        public const string SERVERS = "servers";
        public const string LOGIN = "login";
        public const string PASSWORD = "password";

        public const string COLORS_CHEME = "color_scheme";

        
        /// <summary>
        /// Port, baud rate and the two alternative-connection flags, paralleling the properties of
        /// IOptionsGPSView.
        /// </summary>
        public const string GPS_COMM_PORT = "gps_comm_port";
        public const string GPS_COMM_BAUD_RATE = "gps_comm_baud_rate";
        public const string GPS_COMM_ALT_CONN = "gps_comm_alt_conn";
        public const string GPS_COMM_ALT_CONN_CE = "gps_comm_alt_conn_ce";

        public const string INTERFACE_MENU_FONT_SIZE = "interface_menu_font_size";
        public const string INTERFACE_TITLE_FONT_SIZE = "interface_title_font_size";
        public const string INTERFACE_LIST_FONT_SIZE = "interface_list_font_size";
        public const string INTERFACE_BUTTON_FONT_SIZE = "interface_button_font_size";

        /// <summary>
        /// Single keys for the new-order sound, separate from the numbered per-signal keys below.
        /// </summary>
        public const string PLAY_SOUND = "play_melody_for_new_order";
        public const string FILE_MELODY_FOR_NEW_ORDER = "file_melody_for_new_order";
        public const string PLAY_SOUND_VOLUME = "melody_volume_for_new_order";

        /// <summary>
        /// The number ending each PLAY_SOUND_FOR_ key equals the SignalForTerminal value of the
        /// same event; for example, NEW_ORDER_ASSIGN is 2 and uses PLAY_SOUND_FOR_2.
        /// SignalForTerminal.None (0) has no key.
        /// </summary>
        public const string PLAY_SOUND_FOR_NEW_ORDER = "PLAY_SOUND_FOR_1";
        public const string PLAY_SOUND_FOR_NEW_ORDER_ASSIGN = "PLAY_SOUND_FOR_2";
        public const string PLAY_SOUND_FOR_MESSAGE = "PLAY_SOUND_FOR_3";
        public const string PLAY_SOUND_FOR_SET_SIGNAL_INDICATOR = "PLAY_SOUND_FOR_4";
        public const string PLAY_SOUND_FOR_CONNECTION_LOST = "PLAY_SOUND_FOR_5";
        public const string PLAY_SOUND_FOR_CONNECTION_RESTORE = "PLAY_SOUND_FOR_6";
        public const string PLAY_SOUND_FOR_GPS_LOST = "PLAY_SOUND_FOR_7";
        public const string PLAY_SOUND_FOR_GPS_RESTORE = "PLAY_SOUND_FOR_8";
        public const string PLAY_SOUND_FOR_ASSIGN_BOOKING_ORDER = "PLAY_SOUND_FOR_9";
        public const string PLAY_SOUND_FOR_BALANCE_ALERT = "PLAY_SOUND_FOR_10";
        public const string PLAY_SOUND_FOR_BALANCE_LEFT = "PLAY_SOUND_FOR_11";
        public const string PLAY_SOUND_FOR_ASSIGNED_CAKE = "PLAY_SOUND_FOR_12";
        public const string PLAY_SOUND_FOR_ASSIGNED_KNOUTE = "PLAY_SOUND_FOR_13";
        public const string PLAY_SOUND_FOR_WINTRIP = "PLAY_SOUND_FOR_14";
        
// melody

        public const string MELODY_NEW_ORDER = "MELODY_1";
        /// <summary>
        /// The MELODY_ keys follow the same numbering, so MELODY_n and PLAY_SOUND_FOR_n belong to
        /// one signal, and adding a signal means adding a key to each series.
        /// </summary>
        public const string MELODY_NEW_ORDER_ASSIGN = "MELODY_2";
        public const string MELODY_MESSAGE = "MELODY_3";
        public const string MELODY_SET_SIGNAL_INDICATOR = "MELODY_4";
        public const string MELODY_CONNECTION_LOST = "MELODY_5";
        public const string MELODY_CONNECTION_RESTORE = "MELODY_6";
        public const string MELODY_GPS_LOST = "MELODY_7";
        public const string MELODY_GPS_RESTORE = "MELODY_8";
        public const string MELODY_ASSIGN_BOOKING_ORDER = "MELODY_9";
        public const string MELODY_BALANCE_ALERT = "MELODY_10";
        public const string MELODY_BALANCE_LEFT = "MELODY_11";
        public const string MELODY_ASSIGNED_CAKE = "MELODY_12";
        public const string MELODY_ASSIGNED_KNOUTE = "MELODY_13";
        public const string MELODY_WINTRIP = "MELODY_14";

// из секции others
        public const string OPTION_HIDE_LOGIN = "OPTION_HIDE_LOGIN";
        /// <summary>
        /// Each OPTION_HIDE_ key uses its own name as its text; TerminalOptionId has the similarly
        /// named HideLogin, HidePassword and HideSrverAdress with numeric ids.
        /// </summary>
        public const string OPTION_HIDE_PASSWORD = "OPTION_HIDE_PASSWORD";
        public const string OPTION_HIDE_SERVER_ADDRESS = "OPTION_HIDE_SERVER_ADDRESS";



    }
}
