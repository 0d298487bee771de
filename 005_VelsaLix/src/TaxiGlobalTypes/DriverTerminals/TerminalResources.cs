/*
 * Declares three enums that describe resources for driver terminals: the terminal platform, the
 * kind of resource, and the numeric id of each resource item. The item ids are grouped into
 * numeric bands that follow the resource kinds: text ids run from 1 to 351, sound ids from 10100
 * to 10314, image ids from 20000 to 22005, and system items from 30000 to 30007, plus one item at
 * 20007. Within the image band, platform-specific variants are told apart by the thousands digit,
 * with Java, Android and WM variants. Within the sound band, the hundreds digit gives the audio
 * format and the last two digits give the event.
 */
namespace TaxiGlobalTypes.DriverTerminals
{
	/// <summary>
	/// Типы терминалов водителя
	/// </summary>
	public enum TerminalType
	{
		/// <summary>
		/// Zero is the default value of any enum field, so a TerminalType that was never assigned
		/// reads as Unknown.
		/// </summary>
		Unknown = 0,    // Не определен
		Java = 1,       // Java
		WinMobile = 2,  // WinMobile
		Android = 3,	// Android
		/// <summary>
		/// AndroidExt has its own value 4, separate from Android's 3, so a check for equality with
		/// Android does not match AndroidExt.
		/// </summary>
		AndroidExt = 4, // Android
	}

	/// <summary>
	/// Типы ресурсов
	/// </summary>
	public enum TerminalResourceType
	{
		/// <summary>
		/// As with TerminalType, an unassigned TerminalResourceType field holds 0 and reads as
		/// Unknown.
		/// </summary>
		Unknown = 0,	// Не определен
		/// <summary>
		/// Each kind below matches one numeric band of TerminalResourceItemIds. Text matches the
		/// small ids from 1 up, Sound matches 10100–10314, and Image matches 20000–22005.
		/// </summary>
		Text = 1,       // Текстовый ресурс
		Sound = 2,      // Аудио ресурс
		Image = 3       // Изображение
	}

	/// <summary>
	/// Идентификаторы ресурсов
	/// </summary>
	public enum TerminalResourceItemIds : short 
    {
    /// <summary>
    /// The enum is backed by short, so every member must fit in −32768..32767. The largest value
    /// here is 30007, and a constant such as 32768 would not compile. Every value in this enum is
    /// distinct, so converting a value back to its name yields one member name and never an alias.
    /// </summary>
    Unknown  =  0,    // Не определен
        
    // Изображения
    Image_Screen = 20000,         // Фоновое изображение экрана
    /// <summary>
    /// Ids 20000–20003 have no platform in their names, unlike the Yandex and Exchange images below
    /// them, which come in one variant per platform.
    /// </summary>
    Image_Menu = 20001,           // Фоновое изображение меню
    Image_Wait = 20002,           // Фоновое изображение ожидания
    Image_Check = 20003,          // Изображение чек-бокса
    /// <summary>
    /// Platform variants share the last digit and differ only in the thousands digit. Yandex images
    /// end in 4 and Exchange images end in 5. Java uses 20xxx, Android 21xxx and WM 22xxx. For
    /// example, Image_Android_Yandex is 20004 + 1000 = 21004, and Image_WM_Exchange is 20005 + 2000
    /// = 22005.
    /// </summary>
    Image_Java_Yandex = 20004,    // Фоновое изображение для Яндекса для Java
    Image_Java_Exchange = 20005,  // Фоновое изображение для Обмена для Java
    /// <summary>
    /// The Android pair sits at 21004/21005. Ids 21000–21003 are not defined, so the generic
    /// screen, menu, wait and check images exist only in the 20000 series.
    /// </summary>
    Image_Android_Yandex = 21004, // Фоновое изображение для Яндекса для Android
    Image_Android_Exchange = 21005,// Фоновое изображение для Обмена для Android
    /// <summary>
    /// The WM pair follows the same pattern at 22004/22005, with no ids defined for 22000–22003.
    /// </summary>
    Image_WM_Yandex = 22004,      // Фоновое изображение для Яндекса для WM
    Image_WM_Exchange = 22005,    // Фоновое изображение для Обмена для WM
  
    // Cледующие интервалы идентификаторов связываются
    // с индексами индикаторов и состояниями
    // SignalIndicatorsType или TerminalSoundNotificationTypeId.

