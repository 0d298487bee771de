/*
 * Names the integer command codes in ranges: named commands from 1 to 48, a block from 50 to 100
 * under the service signal heading, a block from 101 to 150 under the ordinary signal heading,
 * further named commands from 151 to 161, and a group listed downward from 255 to 240. The
 * underlying type is int, but every value lies between 0 and 255, so each one fits in a single
 * byte.
 */
namespace TaxiGlobalTypes.Terminals
{
    public enum TerminalCommandCodes
    {
        /// <summary>
        /// Unknown is 0, which is also the default value of the enum, so an unassigned field or
        /// default(TerminalCommandCodes) reads as Unknown.
        /// </summary>
        Unknown = 0,
        CMD_Connected = 1,
        CMD_Disconnected = 2,
        CMD_OnLine = 3,
        SPECIAL_COMMAND_SMS_off = 4,
        SPECIAL_COMMAND_CALL_off = 5,
        CMD_WantTakeOrder = 6,
        SPECIAL_COMMAND_CLOSE = 7,
        CMD_ChangeAreas = 8,
        CMD_Pause = 9,
        /// <summary>
        /// The SELECT members are spread out: the unsuffixed SELECT is 10, SELECT_2 is 32, SELECT_3
        /// to SELECT_10 run from 40 to 47, and SELECT_1 comes last at 48. Because of this, a suffix
        /// cannot be turned into its value by adding a fixed offset.
        /// </summary>
        SPECIAL_COMMAND_SELECT = 10,
        CMD_Border = 11,
        SPECIAL_COMMAND_SearchAreaByGPS = 12,
        CMD_Order_HasLeft = 13,
        CMD_ChangeArriveTime = 14,
        CMD_CallForZCPOrder = 15,
        CMD_Order_Rode = 16,
        CMD_Order_WithClient = 17,
        CMD_Order_Complited = 18,
        CMD_Margins = 19,
        CMD_AskCallForZCPOrder = 20,
        CMD_Alert = 21,
        CMD_ASK_BALANCE = 22,
        CMD_My_Booking = 23,
        CMD_CakesForSale = 24,
        CMD_LastBalnceOperations = 25,
        CMD_AskCallToClient = 26,
        CMD_Order_NoClient = 27,
        CMD_AddMargins = 28,
        CMD_Pricing = 29,
        CMD_WantSelectFreeArea = 30,
        CMD_IFree = 31,
        SPECIAL_COMMAND_SELECT_2 = 32,
        CMD_Stay = 33,
        CMD_NOT_PAID = 34,
        SPECIAL_COMMAND_SEND_ERROR_MSG = 35,
        SPECIAL_COMMAND_SEND_OFFER_MSG = 36,
        SPECIAL_COMMAND_SEND_MSG = 37,
        CMD_RemoveMargins = 38,
        SPECIAL_COMMAND_SET_MANUAL_COST = 39,
        SPECIAL_COMMAND_SELECT_3 = 40,
        SPECIAL_COMMAND_SELECT_4 = 41,
        SPECIAL_COMMAND_SELECT_5 = 42,
        SPECIAL_COMMAND_SELECT_6 = 43,
        SPECIAL_COMMAND_SELECT_7 = 44,
        SPECIAL_COMMAND_SELECT_8 = 45,
        SPECIAL_COMMAND_SELECT_9 = 46,
        SPECIAL_COMMAND_SELECT_10 = 47,
        /// <summary>
        /// SELECT_1 at 48 ends the first run, and no member uses 49, so casting 49 to this type
        /// gives an unnamed value rather than Unknown.
        /// </summary>
        SPECIAL_COMMAND_SELECT_1 = 48,

        // Выбор служебного сигнала
        CMD_SYS_50 = 50,
        /// <summary>
        /// Each CMD_SYS value equals its numeric suffix, so a number n from 50 to 100 maps to its
        /// member by a plain cast; for example, (TerminalCommandCodes)73 is CMD_SYS_73.
        /// </summary>
        CMD_SYS_51 = 51,
        CMD_SYS_52 = 52,
        CMD_SYS_53 = 53,
        CMD_SYS_54 = 54,
        CMD_SYS_55 = 55,
        CMD_SYS_56 = 56,
        CMD_SYS_57 = 57,
        CMD_SYS_58 = 58,
        CMD_SYS_59 = 59,
        CMD_SYS_60 = 60,
        CMD_SYS_61 = 61,
        CMD_SYS_62 = 62,
        CMD_SYS_63 = 63,
        CMD_SYS_64 = 64,
        CMD_SYS_65 = 65,
        CMD_SYS_66 = 66,
        CMD_SYS_67 = 67,
        CMD_SYS_68 = 68,
        CMD_SYS_69 = 69,
        CMD_SYS_70 = 70,
        CMD_SYS_71 = 71,
        CMD_SYS_72 = 72,
        CMD_SYS_73 = 73,
        CMD_SYS_74 = 74,
        CMD_SYS_75 = 75,
        CMD_SYS_76 = 76,
        CMD_SYS_77 = 77,
        CMD_SYS_78 = 78,
        CMD_SYS_79 = 79,
        CMD_SYS_80 = 80,
        CMD_SYS_81 = 81,
        CMD_SYS_82 = 82,
        CMD_SYS_83 = 83,
        CMD_SYS_84 = 84,
        CMD_SYS_85 = 85,
        CMD_SYS_86 = 86,
        CMD_SYS_87 = 87,
        CMD_SYS_88 = 88,
        CMD_SYS_89 = 89,
        CMD_SYS_90 = 90,
        CMD_SYS_91 = 91,
        CMD_SYS_92 = 92,
        CMD_SYS_93 = 93,
        CMD_SYS_94 = 94,
        CMD_SYS_95 = 95,
        CMD_SYS_96 = 96,
        CMD_SYS_97 = 97,
        CMD_SYS_98 = 98,
        CMD_SYS_99 = 99,
        CMD_SYS_100 = 100,

