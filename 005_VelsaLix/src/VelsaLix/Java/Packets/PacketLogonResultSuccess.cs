/*
 * Builds and reads the successful-logon reply, which carries a driver id, a session id and a set
 * of terminal options. To send, the caller passes an options dictionary to the constructor, and
 * SetServerOptions encodes each non-null entry into one or more sub-packet byte arrays held in
 * preparedOptionsFromServer. The Bytes getter then appends the driver id, the session id, an
 * optional terminal version and those arrays after the base packet bytes. On receipt, the byte[]
 * constructor hands the data to the base Packet, and the DoParseSubPacket override decodes each
 * sub-packet by its two-byte id into id_driver, idSession and the optionsFromServer dictionary.
 * Writer and reader use the same numeric ids, so a writer case and its matching reader case must
 * agree on byte layout. Ids with no reader case here are passed on to the base class.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;
using GlobalTypes;
using RoundRules = RepositoryApp.RoundRules;
using TaxiExchangeTypes.Pricing;
using TaxiExchangeTypes.Terminals;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;

namespace VelsaLix.Java.Packets
{
    /// <summary>
    /// Пакет авторизации на сервере успешный ответ.
    /// </summary>
    public class PacketLogonResultSuccess : Packet
    {
        /// <summary>
        /// Sub-packet ids for this reply. They form a wire contract: SetServerOptions or Bytes
        /// writes each one and, where a case exists, DoParseSubPacket reads it back, so renumbering
        /// an id breaks any peer that still uses the old number.
        /// </summary>
        private const short SUB_PACKET_ID_DRIVER = 0;
        private const short SUB_PACKET_ID_SESSION = 1;

        /// <summary>
        /// Ids 2 and 3 have reader cases that accept the sub-packet and store nothing, and no
        /// writer case in this class produces them.
        /// </summary>
        private const short SUB_PACKET_SEND_GPS_ACTIVITY = 2;
        private const short SUB_PACKET_SEND_GPS_ACTIVITY_INTERVAL_SEC = 3;

        /// <summary>
        /// The GPS data flag goes out as a plain byte 1 or 0, and the interval goes out as a 32-bit
        /// value.
        /// </summary>
        private const short SUB_PACKET_SEND_GPS_DATA = 4;
        private const short SUB_PACKET_SEND_GPS_DATA_INTERVAL_SEC = 5;

        /// <summary>
        /// The value under this id is a 64-bit number stored as CurrentDomainTimeDelta, and
        /// ToString prints it when present.
        /// </summary>
        private const short SUB_PACKET_SERVER_TIME = 6;
        /// <summary>
        /// This id may repeat: each service phone travels in its own sub-packet.
        /// GetServicePhoneSubPacket writes it as the literal 7, so that literal must stay equal to
        /// this constant.
        /// </summary>
        private const short SUB_PACKET_SERVICE_PHONE = 7;
        /// <summary>
        /// This id may repeat, once per command-processing item.
        /// GetOrderCommandProcessingInfoSubPacket writes it as the literal 8.
        /// </summary>
        private const short SUB_PACKET_COMMAND_PROCESSING_INFO = 8;
        /// <summary>
        /// This id may repeat, once per manual margin. GetManualMarginSubPacket writes it as the
        /// literal 9.
        /// </summary>
        private const short SUB_PACKET_MARGIN_INFO = 9;
        private const short SUB_PACKET_USE_TAXOMETER_EVEN_NO_GPS = 10;
        private const short SUB_PACKET_ALLOW_DRIVER_TO_CALL_INTO_DISPATCH = 11;
        private const short SUB_PACKET_DISPATCH_PHONE_NUMBER_FOR_DRIVERS = 12;
        private const short SUB_PACKET_ROUND_PRICE_TYPE = 13;
        private const short SUB_PACKET_ROUND_PRICE_VALUE = 14;
        /// <summary>
        /// The servers list travels as one string sub-packet, not one sub-packet per server.
        /// </summary>
        private const short SUB_PACKET_SERVERS_LIST = 15;
        private const short SUB_PACKET_HIDE_SERVERS_ADDRESS = 16;
        private const short SUB_PACKET_HIDE_LOGIN = 17;
        private const short SUB_PACKET_HIDE_PASSWORD = 18;
        private const short SUB_PACKET_PING_INTERVAL = 19;
        private const short SUB_PACKET_PING_CHECK_INTERVAL = 20;
        /// <summary>
        /// This id may repeat: each hidden button code is a separate sub-packet, and the reader
        /// collects them into one list.
        /// </summary>
        private const short SUB_PACKET_HIDE_BUTTON = 21;
        private const short SUB_PACKET_BACKLIGHT_MODE = 22;
        /// <summary>
        /// Carries one 32-bit value packed from four time bytes by GetSimpleBacklightSwithRule.
        /// </summary>
        private const short SUB_PACKET_BACKLIGHT_MODE_SWITCH_RULE = 23;
        private const short SUB_PACKET_BACKLIGHT_MODE_SWITCH_THEME_DAY = 24;
        private const short SUB_PACKET_BACKLIGHT_MODE_SWITCH_THEME_NIGHT = 25;
        private const short SUB_PACKET_DISABLE_SIGNALS = 26;
        private const short SUB_PACKET_DISABLE_INTERFACE_ELEMENTS = 27;
        /// <summary>
        /// Int16 and short are the same type, so the mixed spellings in this list do not change any
        /// value.
        /// </summary>
        private const Int16 SUB_PACKET_ENABLE_DEVICE_LOG = 28;
        private const short SUB_PACKET_SHOW_LIST_ITEMS_DELIMETER = 29;

        private const Int16 SUB_PACKET_HIDE_AUTODISTRIB_TIME = 30;
        private const Int16 SUB_PACKET_ALLOW_DIRECT_CALL_TO_CLIENT = 31;
        private const Int16 SUB_PACKET_CAN_TAKE_ORDER_ONLY_IN_DESCRIPTION = 32;
        private const Int16 SUB_PACKET_COLORIZE_PRETTY_AREAS = 33;
        /// <summary>
        /// Bytes writes this id from TerminalVersion. DoParseSubPacket has no case for it, so on
        /// receipt it goes to the base parser.
        /// </summary>
        private const Int16 SUB_PACKET_SERVER_VERSION_FOR_TERMINAL = 34;
        private const Int16 SUB_PACKET_MIN_TIME_WITH_CLIENT = 35;
        /// <summary>
        /// GetManualMarginSubPacket uses this id as the literal 36 for the margin extra-info
        /// sub-packets.
        /// </summary>
        private const Int16 SUB_PACKET_MARGINS_EXTRA_INFO = 36;
        private const Int16 SUB_PACKET_DEFAULTBUTTON_WATINGORDERS = 37;
        private const Int16 SUB_PACKET_DEFAULTBUTTON_TAKEORDER = 38;
        private const Int16 SUB_PACKET_DEFAULTBUTTON_HASLEFT = 39;
        private const Int16 SUB_PACKET_DEFAULTBUTTON_RODE = 40;
        private const Int16 SUB_PACKET_DEFAULTBUTTON_WITHCLIENT = 41;
        private const Int16 SUB_PACKET_DEFAULTBUTTON_FINISH = 42;
        /// <summary>
        /// SetServerOptions writes this id from YaLocator_APIKey, but DoParseSubPacket accepts and
        /// discards it, so the key never reaches optionsFromServer on the receiving side.
        /// </summary>
        private const Int16 SUB_PACKET_YAKEY = 43;
        /// <summary>
        /// From this id upward no id has a reader case, so sub-packets with these ids go to
        /// base.DoParseSubPacket when received.
        /// </summary>
        private const Int16 SUB_PACKET_FREE_MMS_IMAGE_DIMENSION = 44;
        private const Int16 SUB_PACKET_TABLE_HASH__AREAS_COMMANDS = 45;
        private const Int16 SUB_PACKET_TABLE_HASH__CONNECTED_BUTTONS = 46;
        private const Int16 SUB_PACKET_TABLE_HASH__CONNECTED_BUTTONS_YESTERDAY = 47;
        private const Int16 SUB_PACKET_TABLE_HASH__STANDART_MESSAGES = 48;
        private const Int16 SUB_PACKET_TABLE_HASH__STANDART_MESSAGES_LEFT_BUTTONS = 49;
        private const Int16 SUB_PACKET_TABLE_HASH__STANDART_MESSAGES_RIGHT_BUTTONS = 50;
        private const Int16 SUB_PACKET_TABLE_HASH__ON_ORDER__HAS_LEFT = 51;
        private const Int16 SUB_PACKET_TABLE_HASH__ON_ORDER__PRE_WAITING_CLIENT = 52;
        private const Int16 SUB_PACKET_TABLE_HASH__ON_ORDER__WAITING_CLIENT = 53;
        private const Int16 SUB_PACKET_TABLE_HASH__ON_ORDER__WITH_CLIENT = 54;
        private const Int16 SUB_PACKET_TABLE_HASH__ON_ORDER__ORDER_COMPLITED = 55;
        private const Int16 SUB_PACKET_OFFLINE_KM_FACTOR = 56;
        private const Int16 SUB_PACKET_REFRESH_AREAS_INTERVAL_SEC = 57;
        private const Int16 SUB_PACKET_AUTO_SHOW_MAP_DISTANCE = 58;
        private const Int16 SUB_PACKET_SERVER_VERSION = 59;
        private const Int16 SUB_PACKET_TABLE_HASH__ON_ORDER__TOOK_ORDER = 60;
        private const Int16 SUB_PACKET_DRIVERINFO_PHOTOHASH = 61;
        private const Int16 SUB_PACKET_DRIVERINFO_PHOTOWIDTH = 62;
        private const Int16 SUB_PACKET_DRIVERINFO_PHOTOHEGHT = 63;
        private const Int16 SUB_PACKET_DRIVERINFO_RATING = 64;
        private const Int16 SUB_PACKET_DRIVERINFO_SETTLEMENT = 65;
        private const Int16 SUB_PACKET_DRIVERINFO_SCORE = 66;
        private const Int16 SUB_PACKET_DRIVERINFO_BALANCE = 67;
        private const Int16 SUB_PACKET_DRIVERINFO_REFRESHINTERVALSEC = 68;
        /// <summary>
        /// This constant is declared short, yet its value is written as Int32 like the other photo
        /// fields.
        /// </summary>
        private const short SUB_PACKET_DRIVERINFO_PHOTOSIZE = 69;
        private const Int16 SUB_PACKET_FREEMMS_IMAGEDIMENSION_HEIGHT = 70;
        private const Int16 SUB_PACKET_FREEMMS_IMAGEDIMENSION_WIDTH = 71;
        private const Int16 SUB_PACKET_DRIVERINFO_GUID = 72;
        private const Int16 SUB_PACKET_DRIVERINFO_WEBAPIPORT = 73;
        private const Int16 SUB_PACKET_DRIVERINFO_ALLOW_RATING = 74;
        private const Int16 SUB_PACKET_DRIVERINFO_ALLOWPHOTO = 75;

        /// <summary>
        /// Driver and session ids. The sending constructor sets them; when parsing, sub-packets 0
        /// and 1 set them. Bytes writes them as the first sub-packets of this class. On a parsed
        /// packet they stay 0 if those sub-packets are absent.
        /// </summary>
        private int id_driver;
        private int idSession;
        /// <summary>
        /// Option values keyed by option. On the sending side this is the caller's own dictionary
        /// reference, not a copy. On the receiving side the first DoParseSubPacket call creates it.
        /// It stays null for a packet built with a null dictionary.
        /// </summary>
        private Dictionary<TerminalOptionsFromServer, Object> optionsFromServer;
        /// <summary>
        /// Encoded option sub-packets, filled only by SetServerOptions and emitted in order by
        /// Bytes. Because it holds the encoded form, edits to OptionsFromServer made after
        /// SetServerOptions do not reach the wire until SetServerOptions runs again.
        /// </summary>
        private List<byte[]> preparedOptionsFromServer = new List<byte[]>();

        /// <summary>
        /// Receiving constructor. The raw bytes go to the base Packet, and the fields of this class
        /// are filled only through the DoParseSubPacket override below.
        /// </summary>
        public PacketLogonResultSuccess(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Used only by the sending constructor. It relies on the base parameterless constructor,
        /// so no bytes are parsed.
        /// </summary>
        private PacketLogonResultSuccess(int id_driver, int idSession)
        {
            this.id_driver = id_driver;
            this.idSession = idSession;
        }

        /// <summary>
        /// The getter returns the fixed packet type 1 whatever was assigned. The setter only stores
        /// into the inherited type field.
        /// </summary>
        public override short Type
        {
            get { return 1; }
            set { type = value; }
        }

        /// <summary>
        /// Sending constructor. A null dictionary leaves optionsFromServer null and the prepared
        /// list empty, so Bytes emits only the ids and the optional version. SetServerOptions runs
        /// here, before a caller can set SendMarginsExtraInfo, and if a value has the wrong boxed
        /// type the constructor throws.
        /// </summary>
        public PacketLogonResultSuccess(int id_driver, int idSession, Dictionary<TerminalOptionsFromServer, Object> optionsFromServer)
            : this(id_driver, idSession)
        {
            if (optionsFromServer != null)
            {
                SetServerOptions(optionsFromServer);
                this.optionsFromServer = optionsFromServer;
            }
        }

        /// <summary>
        /// When non-empty, Bytes sends this value as sub-packet 34. When null or empty, that
        /// sub-packet is left out.
        /// </summary>
        public String TerminalVersion { get; set; }

        public int IdDriver { get { return id_driver; } }

        public int IdSession { get { return idSession; } }

        /// <summary>
        /// Returns the live dictionary, not a copy. It is null when the sending constructor
        /// received null.
        /// </summary>
        public Dictionary<TerminalOptionsFromServer, Object> OptionsFromServer
        {
            get { return optionsFromServer; }
        }

        /// <summary>
        /// Rebuilds preparedOptionsFromServer from scratch. The list is cleared first, so a second
        /// call replaces the earlier result rather than appending to it. Null values and keys
        /// without a case are skipped silently. Keys are visited in dictionary enumeration order,
        /// and that order becomes the order on the wire. The casts differ by case: a direct cast
        /// such as (Boolean)value or (int)value unboxes and throws InvalidCastException unless the
        /// boxed type matches exactly. The Convert.To... cases accept any convertible value but
        /// throw OverflowException when the value is out of range. This method does not update the
        /// optionsFromServer field.
        /// </summary>
        public void SetServerOptions(Dictionary<TerminalOptionsFromServer, Object> optionsFromServer)
        {
            preparedOptionsFromServer.Clear();
            foreach (var key in optionsFromServer.Keys)
            {
                var value = optionsFromServer[key];
                // A null value means the option is not sent at all, so the receiver finds no key
                // for it rather than false or zero.
                if (value == null)
                {
                    continue;
                }
                switch (key)
                {
                    // Encoded as byte 1 or 0 instead of through CreateSubPacketBoolean. The reader
                    // matches this by comparing byte 4 with 1.
                    case (TerminalOptionsFromServer.SendGpsData): preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_SEND_GPS_DATA, (Boolean)value ? (byte)1 : (byte)0)); break;
                    // (int) requires a boxed Int32; a boxed long or short throws
                    // InvalidCastException here.
                    case (TerminalOptionsFromServer.SendGpsDataInterval): preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_SEND_GPS_DATA_INTERVAL_SEC, (int)value)); break;
                    // The value must be a boxed Int64, and it goes out as an 8-byte value.
                    case (TerminalOptionsFromServer.CurrentDomainTimeDelta): preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt64(SUB_PACKET_SERVER_TIME, (Int64)value)); break;
                    // The composite options below expand into several sub-packets through the Fill
                    // helpers: one per phone, one per command item and one per margin.
                    case (TerminalOptionsFromServer.ServicePhones): FillServicePhones(preparedOptionsFromServer, (Dictionary<ServicePhones, String>)value); break;
                    case (TerminalOptionsFromServer.OnOrderCommandProcessingInfo): FillOnOrderCommandProcessingInfo(preparedOptionsFromServer, (List<OrderCommandProcessingInfo>)value); break;
                    case (TerminalOptionsFromServer.ManualMargins): FillManualMarginsInfo(preparedOptionsFromServer, (List<MarginInfoForManualAdding>)value); break;
                    // Same byte 1 or 0 encoding as SendGpsData, and the reader likewise tests byte
                    // 4 for 1.
                    case (TerminalOptionsFromServer.UseTaxometerEvenNoGPS): preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_USE_TAXOMETER_EVEN_NO_GPS, (Boolean)value ? (byte)1 : (byte)0)); break;
                    case (TerminalOptionsFromServer.AllowDriverToCallIntoDispatch):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_ALLOW_DRIVER_TO_CALL_INTO_DISPATCH,
                                                                                      (Boolean)value ? (byte)1 : (byte)0));
                        break;
                    // (String) accepts null, but a null value never reaches this point because of
                    // the earlier skip. Any non-string value throws InvalidCastException.
                    case (TerminalOptionsFromServer.DispatchPhoneNumberForDrivers):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketStr(
                            SUB_PACKET_DISPATCH_PHONE_NUMBER_FOR_DRIVERS, (String)value));
                        break;
                    // The value must be a boxed RoundRules.RuleType, which is narrowed to a single
                    // byte. The reader casts that byte back to the enum.
                    case (TerminalOptionsFromServer.RoundOrderCostType):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketByte(
                            SUB_PACKET_ROUND_PRICE_TYPE, (byte)(RoundRules.RuleType)value));
                        break;
                    // (double) unboxes only a boxed Double; a boxed float or decimal throws.
                    case (TerminalOptionsFromServer.RoundOrderCostValue):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketDouble(
                            SUB_PACKET_ROUND_PRICE_VALUE, (double)value));
                        break;
                    case (TerminalOptionsFromServer.ServersList):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketStr(
                            SUB_PACKET_SERVERS_LIST, (String)value));
                        break;
                    // The three hide flags go through CreateSubPacketBoolean and are read back
                    // with ExtractBoolean, unlike the byte-encoded flags above.
                    case (TerminalOptionsFromServer.HideServerAddress):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketBoolean(
                            SUB_PACKET_HIDE_SERVERS_ADDRESS, (Boolean)value));
                        break;
                    case (TerminalOptionsFromServer.HideLogin):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketBoolean(
                            SUB_PACKET_HIDE_LOGIN, (Boolean)value));
                        break;
                    case (TerminalOptionsFromServer.HidePassword):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketBoolean(
                            SUB_PACKET_HIDE_PASSWORD, (Boolean)value));
                        break;
                    // Convert.ToByte accepts any numeric type but throws OverflowException outside
                    // 0-255. For example, a ping interval of 300 makes SetServerOptions fail.
                    case (TerminalOptionsFromServer.PingInterval):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketByte(
                            SUB_PACKET_PING_INTERVAL, Convert.ToByte(value)));
                        break;
                    case (TerminalOptionsFromServer.PingCheckInterval):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketByte(
                            SUB_PACKET_PING_CHECK_INTERVAL, Convert.ToByte(value)));
                        break;
                    // Each button code becomes its own sub-packet with id 21, so a list of three
                    // codes adds three arrays. Entries equal to Unknown are dropped, and an empty
                    // list adds nothing.
                    case (TerminalOptionsFromServer.HideButtonCodes):
                        var buttons = (List<TerminalCommandCodes>)value;
                        foreach (var button in buttons)
                        {
                            if (button == TerminalCommandCodes.Unknown)
                            {
                                continue;
                            }
                            preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketByte(
                            SUB_PACKET_HIDE_BUTTON, (byte)button));
                        }
                        break;
                    // (Int16) requires a boxed short exactly. Interface_DisableElements below uses
                    // Convert.ToInt16 instead, which accepts other numeric types within -32768 to
                    // 32767.
                    case (TerminalOptionsFromServer.BacklightProcessing):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt16(
                            SUB_PACKET_BACKLIGHT_MODE, (Int16)value));
                        break;
                    // Only the first rule in the list is encoded. An empty list throws
                    // ArgumentException from GetSimpleBacklightSwithRule.
                    case (TerminalOptionsFromServer.AutoSwitchBacklightRules):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_BACKLIGHT_MODE_SWITCH_RULE, GetSimpleBacklightSwithRule(((List<TimePeriodOperationDescriptorBase>)value))));
                        break;
                    // The day and night theme values are single bytes, so Convert.ToByte limits
                    // them to 0-255.
                    case (TerminalOptionsFromServer.AutoSwitchBacklightTheme_Day):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketByte(
                            SUB_PACKET_BACKLIGHT_MODE_SWITCH_THEME_DAY, Convert.ToByte(value)));
                        break;
                    case (TerminalOptionsFromServer.AutoSwitchBacklightTheme_Night):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketByte(
                            SUB_PACKET_BACKLIGHT_MODE_SWITCH_THEME_NIGHT, Convert.ToByte(value)));
                        break;

                    // The disabled-signals value must be a boxed short, because this case unboxes
                    // with a direct cast.
                    case(TerminalOptionsFromServer.Signaling_DisableSignals):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt16(
                            SUB_PACKET_DISABLE_SIGNALS, (Int16)value));
                        break;
                    case (TerminalOptionsFromServer.Interface_DisableElements):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt16(
                            SUB_PACKET_DISABLE_INTERFACE_ELEMENTS, Convert.ToInt16(value)));
                        break;
                    case (TerminalOptionsFromServer.Interface_ShowListItemsDelimeter):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketBoolean(
                            SUB_PACKET_SHOW_LIST_ITEMS_DELIMETER,(Boolean)value));
                        break;
                    // The device-log, autodistrib-time, direct-call, description-only and colorize
                    // flags all travel as CreateSubPacketBoolean sub-packets, which the reader
                    // decodes with ExtractBoolean.
                    case (TerminalOptionsFromServer.DeviceLogEnable):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketBoolean(
                            SUB_PACKET_ENABLE_DEVICE_LOG, (Boolean)value));
                        break;
                    case (TerminalOptionsFromServer.HideAutodistribTime):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketBoolean(
                            SUB_PACKET_HIDE_AUTODISTRIB_TIME, (Boolean)value));
                        break;
                    case (TerminalOptionsFromServer.AllowDirectCallToClient):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketBoolean(
                            SUB_PACKET_ALLOW_DIRECT_CALL_TO_CLIENT, (Boolean)value));
                        break;
                    case (TerminalOptionsFromServer.CanTakeOrderOnlyInDescription):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketBoolean(
                            SUB_PACKET_CAN_TAKE_ORDER_ONLY_IN_DESCRIPTION, (Boolean)value));
                        break;
                    case (TerminalOptionsFromServer.ColorizePrettyAreas):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketBoolean(
                            SUB_PACKET_COLORIZE_PRETTY_AREAS, (Boolean)value));
                        break;
                    // Convert.ToInt32 accepts any numeric type; a double such as 2.5 is rounded to
                    // the nearest integer (here 2, since ties go to the even number).
                    case (TerminalOptionsFromServer.MinTimeWithClient):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_MIN_TIME_WITH_CLIENT, Convert.ToInt32(value)));
                        break;
                    // The six default-button values are each sent as a 16-bit value;
                    // Convert.ToInt16 throws OverflowException outside -32768 to 32767.
                    case (TerminalOptionsFromServer.DefaultButton_WatingOrders):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt16(
                            SUB_PACKET_DEFAULTBUTTON_WATINGORDERS, Convert.ToInt16(value)));
                        break;
                    case (TerminalOptionsFromServer.DefaultButton_TakeOrder):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt16(
                            SUB_PACKET_DEFAULTBUTTON_TAKEORDER, Convert.ToInt16(value)));
                        break;
                    case (TerminalOptionsFromServer.DefaultButton_HasLeft):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt16(
                            SUB_PACKET_DEFAULTBUTTON_HASLEFT, Convert.ToInt16(value)));
                        break;
                    case (TerminalOptionsFromServer.DefaultButton_Rode):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt16(
                            SUB_PACKET_DEFAULTBUTTON_RODE, Convert.ToInt16(value)));
                        break;
                    case (TerminalOptionsFromServer.DefaultButton_WithClient):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt16(
                            SUB_PACKET_DEFAULTBUTTON_WITHCLIENT, Convert.ToInt16(value)));
                        break;
                    case (TerminalOptionsFromServer.DefaultButton_Finish):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt16(
                            SUB_PACKET_DEFAULTBUTTON_FINISH, Convert.ToInt16(value)));
                        break;
                    case (TerminalOptionsFromServer.YaLocator_APIKey):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_YAKEY, (String)value));
                        break;
                    // A single byte, so image dimensions above 255 throw here. The separate height
                    // and width options below are sent as Int32.
                    case (TerminalOptionsFromServer.FreeMMS_ImageDimension):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketByte(SUB_PACKET_FREE_MMS_IMAGE_DIMENSION, Convert.ToByte(value)));
                        break;
                    // The table-hash values are sent as Int32 and have no reader case in this
                    // class.
                    case (TerminalOptionsFromServer.TableHash_AreasContextMenuCommands):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_TABLE_HASH__AREAS_COMMANDS,
                                                                                       Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.TableHash_Connected_Buttons):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_TABLE_HASH__CONNECTED_BUTTONS,
                                                                                       Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.TableHash_Connected_ButtonsYesterday):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_TABLE_HASH__CONNECTED_BUTTONS_YESTERDAY,
                                                                                       Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.TableHash_StandartMessages):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_TABLE_HASH__STANDART_MESSAGES,
                                                                                       Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.TableHash_StandartMessages_LeftButtons):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_TABLE_HASH__STANDART_MESSAGES_LEFT_BUTTONS,
                            Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.TableHash_StandartMessages_RightButtons):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_TABLE_HASH__STANDART_MESSAGES_RIGHT_BUTTONS,
                            Convert.ToInt32(value)));
                        break;

                    case (TerminalOptionsFromServer.TableHash_OnOrder_HasLeft_LeftButtons):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_TABLE_HASH__ON_ORDER__HAS_LEFT,
                            Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.TableHash_OnOrder_PreWaitingClient_LeftButtons):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_TABLE_HASH__ON_ORDER__PRE_WAITING_CLIENT,
                            Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.TableHash_OnOrder_WaitingClient_LeftButtons):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_TABLE_HASH__ON_ORDER__WAITING_CLIENT, Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.TableHash_OnOrder_WithClient_LeftButtons):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_TABLE_HASH__ON_ORDER__WITH_CLIENT, Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.TableHash_OnOrder_OrderComplited_LeftButtons):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_TABLE_HASH__ON_ORDER__ORDER_COMPLITED, Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.TableHash_OnOrder_TookOrder_LeftButtons):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_TABLE_HASH__ON_ORDER__TOOK_ORDER, Convert.ToInt32(value)));
                        break;


                    case (TerminalOptionsFromServer.OfflineKmFactor):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketDouble(
                            SUB_PACKET_OFFLINE_KM_FACTOR, Convert.ToDouble(value)));
                        break;
                    case (TerminalOptionsFromServer.RefreshAreasIntervalSec):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_REFRESH_AREAS_INTERVAL_SEC, Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.AutoShowMap_Distance_Meters):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_AUTO_SHOW_MAP_DISTANCE, Convert.ToInt32(value)));
                        break;
                    // Convert.ToString turns any value into text, so a non-string value is sent as
                    // its string form.
                    case (TerminalOptionsFromServer.ServerVersion):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketStr(
                            SUB_PACKET_SERVER_VERSION, Convert.ToString(value)));
                        break;


                    // The driver-info fields from here on are write-only in this class:
                    // DoParseSubPacket passes their ids to the base parser.
                    case (TerminalOptionsFromServer.DriverInfo_PhotoHash):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketStr(
                            SUB_PACKET_DRIVERINFO_PHOTOHASH, Convert.ToString(value)));
                        break;
                    case (TerminalOptionsFromServer.DriverInfo_PhotoWidth):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_DRIVERINFO_PHOTOWIDTH, Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.DriverInfo_PhotoHeght):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_DRIVERINFO_PHOTOHEGHT, Convert.ToInt32(value)));
                        break;

                    case (TerminalOptionsFromServer.DriverInfo_Rating):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_DRIVERINFO_RATING, Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.DriverInfo_Settlement):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketStr(
                            SUB_PACKET_DRIVERINFO_SETTLEMENT, Convert.ToString(value)));
                        break;
                    case (TerminalOptionsFromServer.DriverInfo_Score):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketDouble(
                            SUB_PACKET_DRIVERINFO_SCORE, Convert.ToDouble(value)));
                        break;
                    case (TerminalOptionsFromServer.DriverInfo_Balance):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_DRIVERINFO_BALANCE, Convert.ToInt32(value)));
                        break;
                    // Convert.ToBoolean accepts numbers, with any non-zero value meaning true, as
                    // well as the strings True and False.
                    case (TerminalOptionsFromServer.DriverInfo_AllowPhoto):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketBoolean(
                            SUB_PACKET_DRIVERINFO_ALLOWPHOTO, Convert.ToBoolean(value)));
                        break;
                    case (TerminalOptionsFromServer.DriverInfo_RefreshIntervalSec):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_DRIVERINFO_REFRESHINTERVALSEC, Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.DriverInfo_WebApiPort):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(
                            SUB_PACKET_DRIVERINFO_WEBAPIPORT, Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.DriverInfo_AllowRating):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketBoolean(
                            SUB_PACKET_DRIVERINFO_ALLOW_RATING, Convert.ToBoolean(value)));
                        break;
                    case (TerminalOptionsFromServer.DriverInfo_PhotoSize):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_DRIVERINFO_PHOTOSIZE,
                                                                                       Convert.ToInt32(value)));
                        break;
                    // These two take Int32 values, while the older FreeMMS_ImageDimension option
                    // above takes a single byte.
                    case (TerminalOptionsFromServer.FreeMMS_ImageDimension_Height):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_FREEMMS_IMAGEDIMENSION_HEIGHT, Convert.ToInt32(value)));
                        break;
                    case (TerminalOptionsFromServer.FreeMMS_ImageDimension_Width):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_FREEMMS_IMAGEDIMENSION_WIDTH, Convert.ToInt32(value)));
                        break;
                    // The guid goes out in its string form through Convert.ToString, so a Guid
                    // object and its text produce the same sub-packet.
                    case (TerminalOptionsFromServer.DriverInfo_Guid):
                        preparedOptionsFromServer.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_DRIVERINFO_GUID, Convert.ToString(value)));
                        break;
                }
            }
        }

        /// <summary>
        /// Decodes one received sub-packet. The id is the two-byte word at offset 0. Fixed-width
        /// values are read from offset 4 onward, and the Extract... helpers locate the payload
        /// themselves. The options dictionary is created on the first call so that every case can
        /// add to it. Single-valued options use Dictionary.Add, so a second sub-packet with the
        /// same id throws ArgumentException. The repeatable ids 7, 8, 9 and 21 instead look up and
        /// extend an existing collection.
        /// </summary>
        protected override void DoParseSubPacket(byte[] subPacketData)
        {
            if (optionsFromServer == null)
            {
                optionsFromServer = new Dictionary<TerminalOptionsFromServer, Object>();
            }
            Int16 sbPacketId = PacketUtils.getWord(subPacketData, 0);
            switch (sbPacketId)
            {
                // The driver and session ids are 32-bit values at offset 4. They go into fields,
                // not into the dictionary, and a repeated id simply overwrites the earlier value.
                case SUB_PACKET_ID_DRIVER: id_driver = PacketUtils.getDWord(subPacketData, 4);break;
                case SUB_PACKET_ID_SESSION: idSession = PacketUtils.getDWord(subPacketData, 4); break;
                // Ids 2, 3 and 43 are consumed without storing anything, and they are not passed
                // to the base parser.
                case SUB_PACKET_SEND_GPS_ACTIVITY:
                    break;
                case SUB_PACKET_SEND_GPS_ACTIVITY_INTERVAL_SEC:
                    break;
                case SUB_PACKET_YAKEY:
                    break;

                case SUB_PACKET_SERVERS_LIST:
                    // The servers list is stored as one string, just as it was written.
                    optionsFromServer.Add(TerminalOptionsFromServer.ServersList, PacketUtils.ExtractString(subPacketData));
                    break;
                case SUB_PACKET_SEND_GPS_DATA:
                    // Only a byte exactly equal to 1 counts as true, so 2 or 255 read as false.
                    optionsFromServer.Add(TerminalOptionsFromServer.SendGpsData, PacketUtils.getByte(subPacketData, 4) == 1);
                    break;
                case SUB_PACKET_SEND_GPS_DATA_INTERVAL_SEC:
                    // The 32-bit interval at offset 4.
                    optionsFromServer.Add(TerminalOptionsFromServer.SendGpsDataInterval, PacketUtils.getDWord(subPacketData, 4));
                    break;
                case SUB_PACKET_SERVER_TIME:
                    // The 8-byte value at offset 4, which ToString later shows as the delta.
                    optionsFromServer.Add(TerminalOptionsFromServer.CurrentDomainTimeDelta, PacketUtils.getQWord(subPacketData, 4));
                    break;
                case SUB_PACKET_ROUND_PRICE_TYPE:
                    // The byte is cast back to RuleType without checking that it names a defined
                    // member.
                    optionsFromServer.Add(TerminalOptionsFromServer.RoundOrderCostType, (RoundRules.RuleType)PacketUtils.ExtractByte(subPacketData));
                    break;
                case SUB_PACKET_ROUND_PRICE_VALUE:
                    // A double taken from the payload by ExtractDouble, matching
                    // CreateSubPacketDouble on the writer side.
                    optionsFromServer.Add(TerminalOptionsFromServer.RoundOrderCostValue, PacketUtils.ExtractDouble(subPacketData));
                    break;
                case SUB_PACKET_SERVICE_PHONE:
                    Dictionary<ServicePhones, String> servicePhones;
                    Object svp;
                    // Phones accumulate in one dictionary keyed by phone id, created by the first
                    // sub-packet 7 that arrives.
                    if (!optionsFromServer.TryGetValue(TerminalOptionsFromServer.ServicePhones, out svp))
                    {
                        optionsFromServer.Add(TerminalOptionsFromServer.ServicePhones, servicePhones = new Dictionary<ServicePhones, string>());
                    }
                    else
                    {
                        servicePhones = (Dictionary<ServicePhones, String>)svp;
                    }
                    // The layout matches GetServicePhoneSubPacket: phone id byte at 4, byte length
                    // as a word at 5, then string bytes from 7. For example, a 10-byte number has
                    // length 10 and is read from bytes 7 to 16. A repeated phone id throws
                    // ArgumentException.
                    servicePhones.Add((ServicePhones)PacketUtils.getByte(subPacketData, 4), PacketUtils.getString(subPacketData, 7, PacketUtils.getWord(subPacketData, 5)));
                    break;
                case SUB_PACKET_COMMAND_PROCESSING_INFO:
                    List<OrderCommandProcessingInfo> orderCommandProcessingInfos;
                    Object cpi;
                    // Command items accumulate in one list in arrival order, created by the first
                    // sub-packet 8.
                    if (!optionsFromServer.TryGetValue(TerminalOptionsFromServer.OnOrderCommandProcessingInfo, out cpi))
                    {
                        cpi = orderCommandProcessingInfos = new List<OrderCommandProcessingInfo>();
                        optionsFromServer.Add(TerminalOptionsFromServer.OnOrderCommandProcessingInfo, orderCommandProcessingInfos);
                    }
                    else
                    {
                        orderCommandProcessingInfos = (List<OrderCommandProcessingInfo>)cpi;
                    }
                    // The layout comes from GetOrderCommandProcessingInfoSubPacket: command code
                    // at 4, need-connect flag at 5, send-to-server flag at 6 and service phone id
                    // at 7. Each flag is true only for byte 1.
                    orderCommandProcessingInfos.Add(new OrderCommandProcessingInfo((TerminalCommandCodes)PacketUtils.getByte(subPacketData, 4), PacketUtils.getByte(subPacketData, 5) == 1, PacketUtils.getByte(subPacketData, 6) == 1, (ServicePhones)PacketUtils.getByte(subPacketData, 7)));
                    break;
                case SUB_PACKET_MARGIN_INFO:
                    List<MarginInfoForManualAdding> marginsForManualAdding;
                    Object mfma;
                    // Margins accumulate in one list in arrival order, created by the first
                    // sub-packet 9.
                    if (!optionsFromServer.TryGetValue(TerminalOptionsFromServer.ManualMargins, out mfma))
                    {
                        mfma = marginsForManualAdding = new List<MarginInfoForManualAdding>();
                        optionsFromServer.Add(TerminalOptionsFromServer.ManualMargins, marginsForManualAdding);
                    }
                    else
                    {
                        marginsForManualAdding = (List<MarginInfoForManualAdding>)mfma;
                    }

                    // The common margin header is a 32-bit id at offset 4 and a type byte at
                    // offset 8. The type-specific fields start at 9, and the name takes every byte
                    // after them.
                    int id = PacketUtils.getDWord(subPacketData, 4);
                    int byteIndexInPacket = 8;
                    var mType = (MarginTypeForManualAdding)PacketUtils.getByte(subPacketData, byteIndexInPacket);
                    byteIndexInPacket += 1;
                    MarginInfoForManualAdding margin;
                    switch (mType)
                    {
                        case MarginTypeForManualAdding.Fix:
                            // Fix: the 8-byte value at 9 is reinterpreted as the double cost, and
                            // the name runs from 17 to the end. For example, a 25-byte sub-packet
                            // has an 8-byte name.
                            margin = new MarginInfoForManualAddingFix(id, "", PacketUtils.Int64BitsToDouble(PacketUtils.getQWord(subPacketData, byteIndexInPacket)), false);
                            byteIndexInPacket += 8;
                            margin.Name = PacketUtils.getString(subPacketData,
                                                                byteIndexInPacket,
                                                                subPacketData.Length - byteIndexInPacket);
                            break;
                        case MarginTypeForManualAdding.Time:
                        case MarginTypeForManualAdding.Distance:
                            // Time and Distance: a use-minimal flag byte at 9, then six doubles at
                            // 10, 18, 26, 34, 42 and 50. They come in the order
                            // GetManualMarginSubPacket writes them: FirstCost, FirstVal,
                            // ForEachCost, ForEach, RoundLast, RoundCost. The name starts at 58.
                            margin = new MarginInfoForManualAddingTimeOrDistance(id, mType, "", PacketUtils.getByte(subPacketData, byteIndexInPacket) == 1, PacketUtils.getDouble(subPacketData, byteIndexInPacket + 1), PacketUtils.getDouble(subPacketData, byteIndexInPacket + 1 + 8), PacketUtils.getDouble(subPacketData, byteIndexInPacket + 1 + 16), PacketUtils.getDouble(subPacketData, byteIndexInPacket + 1 + 24), PacketUtils.getDouble(subPacketData, byteIndexInPacket + 1 + 32), PacketUtils.getDouble(subPacketData, byteIndexInPacket + 1 + 40), false);
                            byteIndexInPacket += 1 + 8 + 8 + 8 + 8 + 8 + 8;
                            margin.Name = PacketUtils.getString(subPacketData,
                                                                byteIndexInPacket,
                                                                subPacketData.Length - byteIndexInPacket);
                            break;
                        case MarginTypeForManualAdding.Discount:
                        case MarginTypeForManualAdding.Extra:
                            // Discount and Extra: the byte at 9 is the flag written from
                            // IsDiscount, the byte at 10 is the TypeDelta written from СalcType,
                            // and the double starts at 11. The name starts at 19. The constructor
                            // takes these values in a different order from the wire.
                            margin = new MarginInfoForManualAddingExtraOrDiscount(id, mType, "", (TypeDelta)PacketUtils.getByte(subPacketData, byteIndexInPacket + 1), PacketUtils.getDouble(subPacketData, byteIndexInPacket + 2), PacketUtils.getByte(subPacketData, byteIndexInPacket) == 1, false);
                            byteIndexInPacket += 1 + 1 + 8;
                            margin.Name = PacketUtils.getString(subPacketData, byteIndexInPacket, subPacketData.Length - byteIndexInPacket);
                            break;
                        default:
                            // An unknown type byte throws, so an unsupported margin is not
                            // skipped. The exception leaves this method.
                            throw new Exception("С сервера пришёл неподдерживаемый тип наценки, которую можно добавить вручную: " + mType);
                    }
                    TestParams.ArgNotNull(margin);
                    // byteIndexInPacket now points past the type-specific fields, so the name
                    // spans from there to the end of the sub-packet.
                    margin.Name = PacketUtils.getString(subPacketData, byteIndexInPacket, subPacketData.Length - byteIndexInPacket);
                    marginsForManualAdding.Add(margin);
                    break;
                case SUB_PACKET_USE_TAXOMETER_EVEN_NO_GPS:
                    optionsFromServer.Add(TerminalOptionsFromServer.UseTaxometerEvenNoGPS, PacketUtils.getByte(subPacketData, 4) == 1);
                    break;
                case SUB_PACKET_ALLOW_DRIVER_TO_CALL_INTO_DISPATCH:
                    optionsFromServer.Add(TerminalOptionsFromServer.AllowDriverToCallIntoDispatch, PacketUtils.getByte(subPacketData, 4) == 1);
                    break;
                case SUB_PACKET_DISPATCH_PHONE_NUMBER_FOR_DRIVERS:
                    optionsFromServer.Add(TerminalOptionsFromServer.DispatchPhoneNumberForDrivers,
                        PacketUtils.ExtractString(subPacketData));
                    break;
                case SUB_PACKET_HIDE_SERVERS_ADDRESS:
                    optionsFromServer.Add(TerminalOptionsFromServer.HideServerAddress,
                        PacketUtils.ExtractBoolean(subPacketData));
                    break;
                case SUB_PACKET_HIDE_LOGIN:
                    optionsFromServer.Add(TerminalOptionsFromServer.HideLogin,
                        PacketUtils.ExtractBoolean(subPacketData));
                    break;
                case SUB_PACKET_HIDE_PASSWORD:
                    optionsFromServer.Add(TerminalOptionsFromServer.HidePassword,
                        PacketUtils.ExtractBoolean(subPacketData));
                    break;
                case SUB_PACKET_PING_INTERVAL:
                    optionsFromServer.Add(TerminalOptionsFromServer.PingInterval,
                        PacketUtils.ExtractByte(subPacketData));
                    break;
                case SUB_PACKET_PING_CHECK_INTERVAL:
                    optionsFromServer.Add(TerminalOptionsFromServer.PingCheckInterval,
                        PacketUtils.ExtractByte(subPacketData));
                    break;
                case SUB_PACKET_HIDE_BUTTON:
                    Object buttonsToHideO;
                    // Each sub-packet 21 appends one button code to a shared list, mirroring how
                    // SetServerOptions writes one sub-packet per code.
                    if (!optionsFromServer.TryGetValue(TerminalOptionsFromServer.HideButtonCodes, out buttonsToHideO))
                    {
                        buttonsToHideO = new List<TerminalCommandCodes>();
                        optionsFromServer.Add(TerminalOptionsFromServer.HideButtonCodes, buttonsToHideO);
                    }
                    ((List<TerminalCommandCodes>)buttonsToHideO).Add(
                        (TerminalCommandCodes)PacketUtils.ExtractByte(subPacketData));
                    break;
                case SUB_PACKET_BACKLIGHT_MODE:
                    optionsFromServer.Add(TerminalOptionsFromServer.BacklightProcessing,
                        PacketUtils.ExtractInt16(subPacketData));
                    break;
                case SUB_PACKET_BACKLIGHT_MODE_SWITCH_RULE:
                    // The 32-bit value is unpacked into a one-element rule list by
                    // ExtractBacklightRules.
                    optionsFromServer.Add(TerminalOptionsFromServer.AutoSwitchBacklightRules,
                        ExtractBacklightRules(PacketUtils.ExtractInt32(subPacketData)));
                    break;
                case SUB_PACKET_BACKLIGHT_MODE_SWITCH_THEME_DAY:
                    // The day and night theme values are stored as read by ExtractByte;
                    // SetServerOptions converts them with Convert.ToByte, so either numeric type
                    // works for a resend.
                    optionsFromServer.Add(TerminalOptionsFromServer.AutoSwitchBacklightTheme_Day,
                        PacketUtils.ExtractByte(subPacketData));
                    break;
                case SUB_PACKET_BACKLIGHT_MODE_SWITCH_THEME_NIGHT:
                    optionsFromServer.Add(TerminalOptionsFromServer.AutoSwitchBacklightTheme_Night,
                        PacketUtils.ExtractByte(subPacketData));
                    break;
                case SUB_PACKET_DISABLE_SIGNALS:
                    // Stored with the type ExtractInt16 returns, which SetServerOptions unboxes
                    // directly with (Int16) if this dictionary is sent again.
                    optionsFromServer.Add(TerminalOptionsFromServer.Signaling_DisableSignals,
                        PacketUtils.ExtractInt16(subPacketData));
                    break;
                case SUB_PACKET_DISABLE_INTERFACE_ELEMENTS:
                    optionsFromServer.Add(TerminalOptionsFromServer.Interface_DisableElements,
                        PacketUtils.ExtractInt16(subPacketData));
                    break;
                case SUB_PACKET_SHOW_LIST_ITEMS_DELIMETER:
                    optionsFromServer.Add(TerminalOptionsFromServer.Interface_ShowListItemsDelimeter,
                                          PacketUtils.ExtractBoolean(subPacketData));
                    break;
                case SUB_PACKET_ENABLE_DEVICE_LOG:
                    optionsFromServer.Add(TerminalOptionsFromServer.DeviceLogEnable,
                                          PacketUtils.ExtractBoolean(subPacketData));
                    break;
                case SUB_PACKET_HIDE_AUTODISTRIB_TIME:
                    optionsFromServer.Add(TerminalOptionsFromServer.HideAutodistribTime,
                                          PacketUtils.ExtractBoolean(subPacketData));
                    break;
                case SUB_PACKET_ALLOW_DIRECT_CALL_TO_CLIENT:
                    optionsFromServer.Add(TerminalOptionsFromServer.AllowDirectCallToClient,
                                          PacketUtils.ExtractBoolean(subPacketData));
                    break;
                case SUB_PACKET_CAN_TAKE_ORDER_ONLY_IN_DESCRIPTION:
                    optionsFromServer.Add(TerminalOptionsFromServer.CanTakeOrderOnlyInDescription,
                                          PacketUtils.ExtractBoolean(subPacketData));
                    break;
                case SUB_PACKET_COLORIZE_PRETTY_AREAS:
                    optionsFromServer.Add(TerminalOptionsFromServer.ColorizePrettyAreas,
                                          PacketUtils.ExtractBoolean(subPacketData));
                    break;
                // The minimum time with a client is read as a 32-bit value, matching the Int32
                // writer case.
                case SUB_PACKET_MIN_TIME_WITH_CLIENT:
                    optionsFromServer.Add(TerminalOptionsFromServer.MinTimeWithClient,
                                          PacketUtils.ExtractInt32(subPacketData));
                    break;
                // Each default-button value is read as 16 bits, matching the Int16 writer cases.
                case SUB_PACKET_DEFAULTBUTTON_WATINGORDERS:
                    optionsFromServer.Add(TerminalOptionsFromServer.DefaultButton_WatingOrders,
                                          PacketUtils.ExtractInt16(subPacketData));
                    break;
                case SUB_PACKET_DEFAULTBUTTON_TAKEORDER:                                      
                    optionsFromServer.Add(TerminalOptionsFromServer.DefaultButton_TakeOrder,
                                          PacketUtils.ExtractInt16(subPacketData));
                    break;
                case SUB_PACKET_DEFAULTBUTTON_HASLEFT:
                    optionsFromServer.Add(TerminalOptionsFromServer.DefaultButton_HasLeft,
                                          PacketUtils.ExtractInt16(subPacketData));
                    break;
                case SUB_PACKET_DEFAULTBUTTON_RODE:
                    optionsFromServer.Add(TerminalOptionsFromServer.DefaultButton_Rode,
                                          PacketUtils.ExtractInt16(subPacketData));
                    break;
                case SUB_PACKET_DEFAULTBUTTON_WITHCLIENT:
                    optionsFromServer.Add(TerminalOptionsFromServer.DefaultButton_WithClient,
                                          PacketUtils.ExtractInt16(subPacketData));
                    break;
                case SUB_PACKET_DEFAULTBUTTON_FINISH:
                    optionsFromServer.Add(TerminalOptionsFromServer.DefaultButton_Finish,
                                          PacketUtils.ExtractInt16(subPacketData));
                    break;
                // Ids without a case here, including 34, 36 and every id from 44 upward, go to the
                // base parser and never enter optionsFromServer.
                default:
                    base.DoParseSubPacket(subPacketData);
                    break;
            }
        }

        /// <summary>
        /// Expects the packed bytes in the positions GetSimpleBacklightSwithRule fills: start hour,
        /// start minute, stop hour, stop minute. Bytes {22, 30, 6, 0} give a rule from 22:30 to
        /// 06:00. Seconds are always zero, and the result always holds exactly one rule. An hour
        /// byte above 23 does not throw, because the TimeSpan constructor carries the excess into
        /// days.
        /// </summary>
        private List<TimePeriodOperationDescriptorBase> ExtractBacklightRules(int packedRule)
        {
            var rules = new List<TimePeriodOperationDescriptorBase>();
            byte[] data = BinUtils.GetBytes(packedRule);
            rules.Add(new TimePeriodOperationDescriptorBase(new TimeSpan(data[0], data[1], 0), new TimeSpan(data[2], data[3], 0)));
            return rules;
        }

        /// <summary>
        /// Packs only the first rule into four bytes (start hours, start minutes, stop hours, stop
        /// minutes) and combines them with BinUtils.GetInt32. A start of 22:30 and a stop of 06:00
        /// give bytes {22, 30, 6, 0}. Seconds are dropped, and because TimeSpan.Hours is at most
        /// 23, the whole days of a longer span are lost. A negative TimeSpan component makes
        /// Convert.ToByte throw OverflowException.
        /// </summary>
        private int GetSimpleBacklightSwithRule(List<TimePeriodOperationDescriptorBase> value)
        {
            // Both null and empty lists throw. From SetServerOptions only an empty list can
            // arrive, because null values are skipped there.
            if (value == null || value.Count == 0)
            {
                throw new ArgumentException("Не задано правило для переключения темы на водительском терминале");
            }
            TimePeriodOperationDescriptorBase rule = value[0];
            byte[] bytes = new byte[4];
            bytes[0] = Convert.ToByte(rule.TimeStart.Hours);
            bytes[1] = Convert.ToByte(rule.TimeStart.Minutes);
            bytes[2] = Convert.ToByte(rule.TimeStop.Hours);
            bytes[3] = Convert.ToByte(rule.TimeStop.Minutes);
            return BinUtils.GetInt32(bytes, 0);
        }

        /// <summary>
        /// Adds one sub-packet per phone whose number is non-empty. Null or empty numbers are left
        /// out, so the receiver finds no entry for that phone id. A null dictionary adds nothing.
        /// </summary>
        private void FillServicePhones(List<byte[]> preparedOptionsFromServer, Dictionary<ServicePhones, string> servicePhones)
        {
            if (servicePhones != null)
            {
                foreach (var sp in servicePhones)
                {
                    if (String.IsNullOrEmpty(sp.Value))
                    {
                        continue;
                    }
                    preparedOptionsFromServer.Add(GetServicePhoneSubPacket(sp.Key, sp.Value));
                }
            }
        }

        /// <summary>
        /// Adds one sub-packet per item in list order. The list must be non-null; SetServerOptions
        /// ensures this by skipping null values.
        /// </summary>
        private void FillOnOrderCommandProcessingInfo(List<byte[]> preparedOptionsFromServer, List<OrderCommandProcessingInfo> orderCommandProcessingInfos)
        {
            foreach (var cpi in orderCommandProcessingInfos)
            {
                preparedOptionsFromServer.Add(GetOrderCommandProcessingInfoSubPacket(cpi));
            }
        }

        /// <summary>
        /// Adds one sub-packet per margin in list order. Each call to GetManualMarginSubPacket may
        /// also queue an extra-info sub-packet in MarginsExtraInfoSubPackets.
        /// </summary>
        private void FillManualMarginsInfo(List<byte[]> preparedOptionsFromServer, List<MarginInfoForManualAdding> marginsForManualAdding)
        {
            foreach (var margin in marginsForManualAdding)
            {
                preparedOptionsFromServer.Add(GetManualMarginSubPacket(margin));
            }
        }

        /// <summary>
        /// Builds sub-packet 7: the phone id byte, the byte length of the encoded string as a word,
        /// then the string bytes. The length is the byte count from PacketUtils.GetString, not the
        /// character count, which is what the reader's getString at offset 7 needs. The length must
        /// fit in a short, at most 32767 bytes.
        /// </summary>
        private byte[] GetServicePhoneSubPacket(ServicePhones idPhone, string value)
        {
            var servicePhoneBytes = PacketUtils.GetString(value);
            const int subPacketId = 7;
            var bytes = new List<byte[]>();
            bytes.Add(PacketUtils.GetByte((byte)idPhone));
            bytes.Add(PacketUtils.GetWord((short)servicePhoneBytes.Length));
            bytes.Add(servicePhoneBytes);
            return PacketUtils.CreateSubPacket(subPacketId, bytes);
        }

        /// <summary>
        /// Writes four one-byte fields in the order the reader expects at offsets 4 to 7: command
        /// code, need-connect flag, send-to-server flag, service phone id. Each flag is written as
        /// 1 or 0.
        /// </summary>
        private byte[] GetOrderCommandProcessingInfoSubPacket(OrderCommandProcessingInfo item)
        {
            const int subPacketId = 8;
            var bytes = new List<byte[]>();
            bytes.Add(PacketUtils.GetByte((byte)item.CommanCode));
            bytes.Add(PacketUtils.GetByte((byte)(item.NeedConnect ? 1 : 0)));
            bytes.Add(PacketUtils.GetByte((byte)(item.SendToServer ? 1 : 0)));
            bytes.Add(PacketUtils.GetByte((byte)(int)item.ServicePhone));
            return PacketUtils.CreateSubPacket(subPacketId, bytes);
        }


        /// <summary>
        /// GetManualMarginSubPacket reads this flag, and it runs inside SetServerOptions. The
        /// sending constructor has already run SetServerOptions before a caller can set this
        /// property, so setting it afterwards affects only later SetServerOptions calls.
        /// </summary>
        public bool SendMarginsExtraInfo { get; set; }
        
        /// <summary>
        /// Collects the id-36 sub-packets made by GetManualMarginSubPacket. SetServerOptions clears
        /// only preparedOptionsFromServer, so repeated calls add more entries here.
        /// </summary>
        private List<byte[]> MarginsExtraInfoSubPackets = new List<byte[]>();

        /// <summary>
        /// Builds sub-packet 9 for one margin: a 32-bit id, a type byte, the type-specific fields,
        /// then the name bytes to the end, which is the layout DoParseSubPacket decodes. For a Fix
        /// margin with a 6-byte name the payload is 4 + 1 + 8 + 6 = 19 bytes. When
        /// SendMarginsExtraInfo is on and the margin's DisableSumInDiscount is set, an id-36
        /// sub-packet holding the margin id and a single byte 1 is also queued. A type without a
        /// case throws, which makes SetServerOptions fail.
        /// </summary>
        private byte[] GetManualMarginSubPacket(MarginInfoForManualAdding item)
        {
            var bytes = new List<byte[]>();
            bytes.Add(PacketUtils.GetDWord(item.Id));
            bytes.Add(PacketUtils.GetByte((byte)item.Type));
            if (SendMarginsExtraInfo && item.DisableSumInDiscount)
            {
                MarginsExtraInfoSubPackets.Add(PacketUtils.CreateSubPacket(36, new List<byte[]>() { PacketUtils.GetDWord(item.Id), new byte[] { 1 } }));
            }
            // The direct casts below throw InvalidCastException if the object's class does not
            // match what its Type says.
            switch (item.Type)
            {
                case MarginTypeForManualAdding.Fix:
                    bytes.Add(PacketUtils.GetDouble(((MarginInfoForManualAddingFix)item).Cost));
                    break;
                case MarginTypeForManualAdding.Time:
                case MarginTypeForManualAdding.Distance:
                    var ot = ((MarginInfoForManualAddingTimeOrDistance)item);
                    // The flag byte is followed by six doubles, 49 bytes in all, and the reader's
                    // offsets 9 to 57 depend on this exact order.
                    bytes.Add(PacketUtils.GetByte((byte)(ot.UseMinimal ? 1 : 0)));
                    bytes.Add(PacketUtils.GetDouble(ot.FirstCost));
                    bytes.Add(PacketUtils.GetDouble(ot.FirstVal));
                    bytes.Add(PacketUtils.GetDouble(ot.ForEachCost));
                    bytes.Add(PacketUtils.GetDouble(ot.ForEach));
                    bytes.Add(PacketUtils.GetDouble(ot.RoundLast));
                    bytes.Add(PacketUtils.GetDouble(ot.RoundCost));
                    break;
                case MarginTypeForManualAdding.Discount:
                case MarginTypeForManualAdding.Extra:
                    var ed = ((MarginInfoForManualAddingExtraOrDiscount)item);
                    // The order is flag, then calculation type, then value; the reader depends on
                    // it at offsets 9, 10 and 11.
                    bytes.Add(PacketUtils.GetByte((byte)(ed.IsDiscount ? 1 : 0)));
                    bytes.Add(PacketUtils.GetByte((byte)ed.СalcType));
                    bytes.Add(PacketUtils.GetDouble(ed.DeltaValue));
                    break;
                default:
                    throw new Exception(string.Format("Наценка данного типа ({0}) не может быть добавлена с терминала", item.Type));
            }
            // Имя наценки
            bytes.Add(PacketUtils.GetString(item.Name));
            // This literal must equal SUB_PACKET_MARGIN_INFO, the id the reader matches.
            const int subPacketId = 9;
            return PacketUtils.CreateSubPacket(subPacketId, bytes);
        }


        /// <summary>
        /// Built anew on every read: the base bytes first, then driver id (sub-packet 0), session
        /// id (1), the terminal version (34) when set, and then the prepared option sub-packets in
        /// the order SetServerOptions produced them. Options are not re-encoded here, so this
        /// getter never picks up changes made to OptionsFromServer after SetServerOptions.
        /// </summary>
        protected override List<byte[]> Bytes
        {
            get
            {
                // The sub-packets are appended to the list the base getter returns, after the base
                // packet's own entries.
                var bytes = base.Bytes;
                bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_ID_DRIVER, id_driver));
                bytes.Add(PacketUtils.CreateSubPacketInt32(SUB_PACKET_ID_SESSION, idSession));
                if (!String.IsNullOrEmpty(TerminalVersion))
                {
                    bytes.Add(PacketUtils.CreateSubPacketStr(SUB_PACKET_SERVER_VERSION_FOR_TERMINAL, TerminalVersion));
                }
                foreach (var value in preparedOptionsFromServer)
                {
                    bytes.Add(value);
                }
                return bytes;
            }
        }

        /// <summary>
        /// Adds the time delta only when the dictionary exists and contains that key. A packet
        /// without options, or one received without sub-packet 6, prints just the type name.
        /// </summary>
        public override String ToString()
        {
            if (OptionsFromServer != null &&
                OptionsFromServer.ContainsKey(TerminalOptionsFromServer.CurrentDomainTimeDelta))
            {
                return string.Format("{0} delta: {1}", JavaPacketType.sLogonResultSuccess,
                                     OptionsFromServer[TerminalOptionsFromServer.CurrentDomainTimeDelta]);
            }
            return string.Format("{0}", JavaPacketType.sLogonResultSuccess);
        }
    }
}