    Sound_DefaultMp3                 = 10100,          
    /// <summary>
    /// The MP3 band has base 10100, which is Sound_DefaultMp3. Each event sits at base + offset,
    /// with offsets 1 to 14. For example, NewOrder is 10100 + 1 = 10101 and WinTrip is 10100 + 14 =
    /// 10114.
    /// </summary>
    Sound_Mp3_NewOrder               = 10101,
    Sound_Mp3_NewOrderAssign         = 10102,
    Sound_Mp3_Message                = 10103,
    Sound_Mp3_SignalIndicator        = 10104,
    Sound_Mp3_ConnectionLost         = 10105,
    Sound_Mp3_ConnectionRestore      = 10106,
    Sound_Mp3_GpsLost                = 10107,
    Sound_Mp3_GpsRestore             = 10108,
    Sound_Mp3_AssignBookingOrder     = 10109,
    Sound_Mp3_BalanceAlert           = 10110,
    Sound_Mp3_BalanceLeft            = 10111,
    Sound_Mp3_AssignedCake           = 10112,
    Sound_Mp3_AssignedKnoute         = 10113,
    Sound_Mp3_WinTrip                = 10114,
    
    /// <summary>
    /// The WAV band repeats the MP3 layout with base 10200. The same event keeps the same offset,
    /// so Sound_Wav_GpsLost is 10200 + 7 = 10207, matching Sound_Mp3_GpsLost at 10107.
    /// </summary>
    Sound_DefaultWav                 = 10200,
    Sound_Wav_NewOrder               = 10201,
    Sound_Wav_NewOrderAssign         = 10202,
    Sound_Wav_Message                = 10203,
    Sound_Wav_SignalIndicator        = 10204,
    Sound_Wav_ConnectionLost         = 10205,
    Sound_Wav_ConnectionRestore      = 10206,
    Sound_Wav_GpsLost                = 10207,
    Sound_Wav_GpsRestore             = 10208,
    Sound_Wav_AssignBookingOrder     = 10209,
    Sound_Wav_BalanceAlert           = 10210,
    Sound_Wav_BalanceLeft            = 10211,
    Sound_Wav_AssignedCake           = 10212,
    Sound_Wav_AssignedKnoute         = 10213,
    Sound_Wav_WinTrip                = 10214,
    
    /// <summary>
    /// The MIDI band uses base 10300 with the same offsets. An event's id in any format is
    /// therefore its format base plus its offset. For example, ConnectionRestore has offset 6,
    /// which gives 10106, 10206 and 10306.
    /// </summary>
    Sound_DefaultMidi                = 10300,
    Sound_Midi_NewOrder              = 10301,
    Sound_Midi_NewOrderAssign        = 10302,
    Sound_Midi_Message               = 10303,
    Sound_Midi_SignalIndicator       = 10304,
    Sound_Midi_ConnectionLost        = 10305,
    Sound_Midi_ConnectionRestore     = 10306,
    Sound_Midi_GpsLost               = 10307,
    Sound_Midi_GpsRestore            = 10308,
    Sound_Midi_AssignBookingOrder    = 10309,
    Sound_Midi_BalanceAlert          = 10310,
    Sound_Midi_BalanceLeft           = 10311,
    Sound_Midi_AssignedCake          = 10312,
    Sound_Midi_AssignedKnoute        = 10313,
    /// <summary>
    /// Each of the three sound bands lists the same fourteen events in the same order at offsets 1
    /// to 14. A new event keeps this pattern only if it is added at the same offset in all three
    /// bands.
    /// </summary>
    Sound_Midi_WinTrip               = 10314,
    
    // Текстовые ресурсы
    TX_ID_STR_UNKNOWN_INDICATOR_TYPE =   1,
    /// <summary>
    /// The text ids start at 1 and stay far below the sound band. The two indicator strings take
    /// ids 1 and 2, ahead of the options-form group that starts at 3.
    /// </summary>
    TX_ID_STR_UNKNOWN_INDICATOR_STATE = 2,
    