        // Выбор обычного сигнала

        CMD_SEL_101 = 101,
        /// <summary>
        /// The CMD_SEL values also equal their suffixes. The block 101 to 150 starts right after
        /// CMD_SYS_100 with no gap, so the boundary between the two blocks lies between 100 and
        /// 101.
        /// </summary>
        CMD_SEL_102 = 102,
        CMD_SEL_103 = 103,
        CMD_SEL_104 = 104,
        CMD_SEL_105 = 105,
        CMD_SEL_106 = 106,
        CMD_SEL_107 = 107,
        CMD_SEL_108 = 108,
        CMD_SEL_109 = 109,
        CMD_SEL_110 = 110,
        CMD_SEL_111 = 111,
        CMD_SEL_112 = 112,
        CMD_SEL_113 = 113,
        CMD_SEL_114 = 114,
        CMD_SEL_115 = 115,
        CMD_SEL_116 = 116,
        CMD_SEL_117 = 117,
        CMD_SEL_118 = 118,
        CMD_SEL_119 = 119,
        CMD_SEL_120 = 120,
        CMD_SEL_121 = 121,
        CMD_SEL_122 = 122,
        CMD_SEL_123 = 123,
        CMD_SEL_124 = 124,
        CMD_SEL_125 = 125,
        CMD_SEL_126 = 126,
        CMD_SEL_127 = 127,
        CMD_SEL_128 = 128,
        CMD_SEL_129 = 129,
        CMD_SEL_130 = 130,
        CMD_SEL_131 = 131,
        CMD_SEL_132 = 132,
        CMD_SEL_133 = 133,
        CMD_SEL_134 = 134,
        CMD_SEL_135 = 135,
        CMD_SEL_136 = 136,
        CMD_SEL_137 = 137,
        CMD_SEL_138 = 138,
        CMD_SEL_139 = 139,
        CMD_SEL_140 = 140,
        CMD_SEL_141 = 141,
        CMD_SEL_142 = 142,
        CMD_SEL_143 = 143,
        CMD_SEL_144 = 144,
        CMD_SEL_145 = 145,
        CMD_SEL_146 = 146,
        CMD_SEL_147 = 147,
        CMD_SEL_148 = 148,
        CMD_SEL_149 = 149,
        CMD_SEL_150 = 150,


        /// <summary>
        /// CMD_Qiwi at 151 directly follows CMD_SEL_150, so a range test on the ordinary block that
        /// runs past 150 would also catch this command.
        /// </summary>
        CMD_Qiwi = 151,

        // для карт, после выбора направления из списка -- спрашивать с какого адреса
        CMD_Map_RouteTo_AddrFrom = 152,
        // для карт, после выбора конечного адреса из списка -- спрашивать к какому адресу 
        CMD_Map_ShowRoute_AddrTo = 153,
        CMD_RequestUpdate = 154,
        CMD_Busy = 155,
        CMD_MakeSnapshot = 156,
        CMD_MMSFree = 157,
        CMD_Properties = 158,
        CMD_InfoAboutMe = 159,
        CMD_InfoAboutMe_Yesterday = 160,

        /// <summary>
        /// CMD_Ready at 161 is the highest value in the upward run, and no member uses 162 to 239.
        /// </summary>
        CMD_Ready = 161,

        /// <summary>
        /// The sixteen members from here down are numbered in descending order from 255 to 240, so
        /// they fill the top of the byte range.
        /// </summary>
        CMD_GET_ORDER_DESCRIPTION = 255,
        CMD_WANT_BACK = 254,
        CMD_DISMISS_ORDER = 253,
        CMD_LATE = 252,
        CMD_BOOKING = 251,
        CMD_ASK_CALL = 250,
        CMD_CANCEL = 249,
        CMD_ChangeFreeTime = 248,
        CMD_AreasInfo = 247,
        CMD_PrettyAreasInfo = 246,
        CMD_QueryNews = 245,
        CMD_GetMotivationHistory = 244,
        CMD_InPlace = 243,
        CMD_DISMISS_ORDER_ONASSIGN = 242,
        CMD_DISMISS_ORDER_ONSTATECREATED = 241,
        /// <summary>
        /// The three DISMISS_ORDER_ON variants at 242, 241 and 240 are separate values from
        /// CMD_DISMISS_ORDER at 253, so a case for CMD_DISMISS_ORDER alone does not match them.
        /// </summary>
        CMD_DISMISS_ORDER_ONSTATEWAIT = 240
    }

}
