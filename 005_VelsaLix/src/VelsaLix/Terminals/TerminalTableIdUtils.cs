/*
 * Classifies integer terminal table ids and maps some of them to string table names. Two reserved
 * inclusive ranges, 7000–7999 for busy lists and 8000–8999 for ready lists, are tested by
 * IsBusyList and IsReadyList. TerminalTableIdToString checks both ranges first and returns null
 * for them. Other ids are cast to TerminalTableId: three members map to names and a long group
 * maps to null. Every other value, including integers with no matching member, throws
 * NotSupportedException.
 */
using System;

namespace VelsaLix.Terminals
{
    /// <summary>
    /// Holds only constants and functions of their argument, so it keeps no state and needs no call
    /// order.
    /// </summary>
    public static class TerminalTableIdUtils
    {
        /// <summary>
        /// Начало означивания для Busy(занят) списков
        /// </summary>
        public const int busy_offset_begin = 7000;
        /// <summary>
        /// Конец означивания для Busy(занят) списков
        /// </summary>
        public const int busy_offset_end = 7999;

        /// <summary>
        /// Начало означивания для Ready(свободен) списков
        /// </summary>
        public const int ready_offset_begin = 8000;
        /// <summary>
        /// Конец означивания для Ready(свободен) списков
        /// </summary>
        public const int ready_offset_end = 8999;

        /// <summary>
        /// Определяет является ли данный ID для Busy(занят) списков
        /// </summary>
        /// <param name="terminal_table_id"></param>
        /// <returns></returns>
        public static bool IsBusyList(int terminal_table_id)
        {
            // Both bounds are inclusive, so 7000 and 7999 are busy ids, while 6999 and 8000 are
            // not. Any int, including a negative one, is accepted and simply yields false outside
            // the range.
            return terminal_table_id >= busy_offset_begin && terminal_table_id <= busy_offset_end;
        }

        /// <summary>
        /// Определяет является ли данный ID для Ready(свободен) списков
        /// </summary>
        /// <param name="terminal_table_id"></param>
        /// <returns></returns>
        public static bool IsReadyList(int terminal_table_id)
        {
            // The ready range starts right after the busy one, so no id belongs to both. 8000 and
            // 8999 are ready ids, and 7999 and 9000 are not.
            return terminal_table_id >= ready_offset_begin && terminal_table_id <= ready_offset_end;
        }