    // JavaLib > optionsForm    
    TX_ID_STR_FULL_SCREEN =                 3,
    /// <summary>
    /// The options-form group that starts at 3 is numbered in steps of one without gaps up to
    /// TX_ID_STR_NEON_THEME at 51.
    /// </summary>
    TX_ID_STR_FONT_SIZE =                   4,
    TX_ID_STR_FONT_SIZE_MENU =              5,
    TX_ID_STR_FONT_SMALL =                  6,
    TX_ID_STR_FONT_MEDIUM =                 7,
    TX_ID_STR_FONT_LARGE =                  8,
    TX_ID_STR_BACKLIGHT_CONTROL =           9,
    TX_ID_STR_PDA_MODE =                    10,
    TX_ID_STR_PRESS_SEARCH =                11,
    TX_ID_STR_GPS_BT_REMEMBER_DEVICE  =     12,
    TX_ID_STR_GPS_NO_PROVIDER =             13,
    TX_ID_STR_GPS_BT_PROVIDER =             14,
    TX_ID_STR_GPS_INT_PROVIDER =            15,
    TX_ID_STR_GPS_COMM_PROVIDER =           16,
    /// <summary>
    /// The sound-notification labels 17–30 list the same fourteen events in the same order as the
    /// sound offsets 1–14. The label id is therefore 16 plus the sound offset. For example, GpsLost
    /// has offset 7 and its label is TX_ID_STR_SOUND_NOTIFY_GPS_LOST at 23.
    /// </summary>
    TX_ID_STR_SOUND_NOTIFY_NEW_ORDER =      17,
    TX_ID_STR_SOUND_NOTIFY_NEW_ORDER_ASSIGN =           18,
    TX_ID_STR_SOUND_NOTIFY_MESSAGE =                    19,
    TX_ID_STR_SOUND_NOTIFY_SET_SIGNAL_INDICATOR =       20,
    TX_ID_STR_SOUND_NOTIFY_CONNECTION_LOST =            21,
    TX_ID_STR_SOUND_NOTIFY_CONNECTION_RESTORE =         22,
    TX_ID_STR_SOUND_NOTIFY_GPS_LOST =                   23,
    TX_ID_STR_SOUND_NOTIFY_GPS_RESTORE =                24,
    TX_ID_STR_SOUND_NOTIFY_ASSIGN_BOOKING_ORDER =       25,
    TX_ID_STR_SOUND_NOTIFY_BALANCE_ALERT =              26,
    TX_ID_STR_SOUND_NOTIFY_BALANCE_LEFT =               27,
    TX_ID_STR_SOUND_NOTIFY_ASSIGNED_CAKE =              28,
    TX_ID_STR_SOUND_NOTIFY_ASSIGNED_KNOUTE =            29,
    TX_ID_STR_SOUND_NOTIFY_WIN_TRIP =                   30,
    TX_ID_STR_BLINK_NOTIFY =                            31,
    TX_ID_STR_VIBRATE_NOTIFY =                          32,
    TX_ID_STR_SOUND_NOTIFY =                            33,
    /// <summary>
    /// The colour-scheme and theme names occupy the consecutive ids 34 to 51.
    /// </summary>
    TX_ID_STR_BLACK_ON_WHITE =                          34,
    TX_ID_STR_WHITE_ON_BLACK =                          35,
    TX_ID_STR_WHITE_ON_BLUE  =                          36,
    TX_ID_STR_PINK_SCHEME =                             37,
    TX_ID_STR_GREEN_SCHEME =                            38,
    TX_ID_STR_SAND_SCHEME =                             39,
    TX_ID_STR_HACKER_SCHEME =                           40,
    TX_ID_STR_AQUA_SCHEME =                             41,
    TX_ID_STR_GREEN_NIGHT_SCHEME =                      42,
    TX_ID_STR_OPERA_MINI_SCHEME =                       43,
    TX_ID_STR_ERGONOMIC_SCHEME =                        44,
    TX_ID_STR_GOLEM_SCHEME =                            45,
    TX_ID_STR_SNOWY_SCHEME =                            46,
    TX_ID_STR_BENTO_SCHEME =                            47,
    TX_ID_STR_QUAKE_SCHEME =                            48,
    TX_ID_STR_GREEN2_SCHEME =                           49,
    TX_ID_STR_SILVER_SCHEME =                           50,
    TX_ID_STR_NEON_THEME =                              51,
    /// <summary>
    /// Ids 52–58 cover the options section captions, followed at 59 onward by the pricing and order
    /// strings.
    /// </summary>
    TX_ID_STR_OPTIONS_SIGNALS =                         52,
    TX_ID_STR_OPTIONS_GPS =                             53,
    TX_ID_STR_OPTIONS_THEME_DAY =                       54,
    TX_ID_STR_OPTIONS_THEME_NIGHT =                     55,
    TX_ID_STR_OPTIONS_INTERFACE =                       56,
    TX_ID_STR_OPTIONS_OTHER =                           57,
    TX_ID_STR_OPTIONS_RESET_OPTIONS =                   58,
    TX_ID_STR_FOR =                                     59,
    TX_ID_STR_CURRENCY_SHORT =                          60,
    TX_ID_STR_FREEMIN =                                 61,
    TX_ID_STR_CONN_ERR_UNKNOWNPACKET =                  62,
    TX_ID_STR_CONN_ERR_NOACCESS =                       63,
    TX_ID_STR_CONN_ERR =                                64,
    TX_ID_STR_CONN_ERR_NEED_RESET =                     65,
    TX_ID_STR_SAVING_OPTIONS =                          66,
    TX_ID_STR_THEN =                                    67,
    TX_ID_STR_KM_SHORT =                                68,
    TX_ID_STR_PRICING_TOTALU =                          69,
    TX_ID_STR_PRICING_DRIVER =                          70,
    TX_ID_STR_PRICING_DISCOUNT_BY_CAMPAIGN =            71,
    TX_ID_STR_PRICING_TAXOMETER_TRIP_U =                72,
    TX_ID_STR_PRICING_MIN_COST =                        73,
    TX_ID_STR_PRICING_WAITING =                         74,
    TX_ID_STR_PRICING_STANDING =                        75,
    TX_ID_STR_PRICING_DRIVER_MANUAL =                   76,
    TX_ID_STR_PRICING_DRIVING =                         77,
    TX_ID_STR_PRICING_TRAFFIC =                         78,
    TX_ID_STR_PRICING_ORDER_COST =                      79,
    TX_ID_STR_MINUTE_SHORT =                            80,
    TX_ID_STR_PRICING_ADDED_BY_DRIVER =                 81,
    TX_ID_STR_PRICING_ERR =                             82,
    TX_ID_STR_PAYMENT_WAITING_COST =                    83,
    TX_ID_STR_FOR_WAITING_COST =                        84,
    TX_ID_STR_TOTAL_WAITING_TIME =                      85,
    TX_ID_STR_NONPAYMENT_WAITING_COST =                 86,
    TX_ID_STR_NEED_CONNECT_FOR_OPERATION =              87,
    TX_ID_STR_RESULT_ORDER_COST =                       88,
    TX_ID_STR_ORDER_EXECUTING =                         89,
    TX_ID_STR_TAXOMETER_SHOW_ERR =                      90,
    /// <summary>
    /// The numbering skips 91: TX_ID_STR_TAXOMETER_SHOW_ERR is 90 and this member is 92. Casting
    /// the number 91 to this enum gives a value with no member name, so the text ids cannot be
    /// treated as one unbroken range.
    /// </summary>
    TX_ID_STR_TAXOMETER_SHOW_ERR_NO_GPS =               92,
    TX_ID_STR_TAXOMETER_SHOW_ERR_GPS_OFF =              93,
    TX_ID_STR_FREE_AREA =                               94,
    TX_ID_STR_FREE_TIME =                               95,
    TX_ID_STR_TAXOMETER =                               96,
    TX_ID_STR_ORDER_DESCRIPTION =                       97,
    TX_ID_STR_MARGINS =                                 98,
    TX_ID_STR_NO_MANUAL_MARGINS =                       99,
    TX_ID_STR_ADDED_MARGINS =                           100,
    TX_ID_STR_CANT_CALL_TO_SPHONE =                     101,
    TX_ID_STR_CHANGE_STATE_NO_PROCESSING =              102,
    TX_ID_STR_TIME_TO_ARRIVE =                          103,
    TX_ID_STR_PAYMENT_WAITING_COST_U =                  104,
    TX_ID_STR_PRICING_WAITING_U =                       105,
    TX_ID_STR_WAITING_CLIENT =                          106,
    TX_ID_STR_YOU_DELAY_U =                             107,
    TX_ID_STR_HAS_LEFT =                                108,
    TX_ID_STR_ARRIVE_TIME =                             109,
    TX_ID_STR_TOOK_ORDER =                              110,
    TX_ID_STR_ORDER_COMPLITED =                         111,
    TX_ID_STR_TRIP_U =                                  112,
    TX_ID_STR_DISCOUNT_U =                              113,
    TX_ID_STR_TOTAL_FROM_YOU_U =                        114,
    TX_ID_STR_FROM_YOU_U =                              115,
    TX_ID_STR_IDLE =                                    116,
    TX_ID_STR_DISCOUNT_BY_WIN_TRIP =                    117,
    TX_ID_STR_THANKS =                                  118,
    TX_ID_STR_PRICING =                                 119,
    TX_ID_STR_KM =                                      120,
    TX_ID_STR_MINUTE =                                  121,
    TX_ID_STR_SET_MARGIN_VALUE_ERROR =                  122,
    TX_ID_STR_ORDER_COST_TOO_LESS =                     123,
    TX_ID_STR_SHOW_COUNT =                              124,
    TX_ID_STR_FOR_FIRST =                               125,
    TX_ID_STR_IDLE_NOT_COST =                           126,
    TX_ID_STR_PAIMENT_IDLE =                            127,
    TX_ID_STR_GOING =                                   128,
    TX_ID_STR_OP_CHANGED_COST =                         129,
    TX_ID_STR_REQUEST_SENT =                            130,
    TX_ID_STR_REQUEST_SENT_ERR =                        131,
    TX_ID_STR_CANT_CALL_TO_PHONE =                      132,
    TX_ID_STR_CANT_SEND_SMS =                           133,
    TX_ID_STR_RESET_OPTIONS =                           134,
    TX_ID_STR_RESET_OPTIONS_CONFIRM =                   135,
    TX_ID_STR_MAIN_MENU_CAPTION =                       136,
    /// <summary>
    /// Ids 161 and up continue the sequence in steps of one through the update, contacts, state,
    /// journal, login and window-error strings to 185.
    /// </summary>
    TX_ID_STR_MAIN_MENU_CONNECT =                       137,
    TX_ID_STR_MAIN_MENU_ABOUT =                         138,
    TX_ID_STR_COMMAND_EXIT =                            139,
    TX_ID_STR_CONNECTED_MENU_CAPTION =                  140,
    TX_ID_STR_CONNECTED_MENU_ONLINE =                   141,
    TX_ID_STR_CONNECTED_MENU_AREAS =                    142,
    TX_ID_STR_CONNECTED_MENU_PRETTY_AREAS =             143,
    TX_ID_STR_COMMAND_BALANCE =                         144,
    TX_ID_STR_COMMAND_BILLING =                         145,
    TX_ID_STR_COMMAND_TARIFFS =                         146,
    TX_ID_STR_COMMAND_ASK_CALL =                        147,
    TX_ID_STR_COMMAND_MSG =                             148,
    TX_ID_STR_COMMAND_NEWS =                            149,
    TX_ID_STR_COMMAND_STAY =                            150,
    TX_ID_STR_COMMAND_CONTINUE =                        151,
    TX_ID_STR_BY_DISTANCE =                             152,
    TX_ID_STR_BY_TIME =                                 153,
    TX_ID_STR_BY_FIXED =                                154,
    TX_ID_STR_BY_STANDING =                             155,
    TX_ID_STR_BY_FREE_MINUTES =                         156,
    TX_ID_STR_IS_FREE_TIME =                            157,
    TX_ID_STR_BAD_COORDS_FOR_TAXOMETER =                158,
    TX_ID_STR_CANT_PROCESS_RESOURCE =                   159,
    TX_ID_STR_CANT_QUERY_UPDATE_FILE =                  160,
    
