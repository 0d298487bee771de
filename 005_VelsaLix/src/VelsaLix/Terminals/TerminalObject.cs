/*
 * Declares the enums for input value kinds, errors when moving to an order substate, order journal
 * stages, service phone slots, terminal states and table identifiers. In each one the member at 0
 * (Unknown, None or Numeric) is also the enum's default value. TerminalState has gaps, and
 * TerminalTableId has extra members far above its sequential run, so neither can be treated as a
 * dense index from 0 to its member count.
 */
using System;
using TaxiGlobalTypes.Terminals;


namespace VelsaLix.Terminals
{
    public enum InputValueType
    {
        /// <summary>
        /// The values run from 0 to 8 with no gaps, in declaration order.
        /// </summary>
        Numeric         = 0,
        Decimal         = 1,
        DecimalAsString = 2,
        String          = 3,
        Boolean         = 4,
        Delimiter       = 5,
        Group           = 6,
        NumberRange     = 7,
        Selector        = 8
    }

    public enum MoveOnOrderSubStateErrorCode
    {
        /// <summary>
        /// Unknown at 0 is what a field of this type holds before any code is assigned; the
        /// specific codes are 1 to 3.
        /// </summary>
        Unknown             = 0,
        WasInThisStateYet   = 1,
        UnknownOrder        = 2,
        BadState            = 3
    }

    public enum OrderJournalPart
    {
        Unknown         = 0,
        TookOrder       = 1,
        HasLeft         = 2,
        WaitingClient   = 3,
        WithClient      = 4,
        OrderNotPaid    = 5,
        /// <summary>
        /// Finish at 6 comes before OrderComplited at 7, and the values rise in declaration order,
        /// so comparing two stages with &lt; or &gt; orders them as listed.
        /// </summary>
        Finish          = 6,
        OrderComplited  = 7
    }

    public enum ServicePhones
    {
        /// <summary>
        /// None is 0 and the slots 1 to 6 are contiguous, so any int from 1 to 6 casts to a named
        /// slot.
        /// </summary>
        None        = 0,
        Rode        = 1,
        NoClient    = 2,
        WithClient  = 3,
        NotPaid     = 4,
        IFree       = 5,
        Waiting     = 6
    }

    public enum TerminalState
    {
        /// <summary>
        /// Connected, Disconnected and OnLine have the values 1, 2 and 3, matching CMD_Connected,
        /// CMD_Disconnected and CMD_OnLine in TerminalCommandCodes, and Pause at 9 matches
        /// CMD_Pause. The two enums are still separate types, so moving a value between them needs
        /// an explicit cast.
        /// </summary>
        Unknown             = 0,
        Connected           = 1,
        Disconnected        = 2,
        OnLine              = 3,
        AssignmentOrder     = 4,
        DistributionOrder   = 5,
        OnOrder             = 6,
        /// <summary>
        /// The values jump from 6 to 9, then to 12, 17, 18 and 20 to 23, so casting an int that
        /// falls in a gap, such as 7, yields an unnamed state.
        /// </summary>
        Pause               = 9,
        Notice              = 12,
        CustomSelect        = 17,
        CustomMessage       = 18,
        InputQuery          = 20,
        Taxometer           = 21,
        Indicators          = 22,
        InputAddress        = 23
    }