        /// <summary>
        /// Возвращает строковый идентификатор таблица по цифровому или null (т.к. эти команды получают списки динамически)
        /// </summary>
        /// <param name="terminal_table_id"></param>
        /// <returns></returns>
        public static string TerminalTableIdToString(int terminal_table_id)
        {
            // The range test comes before the enum cast. Ids from 7000 to 8999 therefore return
            // null whether or not TerminalTableId declares a member with that value.
            if (TerminalTableIdUtils.IsBusyList(terminal_table_id) || TerminalTableIdUtils.IsReadyList(terminal_table_id))
            {
                // Null means the id is accepted but has no fixed table name. Callers have to tell
                // it apart from the exception thrown for ids not handled below.
                return null;
            }

            // Casting an int to an enum does not check the value. An undeclared number reaches the
            // switch unchanged, matches no label and falls through to the throw at the end.
            switch ((TerminalTableId)terminal_table_id)
            {
                // Only these three members have a string name: "areas", "cars" and
                // "crew_break_types".
                case TerminalTableId.Areas:
                    return "areas";
                case TerminalTableId.Cars:
                    return "cars";
                case TerminalTableId.BreakReasone:
                    return "crew_break_types";

                // Every label from here down shares the single return null at the end of the
                // group. Adding a label here makes a new member return null instead of throwing.
                case TerminalTableId.Times_ArrivalFromChangeArea:
                case TerminalTableId.Buttons_RigthSelectArea:
                case TerminalTableId.Buttons_RigthSelectArea_WithCloseButton:
                case TerminalTableId.PrettyAreasNotFound:
                case TerminalTableId.Buttons_Areas__Left:
                case TerminalTableId.Buttons_Areas__Right:
                case TerminalTableId.TimeIntervalsArrivalAssign:
                case TerminalTableId.TimeIntervalsArrivalAutodistrib:
                case TerminalTableId.TimeIntervalsBreak:
                case TerminalTableId.TimeIntervalsArrivalLate:
                case TerminalTableId.TimeIntervalsCountryToCity:
                case TerminalTableId.TimeIntervalsChangeArea:
                case TerminalTableId.TimeIntervalsFreeOnOrders:
                case TerminalTableId.Buttons_AssignOrder__Rigth:
                case TerminalTableId.Buttons_AssignOrder__LeftSkipInputTimeInterval:
                case TerminalTableId.Buttons_AutodistribOrders_Right:
                case TerminalTableId.Item_WaitOrders:
                case TerminalTableId.Item_ErrorWaitingOrders__AreaUnkwonWaitOrders:
                case TerminalTableId.Buttons_AutodistribOrders_Left:
                case TerminalTableId.Buttons_AutodistribOrder__LeftSkipInputTimeInterval:
                case TerminalTableId.ButtonsAreaFreeOnOrder_Rigth:
                case TerminalTableId.ButtonsAreaFreeOnOrder___Change_Rigth:
                case TerminalTableId.TimePeriodFreeOnOrder_Left:
                case TerminalTableId.TimePeriodFreeOnOrder_Rigth:
                case TerminalTableId.ButtonsBreakReasone__Left:
                case TerminalTableId.ButtonsBreakReasone__Rigth:
                case TerminalTableId.ButtonsBreakAreaOnLine__Rigth:
                case TerminalTableId.ButtonsGetAreasFromOnLineCountryTrips__Rigth:
                case TerminalTableId.Message_online_country_trips_free_time_unknown:
                case TerminalTableId.ButtonsMessage_online_country_trips_free_time_unknown___Left:
                case TerminalTableId.ButtonsMessage_online_country_trips_free_time_unknown___Rigth:
                case TerminalTableId.ButtonsWindowMovingInArea___Left:
                case TerminalTableId.ButtonsWindowMovingInArea___Rigth:
                case TerminalTableId.ButtonsWindowMovingInAreaWithOrders___Left:
                case TerminalTableId.ButtonsWindowMovingInAreaWithOrders___Rigth:
                case TerminalTableId.Message_online_country_trips_free_area_unknown:
                case TerminalTableId.Buttons_Window_how_many_will___Left:
                case TerminalTableId.Buttons_Window_how_many_will___Rigth:
                case TerminalTableId.Buttons_Window_on_what_machine_you_are___Left:
                case TerminalTableId.Buttons_Window_on_what_machine_you_are___Rigth:
                case TerminalTableId.Buttons_Window_how_many_will_be_in_town___Left:
                case TerminalTableId.Buttons_Window_how_many_will_be_in_town___Rigth:
                case TerminalTableId.Buttons_Window_how_many_will_be_in_the_area___Left:
                case TerminalTableId.Buttons_Window_how_many_will_be_in_the_area___Rigth:
                // Streets returns null like the labels around it, unlike Areas and Cars above,
                // which return names.
                case TerminalTableId.Streets:
                case TerminalTableId.Buttons_Window_Exect_Addr___Left:
                case TerminalTableId.Buttons_Window_Exect_Addr___Rigth:
                case TerminalTableId.Buttons_Window_Exect_Addr___Left___question_You_are_here:
                case TerminalTableId.Buttons_Window_Exect_Addr___Rigth_with_cancel:
                case TerminalTableId.Buttons_Window_CHANGE_Exect_Addr___Left:
                case TerminalTableId.Buttons_Window_CHANGE_Exect_Addr___Rigth:
                case TerminalTableId.Buttons_Window___AreaDriverFavorites___Left:
                case TerminalTableId.Buttons_Window___AreaDriverFavorites___Rigth:
                case TerminalTableId.Buttons_Window___AreasInConnectedState___Left:
                case TerminalTableId.Buttons_Window___AreaOrdersPreview___Rigth:
                case TerminalTableId.Buttons_Window___AreaOrdersPreview___Left:
                case TerminalTableId.Item_PreviewOrdersEmpty:
                case TerminalTableId.Buttons_Areas__Right___With_Orders:
                case TerminalTableId.Buttons_QiwiBillExists__Left:
                case TerminalTableId.Buttons_QiwiBillExists__Right:
                case TerminalTableId.Buttons_QiwiBillExists_Confirm__Left:
                case TerminalTableId.Buttons_QiwiBillExists_Confirm__Right:
                case TerminalTableId.QiwiBillCancel_Confirm:
                case TerminalTableId.Message__TerminalNeedUpdate:
                case TerminalTableId.Buttons_TerminalNeedUpdate__Left:
                case TerminalTableId.Buttons_TerminalNeedUpdate__Right:
                case TerminalTableId.Buttons_TerminalNeedUpdate__Right_WM:
                case TerminalTableId.Buttons_TerminalNeedPhotoInspection__MakePhoto:
                case TerminalTableId.Buttons_TerminalNeedPhotoInspection__WaitResult:
                case TerminalTableId.ButtonsConnected:
                case TerminalTableId.AreasEx:
                case TerminalTableId.AreasExCommands:
                case TerminalTableId.Buttons_DriverInfo__Left:
                case TerminalTableId.Buttons_DriverInfo__Right_Today:
                case TerminalTableId.Buttons_DriverInfo__Right_Yesterday:
                case TerminalTableId.Buttons_DriverInfo__Right_Default:
                case TerminalTableId.DriverInfo:
                case TerminalTableId.ButtonsConnectedYesterday:
                case TerminalTableId.StandartMessages:
                case TerminalTableId.StandartMessages_LeftButtons:
                case TerminalTableId.StandartMessages_RightButtons:
                case TerminalTableId.DriverInfo_Yesterday:
                case TerminalTableId.Buttons_OnOrder_WithClient_Left:
                case TerminalTableId.Buttons_OnOrder_OrderComplited_Left:
                case TerminalTableId.Buttons_OnOrder_HasLeft_Left:
                case TerminalTableId.Buttons_OnOrder_PreWaitingClient_Left:
                case TerminalTableId.Buttons_OnOrder_WaitingClient_Left:
                case TerminalTableId.Buttons_AreasExPreview__Connected__Left:
                case TerminalTableId.Buttons_AreasExPreview__OnLine__Left:
                case TerminalTableId.Buttons_AreasExPreview__OnOrder__Left:
                case TerminalTableId.Buttons_SelectCommand:
                case TerminalTableId.ButtonsAreaFreeOnOrder_Rigth_NewAndroidTerminal:
                case TerminalTableId.ButtonsAreaFreeOnOrder___Change_Rigth_NewAndroidTerminal:
                case TerminalTableId.Item_Busy___WaitOrders:
                case TerminalTableId.Button_Ready:
                case TerminalTableId.Buttons_OnOrder_TookOrder_Left:
                case TerminalTableId.Buttons_AutodistribOrders_Right_Ex:
                case TerminalTableId.ButtonsMessage_online_country_trips_free_time_unknown___Rigth_Ex:
                case TerminalTableId.ButtonsWindowMovingInArea___Left_Ex:
                case TerminalTableId.ButtonsWindowMovingInArea___Rigth_Ex:
                case TerminalTableId.ButtonsWindowMovingInAreaWithOrders___Rigth_Ex:
                case TerminalTableId.Buttons_AreasExPreview__Connected__Left_wo_Booking:
                case TerminalTableId.Buttons_AreasExPreview__OnLine__Left_wo_Booking:
                case TerminalTableId.Buttons_AreasExPreview__OnOrder__Left_wo_Booking:
                    // Members listed here get the same null as ids in the busy and ready ranges,
                    // so null alone does not show which case applied.
                    return null;
            }

            // Reached for any member not listed above and for any undeclared integer. A new
            // TerminalTableId member must be added to a case or this method throws for it. The
            // exception carries no message, so the failing id does not appear in it.
            throw new NotSupportedException();
        }
    }
}