    TX_ID_STR_UPDATE =                                  161,
    TX_ID_STR_NEED_UPDATE =                             162,
    TX_ID_STR_UNKNOWN_PACKET =                          163,
    TX_ID_STR_CHANGE_STATE_REASON =                     164,
    TX_ID_STR_ERROR =                                   165,
    TX_ID_STR_CANT_SHOW_INFO =                          166,
    TX_ID_STR_CONTACTS =                                167,
    TX_ID_STR_CONTACTS_NO =                             168,
    TX_ID_STR_CONTACTS_NO_TEL =                         169,
    TX_ID_STR_CONTACTS_NO_NAME =                        170,
    TX_ID_STR_CONTACTS_EMPTY =                          171,
    TX_ID_STR_CONTACTS_ERROR =                          172,
    TX_ID_STR_STATES_CHANGE_ERROR =                     173,
    TX_ID_STR_STATES_MOVE_ERROR =                       174,
    TX_ID_STR_STATES_CURR_ERROR =                       175,
    TX_ID_STR_ORDER_JOURNAL_SAVE_ERROR =                176,
    TX_ID_STR_ORDER_JOURNAL_RECORD_ERROR =              177,
    TX_ID_STR_ORDER_JOURNAL_SEND_ERROR =                178,
    TX_ID_STR_USER_CONNECTED =                          179,
    TX_ID_STR_BAD_LOGIN =                               180,
    TX_ID_STR_BAD_PASSWORD =                            181,
    TX_ID_STR_CONNECTIONS_LIMIT =                       182,
    TX_ID_STR_UNKNOWN_ERROR =                           183,
    TX_ID_STR_SHOWN_WINDOW_ERROR =                      184,
    TX_ID_STR_REMOVE_WINDOW_ERROR =                     185,
    