    public enum TerminalTableId
    {
        /// <summary>
        /// Ids 0 to 100 each appear exactly once. There are also eight extra members, each ten
        /// times the value of the entry just above it: 180, 340, 350, 360, 380, 920, 930 and 940.
        /// </summary>
        Unknown = 0,
        Areas = 1,
        Cars = 2,
        Times_ArrivalFromChangeArea = 3,
        Buttons_RigthSelectArea = 4,
        Buttons_RigthSelectArea_WithCloseButton = 5,
        PrettyAreasNotFound = 6,
        Buttons_Areas__Left = 7,
        Buttons_Areas__Right = 8,
        TimeIntervalsArrivalAssign = 9,
        TimeIntervalsArrivalAutodistrib = 10,
        TimeIntervalsBreak = 11,
        TimeIntervalsArrivalLate = 12,
        TimeIntervalsCountryToCity = 13,
        TimeIntervalsChangeArea = 14,
        TimeIntervalsFreeOnOrders = 15,
        Buttons_AssignOrder__Rigth = 16,
        Buttons_AssignOrder__LeftSkipInputTimeInterval = 17,
        Buttons_AutodistribOrders_Right = 18,
        /// <summary>
        /// This is 180, ten times Buttons_AutodistribOrders_Right at 18, so a check that limits ids
        /// to at most 100 would leave it out.
        /// </summary>
        Buttons_AutodistribOrders_Right_Ex = 180,
        Item_WaitOrders = 19,
        Item_ErrorWaitingOrders__AreaUnkwonWaitOrders = 20,
        Buttons_AutodistribOrders_Left = 21,
        Buttons_AutodistribOrder__LeftSkipInputTimeInterval = 22,
        ButtonsAreaFreeOnOrder_Rigth = 23,
        ButtonsAreaFreeOnOrder___Change_Rigth = 24,
        TimePeriodFreeOnOrder_Left = 25,
        TimePeriodFreeOnOrder_Rigth = 26,
        BreakReasone = 27,
        ButtonsBreakReasone__Left = 28,
        ButtonsBreakReasone__Rigth = 29,
        ButtonsBreakAreaOnLine__Rigth = 30,
        ButtonsGetAreasFromOnLineCountryTrips__Rigth = 31,
        Message_online_country_trips_free_time_unknown = 32,
        ButtonsMessage_online_country_trips_free_time_unknown___Left = 33,
        ButtonsMessage_online_country_trips_free_time_unknown___Rigth = 34,
        ButtonsMessage_online_country_trips_free_time_unknown___Rigth_Ex = 340,
        ButtonsWindowMovingInArea___Left = 35,
        ButtonsWindowMovingInArea___Left_Ex = 350,
        ButtonsWindowMovingInArea___Rigth = 36,
        ButtonsWindowMovingInArea___Rigth_Ex = 360,
        ButtonsWindowMovingInAreaWithOrders___Left = 37,
        ButtonsWindowMovingInAreaWithOrders___Rigth = 38,
        ButtonsWindowMovingInAreaWithOrders___Rigth_Ex = 380,
        Message_online_country_trips_free_area_unknown = 39,
        Buttons_Window_how_many_will___Left = 40,
        Buttons_Window_how_many_will___Rigth = 41,
        Buttons_Window_on_what_machine_you_are___Left = 42,
        Buttons_Window_on_what_machine_you_are___Rigth = 43,
        Buttons_Window_how_many_will_be_in_town___Left = 44,
        Buttons_Window_how_many_will_be_in_town___Rigth = 45,
        Buttons_Window_how_many_will_be_in_the_area___Left = 46,
        Buttons_Window_how_many_will_be_in_the_area___Rigth = 47,
        Streets = 48,
        Buttons_Window_Exect_Addr___Left = 49,
        Buttons_Window_Exect_Addr___Rigth = 50,
        Buttons_Window_Exect_Addr___Left___question_You_are_here = 51,
        Buttons_Window_Exect_Addr___Rigth_with_cancel = 52,
        Buttons_Window_CHANGE_Exect_Addr___Left = 53,
        Buttons_Window_CHANGE_Exect_Addr___Rigth = 54,
        Buttons_Window___AreaDriverFavorites___Left = 55,
        Buttons_Window___AreaDriverFavorites___Rigth = 56,
        Buttons_Window___AreasInConnectedState___Left = 57,
        Buttons_Window___AreaOrdersPreview___Rigth = 58,
        Buttons_Window___AreaOrdersPreview___Left = 59,
        Item_PreviewOrdersEmpty = 60,
        Buttons_Areas__Right___With_Orders = 61,
        Buttons_QiwiBillExists__Left = 62,
        Buttons_QiwiBillExists__Right = 63,
        Buttons_QiwiBillExists_Confirm__Left = 64,
        Buttons_QiwiBillExists_Confirm__Right = 65,
        QiwiBillCancel_Confirm = 66,
        Message__TerminalNeedUpdate = 67,
        Buttons_TerminalNeedUpdate__Left = 68,
        Buttons_TerminalNeedUpdate__Right = 69,
        Buttons_TerminalNeedUpdate__Right_WM = 70,
        News = 71,
        Buttons_TerminalNeedPhotoInspection__MakePhoto = 72,
        Buttons_TerminalNeedPhotoInspection__WaitResult = 73,
        ButtonsConnected = 74,
        AreasEx = 75,
        AreasExCommands = 76,
        Buttons_DriverInfo__Left = 77,
        Buttons_DriverInfo__Right_Today = 78,
        Buttons_DriverInfo__Right_Yesterday = 79,
        Buttons_DriverInfo__Right_Default = 80,
        DriverInfo = 81,
        ButtonsConnectedYesterday = 82,
        StandartMessages = 83,
        StandartMessages_LeftButtons = 84,
        StandartMessages_RightButtons = 85,
        DriverInfo_Yesterday = 86,
        Buttons_OnOrder_WithClient_Left = 87,
        Buttons_OnOrder_OrderComplited_Left = 88,
        Buttons_OnOrder_HasLeft_Left = 89,
        Buttons_OnOrder_PreWaitingClient_Left = 90,
        Buttons_OnOrder_WaitingClient_Left = 91,
        Buttons_AreasExPreview__Connected__Left = 92,
        /// <summary>
        /// The _wo_Booking variants are 920, 930 and 940, ten times the values 92, 93 and 94 of the
        /// entries they follow.
        /// </summary>
        Buttons_AreasExPreview__Connected__Left_wo_Booking = 920,
        Buttons_AreasExPreview__OnLine__Left = 93,
        Buttons_AreasExPreview__OnLine__Left_wo_Booking = 930,
        Buttons_AreasExPreview__OnOrder__Left = 94,
        Buttons_AreasExPreview__OnOrder__Left_wo_Booking = 940,
        Buttons_SelectCommand = 95,
        ButtonsAreaFreeOnOrder_Rigth_NewAndroidTerminal = 96,
        ButtonsAreaFreeOnOrder___Change_Rigth_NewAndroidTerminal = 97,
        Item_Busy___WaitOrders = 98,
        Button_Ready = 99,
        /// <summary>
        /// Buttons_OnOrder_TookOrder_Left at 100 is the highest sequential id; only the eight
        /// tenfold extras lie above it.
        /// </summary>
        Buttons_OnOrder_TookOrder_Left = 100
    }
}