    TX_ID_STR_OPTIONS_THEME =                           186,
    TX_ID_STR_WARNING =                                 187,
    TX_ID_STR_COMMAND_SAVE =                            188,
    TX_ID_STR_COMMAND_CANCEL =                          189,
    TX_ID_STR_COMMAND_YES =                             190,
    TX_ID_STR_COMMAND_NO =                              191,
    TX_ID_STR_COMMAND_BACK =                            192,
    TX_ID_STR_COMMAND_OK =                              193,
    TX_ID_STR_COMMAND_SELECT =                          194,
    TX_ID_STR_COMMAND_SELECT2 =                         195,
    TX_ID_STR_COMMAND_MENU =                            196,
    TX_ID_STR_COMMAND_SEND =                            197,
    TX_ID_STR_COMMAND_DELETE =                          198,
    TX_ID_STR_DISMISS_ORDER =                           199,
    TX_ID_STR_DISMISS_ORDER_ASK =                       200,
    TX_ID_STR_SERVER_NOT_ANSWERED =                     201,
    TX_ID_STR_WAIT_ANSWER_ON_SEND =                     202,
    TX_ID_STR_WAIT_ANSWER =                             203,
    TX_ID_STR_CANT_SELECT_ITEM =                        204,
    TX_ID_STR_COMMAND_CONNNECT =                        205,
    TX_ID_STR_EMPTY_LOGIN_OR_PASS =                     206,
    TX_ID_STR_JAVA_TERMINAL =                           207,
    /// <summary>
    /// The numeric suffix in the TX_ID_STR_ERR_CODE_ names is not their value and does not follow
    /// their order. ERR_CODE_1 is 208, ERR_CODE_12 is 215 and ERR_CODE_119 is 219. A lookup keyed
    /// by the suffix number therefore has to map through the member names, not add a fixed offset.
    /// </summary>
    TX_ID_STR_ERR_CODE_1 =                              208,
    TX_ID_STR_ERR_CODE_2 =                              209,
    TX_ID_STR_ERR_CODE_3 =                              210,
    TX_ID_STR_ERR_CODE_4 =                              211,
    TX_ID_STR_ERR_CODE_5 =                              212,
    TX_ID_STR_ERR_CODE_6 =                              213,
    TX_ID_STR_ERR_CODE_7 =                              214,
    TX_ID_STR_ERR_CODE_12 =                             215,
    TX_ID_STR_ERR_CODE_13 =                             216,
    TX_ID_STR_ERR_CODE_14 =                             217,
    TX_ID_STR_ERR_CODE_15 =                             218,
    TX_ID_STR_ERR_CODE_119 =                            219,
    TX_ID_STR_ERR_CODE_120 =                            220,
    TX_ID_STR_ERR_CODE_121 =                            221,
    TX_ID_STR_ERR_CODE_122 =                            222,
    TX_ID_STR_ERR_CODE_123 =                            223,
    /// <summary>
    /// Within this run the suffixes go down while the values go up: ERR_CODE_128 is 224 and
    /// ERR_CODE_125 is 227.
    /// </summary>
    TX_ID_STR_ERR_CODE_128 =                            224,
    TX_ID_STR_ERR_CODE_127 =                            225,
    TX_ID_STR_ERR_CODE_126 =                            226,
    TX_ID_STR_ERR_CODE_125 =                            227,
    TX_ID_STR_ERR_CODE_170 =                            228,
    TX_ID_STR_ERR_CODE_172 =                            229,
    /// <summary>
    /// ERR_CODE_8 to ERR_CODE_11 come after ERR_CODE_172 at 230–233, even though their suffixes are
    /// smaller than those of the members above.
    /// </summary>
    TX_ID_STR_ERR_CODE_8 =                              230,
    TX_ID_STR_ERR_CODE_9 =                              231,
    TX_ID_STR_ERR_CODE_10 =                             232,
    TX_ID_STR_ERR_CODE_11 =                             233,
    TX_ID_STR_ABOUT =                                   234,
    TX_ID_STR_VER =                                     235,
    TX_ID_STR_CAN_USE_INTERNAL_GPS =                    236,
    TX_ID_STR_CAN_USE_BLUETOOTH_GPS =                   237,
    TX_ID_STR_CAN_USE_COMM_GPS =                        238,
    TX_ID_STR_NO_COMM_PORTS =                           239,
    TX_ID_STR_CAN_USE_FILES =                           240,
    TX_ID_STR_CAN_USE_CONTACTS =                        241,
    TX_ID_STR_MIDP_INFO =                               242,
    TX_ID_STR_PROFILES =                                243,
    TX_ID_STR_LOCALIZATION =                            244,
    TX_ID_STR_SUPPORTED_SIGNALS =                       245,
    TX_ID_STR_FREE_HEAP =                               246,
    TX_ID_STR_TOTAL_MEM =                               247,
    TX_ID_STR_SEARCH_BT_DEVICES =                       248,
    TX_ID_STR_VOLUME =                                  249,
    TX_ID_STR_VIBRATE_NOTIFY_SEC =                      250,
    TX_ID_STR_BLINK_NOTIFY_COUNT =                      251,
    TX_ID_STR_GPS_PROVIDER =                            252,
    TX_ID_STR_GPS_BT_CURRENT_DEVICE =                   253,
    TX_ID_STR_NOT_SET =                                 254,
    TX_ID_STR_GPS_BT_AVALIBLE_DEVICES =                 255,
    TX_ID_STR_COMM_CONNECT =                            256,
    TX_ID_STR_BACKLIGHT_BRIGHTNESS =                    257,
    TX_ID_STR_LEFT_IDENT_IN_CAPTIONS =                  258,
    TX_ID_STR_BACKLIGHT_INTERVAL =                      259,
    TX_ID_STR_MENU_SIZE =                               260,
    TX_ID_STR_MENU_ITEM_SIZE =                          261,
    TX_ID_STR_LIST_ITEM_SIZE =                          262,
    TX_ID_STR_SEARCH_FAILED_TRY_AGAIN =                 263,
    TX_ID_STR_NO_DEVICES_TRY_AGAIN =                    264,
    TX_ID_STR_SEARCH_COMPLITED =                        265,
    TX_ID_STR_SEARCH_IN_PROGRESS =                      266,
    TX_ID_STR_HOUR_ONE_CHAR =                           267,
    TX_ID_STR_MINUTE_ONE_CHAR =                         268,
    TX_ID_STR_SECOND_ONE_CHAR =                         269,
    /// <summary>
    /// These six members use lower-case suffixes but are numbered in the same sequence, 270 to 275,
    /// as the upper-case ones around them.
    /// </summary>
    TX_ID_STR_unsupported_gps_type =                    270,
    TX_ID_STR_bg_logon =                                271,
    TX_ID_STR_deff_killer =                             272,
    TX_ID_STR_gps_listener =                            273,
    TX_ID_STR_gps_checker =                             274,
    TX_ID_STR_time =                                    275,
    
    /// <summary>
    /// The run from 276 upward continues in steps of one until 299.
    /// </summary>
    TX_ID_STR_CANT_ACCESS_TO_FILES =                    276,
    TX_ID_STR_CANT_SHOW_WINDOW =                        277,
    TX_ID_STR_CONNECTING =                              278,
    TX_ID_STR_CREATE_JAVAGTUI =                         279,
    TX_ID_STR_CREATE_START_TXCACHE_SAVER =              280,
    TX_ID_STR_CREATE_STATES_CONTROLLER =                281,
    TX_ID_STR_CREATE_TAXI =                             282,
    TX_ID_STR_AVAILIBLE =                               283,
    TX_ID_STR_ERR_CLOSE_APP =                           284,
    TX_ID_STR_ERR_LIST_UPD =                            285,
    TX_ID_STR_ERR_OPEN_WND =                            286,
    TX_ID_STR_ERR_ST_WND_UPD =                          287,
    TX_ID_STR_FILE_BROWSER =                            288,
    TX_ID_STR_LOADING =                                 289,
    TX_ID_STR_LOADING_TEMPLATES =                       290,
    TX_ID_STR_MESSAGE =                                 291,
    TX_ID_STR_MSG =                                     292,
    TX_ID_STR_MSG_NO_SENT =                             293,
    TX_ID_STR_MSG_SENT =                                294,
    TX_ID_STR_MSG_TEXT =                                295,
    TX_ID_STR_NO_CONNECT =                              296,
    TX_ID_STR_NO_MORE_TOKENS =                          297,
    TX_ID_STR_NO_TEMPLATES =                            298,
    TX_ID_STR_OOS =                                     299,
    /// <summary>
    /// The numbering skips 300: TX_ID_STR_OOS is 299 and this member is 301. The run then continues
    /// up to 312.
    /// </summary>
    TX_ID_STR_PAINT_MANAGER =                           301,
    TX_ID_STR_SECUITY_EXCEPTION =                       302,
    TX_ID_STR_SELECT_TEMPLATE =                         303,
    TX_ID_STR_SEND_ERROR_MSG =                          304,
    TX_ID_STR_SEND_OFFER_MSG =                          305,
    TX_ID_STR_SEND_PACKET_ERR =                         306,
    TX_ID_STR_SHOW_WORK_SCREEN =                        307,
    TX_ID_STR_START_MAIN_THREAD =                       308,
    TX_ID_STR_TEXT_UNASSIGNED =                         309,
    TX_ID_STR_WAIT_MESSAGE =                            310,
    TX_ID_STR_WIN_MANAGER =                             311,
    TX_ID_STR_WAIT_MESSAGE_ON_LOAD =                    312,
    
    /// <summary>
    /// Ids 313–318 follow on directly from 312 and end with the two cake-purchase strings.
    /// </summary>
    TX_ID_STR_EMPTY_ELEMENT  =                          313,
    TX_ID_STR_COMMAND_INFO_SHORT =                      314,
    TX_ID_STR_COMMAND_UNCHECK =                         315,
    TX_ID_STR_COMMAND_CHECK =                           316,
    TX_ID_STR_BUY_CAKE  =                               317,
    TX_ID_STR_BUY_CAKE_CONFIRM =                        318,
    
    /// <summary>
    /// The ids jump from 318 to 339, so 319–338 have no members. Within the next group, 340 and 343
    /// are also unassigned.
    /// </summary>
    TX_ID_STR_ZCP_CONFIRM_CALL_RECIVED=					339,
    TX_ID_STR_ZCP_ERROR_CALLBACK1=						341,
    TX_ID_STR_ZCP_ERROR_CALLBACK2=						342,

    /// <summary>
    /// This warning takes 344. The value 343 between it and TX_ID_STR_ZCP_ERROR_CALLBACK2 at 342 is
    /// unassigned.
    /// </summary>
    TX_ID_STR_MINIMUM_TIME_WITH_CLIENT_WARNING =        344,
    
    /// <summary>
    /// Ids 345–348 are consecutive. After them, 349 and 350 are unassigned before
    /// ID_STR_OUT_OF_RANGE.
    /// </summary>
    TX_ID_STR_COMMAND_QIWI = 345,
    TX_ID_STR_OPTIONS_YANDEX_DEFAULT_ZOOM = 346,
    TX_ID_STR_ADDR_FROM = 347,
    TX_ID_STR_ADDR_TO = 348,
    
    /// <summary>
    /// The value 351 is above every text id listed before it, the highest being 348. This member
    /// also lacks the TX_ prefix that the other text members carry.
    /// </summary>
    ID_STR_OUT_OF_RANGE = 351, 
    
    // Технологические системные ресурсы
    TX_ID_SYSSTR_REQUEST_RESOURCE_STR = 30000,
    /// <summary>
    /// The first system items, 30000–30002, sit above the image band and well below short's upper
    /// limit of 32767.
    /// </summary>
    TX_ID_SYSSTR_REQUEST_RESOURCE_STR_FAIL = 30001,
    TX_ID_SYSSTR_OPTIONS_STRINGS_LOADED = 30002,
    
    // Системные параметры
    TX_IDSS_OPTIONS_NETWORK = 30003,
    /// <summary>
    /// The system parameters continue the same consecutive sequence as the system strings above,
    /// from 30003 to 30007.
    /// </summary>
    TX_IDSS_OPTIONS_NETWORK_LOGIN = 30004,
    TX_IDSS_OPTIONS_NETWORK_PASSWORD = 30005,
    TX_IDSS_OPTIONS_NETWORK_SERVERS = 30006,
    TX_IDSS_OPTIONS_FORM = 30007,
    /// <summary>
    /// This member is listed with the system items, but its value 20007 lies numerically in the
    /// image thousands, between Image_WM... no, between Image_Java_Exchange at 20005 and
    /// Image_Android_Yandex at 21004. It does not collide with any image id. Code that picks a
    /// resource kind from numeric bands would place it among the images unless it is checked by
    /// name first.
    /// </summary>
    TX_ID_SYSSTR_LOADED_STRINGS_HASH = 20007,
    }
}
