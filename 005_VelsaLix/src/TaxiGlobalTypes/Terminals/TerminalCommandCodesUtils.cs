
/*
 * Classifies terminal command codes and turns them into display text. IsSelectCommand is an
 * extension that says whether a code is a selection command, either by name or because it falls in
 * one of two numeric bands. TerminalCommandCodesToStr.ToString maps each listed code to a fixed
 * Russian label. For the numbered system and selection groups it returns the enum member's own
 * name instead, and it throws for anything else. ToStringWM wraps that call and keeps the
 * exception from escaping by falling back to the code's integer value, so any code, even a number
 * cast to the enum, still prints.
 */
namespace TaxiGlobalTypes.Terminals {
  public static class TerminalCommandCodesUtils {
    /// <summary>
    /// Start of the first numeric band of selection codes. IsSelectCommand accepts this value and
    /// the next seven, so 40 through 47.
    /// </summary>
    public const int SPECIAL_COMMAND_SELECT___OFF_SET = 40;
    public const int CMD_SYS___OFF_SET = 50;
    /// <summary>
    /// Start of the second, wider band. IsSelectCommand accepts this value and the next 49, so 101
    /// through 150 inclusive.
    /// </summary>
    public const int SPECIAL_COMMAND_SELECT___OFF_SET_EX = 101;
    /// <summary>
    /// Checks the three named selection members first, then tests the raw integer value against the
    /// two bands. A code therefore counts as a selection even when it is only a number cast to the
    /// enum. Example: (TerminalCommandCodes)45 gives true, 48 gives false, 150 gives true and 151
    /// gives false.
    /// </summary>
    public static bool IsSelectCommand(this TerminalCommandCodes commandCode) {
      switch (commandCode) {
        // Named members are matched before any numeric check, so they count whatever their
        // underlying values are.
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT:
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT_1:
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT_2:
          return true;
        default:
          {
            // Both bounds are inclusive: 40 + 7 = 47 is the last value this band accepts.
            if (((int)commandCode >= SPECIAL_COMMAND_SELECT___OFF_SET) && ((int)commandCode <= SPECIAL_COMMAND_SELECT___OFF_SET + 7)) {
              return true;
            } else {
              // Also inclusive at both ends: 101 + 49 = 150 is the upper bound. Anything from 48
              // to 100 that was not matched by name returns false.
              if (((int)commandCode >= SPECIAL_COMMAND_SELECT___OFF_SET_EX) && ((int)commandCode <= SPECIAL_COMMAND_SELECT___OFF_SET_EX + 49)) {
                return true;
              } else {
                return false;
              }
            }
          }
      }
    }
  }

  /// <summary>
  /// Holds the label lookup. Its ToString is a static overload that takes a code, not an override,
  /// so it must be called through the class name. ToStringWM, by contrast, can be called on a code
  /// directly.
  /// </summary>
  public static class TerminalCommandCodesToStr {
    /// <summary>
    /// One switch arm per supported code. The plain-label arms pass string.Format no arguments and
    /// no braces, so the text comes back as written. Labels are not unique per code, so a label
    /// cannot be mapped back to its code.
    /// </summary>
    public static string ToString(TerminalCommandCodes value) {
      switch (value) {
        // Each plain-label arm returns a fixed Russian string.
        case TerminalCommandCodes.CMD_Connected:
          return string.Format("Завершить смену");
        case TerminalCommandCodes.CMD_Disconnected:
          return string.Format("Отключиться");
        case TerminalCommandCodes.CMD_OnLine:
          return string.Format("На линии");
        case TerminalCommandCodes.CMD_WantTakeOrder:
          return string.Format("Взять заказ");
        case TerminalCommandCodes.CMD_ChangeAreas:
          return string.Format("Сменить район");
        case TerminalCommandCodes.CMD_Pause:
          return string.Format("На перерыв");
        case TerminalCommandCodes.CMD_Order_HasLeft:
          return string.Format("Выехал");
        case TerminalCommandCodes.CMD_ChangeArriveTime:
          return string.Format("Сменить время прибытия");
        case TerminalCommandCodes.CMD_Order_Rode:
          return string.Format("Подъехал");
        case TerminalCommandCodes.CMD_Order_WithClient:
          return string.Format("С клиентом");
        case TerminalCommandCodes.CMD_Order_Complited:
          return string.Format("Заказ завершен");
        case TerminalCommandCodes.CMD_Margins:
          return string.Format("Наценки");
        case TerminalCommandCodes.CMD_GET_ORDER_DESCRIPTION:
          return string.Format("Описание заказа");
        case TerminalCommandCodes.CMD_WANT_BACK:
          return string.Format("Назад");
        case TerminalCommandCodes.CMD_DISMISS_ORDER:
          // The four dismissal codes get full descriptive sentences naming the order stage at
          // which the driver refused, rather than short button-style labels.
          return string.Format("Водитель отказался от заказа в момент когда ехал к клиенту");
        case TerminalCommandCodes.CMD_DISMISS_ORDER_ONASSIGN:
          return string.Format("Водитель отказался от заказа в момент назначения заказа");
        case TerminalCommandCodes.CMD_DISMISS_ORDER_ONSTATECREATED:
          return string.Format("Водитель отказался от заказа в момент когда заказ отдан, но водитель еще не выехал");
        case TerminalCommandCodes.CMD_DISMISS_ORDER_ONSTATEWAIT:
          return string.Format("Водитель отказался от заказа в момент когда он подъехал к адресу подачи");
        case TerminalCommandCodes.CMD_LATE:
          return string.Format("Опаздываю");
        case TerminalCommandCodes.CMD_BOOKING:
          return string.Format("Бронь");
        case TerminalCommandCodes.CMD_My_Booking:
          return string.Format("Моя бронь");
        case TerminalCommandCodes.CMD_Alert:
          return string.Format("Тревога");
        case TerminalCommandCodes.CMD_ASK_CALL:
          return string.Format("Заказать звонок");
        case TerminalCommandCodes.CMD_CANCEL:
          return string.Format("Отмена");
        case TerminalCommandCodes.CMD_ChangeFreeTime:
          return string.Format("Изменить время освобождения");
        case TerminalCommandCodes.CMD_AreasInfo:
          return string.Format("Районы");
        case TerminalCommandCodes.CMD_PrettyAreasInfo:
          return string.Format("Привлекательные районы");
        case TerminalCommandCodes.CMD_QueryNews:
          return string.Format("Новости");
        case TerminalCommandCodes.CMD_ASK_BALANCE:
          return string.Format("Баланс");
        case TerminalCommandCodes.CMD_CakesForSale:
          return string.Format("Тарифы");
        case TerminalCommandCodes.CMD_LastBalnceOperations:
          return string.Format("Выписка");
        case TerminalCommandCodes.CMD_AskCallToClient:
          return string.Format("Звонок клиенту");
        case TerminalCommandCodes.CMD_Order_NoClient:
          return string.Format("Клиент не выходит");
        case TerminalCommandCodes.CMD_AddMargins:
          return string.Format("Добавить наценку");
        case TerminalCommandCodes.CMD_Pricing:
          return string.Format("Ценообразование");
        case TerminalCommandCodes.CMD_WantSelectFreeArea:
          return string.Format("Водитель хочет указать район освобождения");
        case TerminalCommandCodes.CMD_IFree:
          return string.Format("Я свободен");
        case TerminalCommandCodes.CMD_NOT_PAID:
          return string.Format("Заказ не оплачен");
        case TerminalCommandCodes.CMD_InPlace:
          return string.Format("На месте");
        case TerminalCommandCodes.SPECIAL_COMMAND_SEND_ERROR_MSG:
          return string.Format("Жалоба");
        case TerminalCommandCodes.SPECIAL_COMMAND_SEND_OFFER_MSG:
          return string.Format("Предложение");
        case TerminalCommandCodes.SPECIAL_COMMAND_CLOSE:
          return string.Format("Закрыть");
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT:
          return string.Format("Выбрать");
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT_2:
          return string.Format("Выбрать2");
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT_1:
          return string.Format("Выбрать1");
        // The numbered system codes share one arm and print the enum member's own name through the
        // {0} placeholder rather than a fixed label.
        case TerminalCommandCodes.CMD_SYS_52:
        case TerminalCommandCodes.CMD_SYS_53:
        case TerminalCommandCodes.CMD_SYS_54:
        case TerminalCommandCodes.CMD_SYS_55:
        case TerminalCommandCodes.CMD_SYS_56:
        case TerminalCommandCodes.CMD_SYS_57:
        case TerminalCommandCodes.CMD_SYS_58:
        case TerminalCommandCodes.CMD_SYS_59:
        case TerminalCommandCodes.CMD_SYS_60:
        case TerminalCommandCodes.CMD_SYS_61:
        case TerminalCommandCodes.CMD_SYS_62:
        case TerminalCommandCodes.CMD_SYS_63:
        case TerminalCommandCodes.CMD_SYS_64:
        case TerminalCommandCodes.CMD_SYS_65:
        case TerminalCommandCodes.CMD_SYS_66:
        case TerminalCommandCodes.CMD_SYS_67:
        case TerminalCommandCodes.CMD_SYS_68:
        case TerminalCommandCodes.CMD_SYS_69:
        case TerminalCommandCodes.CMD_SYS_70:
        case TerminalCommandCodes.CMD_SYS_71:
        case TerminalCommandCodes.CMD_SYS_72:
        case TerminalCommandCodes.CMD_SYS_73:
        case TerminalCommandCodes.CMD_SYS_74:
        case TerminalCommandCodes.CMD_SYS_75:
        case TerminalCommandCodes.CMD_SYS_76:
        case TerminalCommandCodes.CMD_SYS_77:
        case TerminalCommandCodes.CMD_SYS_78:
        case TerminalCommandCodes.CMD_SYS_79:
        case TerminalCommandCodes.CMD_SYS_80:
        case TerminalCommandCodes.CMD_SYS_81:
        case TerminalCommandCodes.CMD_SYS_82:
        case TerminalCommandCodes.CMD_SYS_83:
        case TerminalCommandCodes.CMD_SYS_84:
        case TerminalCommandCodes.CMD_SYS_85:
        case TerminalCommandCodes.CMD_SYS_86:
        case TerminalCommandCodes.CMD_SYS_87:
        case TerminalCommandCodes.CMD_SYS_88:
        case TerminalCommandCodes.CMD_SYS_89:
        case TerminalCommandCodes.CMD_SYS_90:
        case TerminalCommandCodes.CMD_SYS_91:
        case TerminalCommandCodes.CMD_SYS_92:
        case TerminalCommandCodes.CMD_SYS_93:
        case TerminalCommandCodes.CMD_SYS_94:
        case TerminalCommandCodes.CMD_SYS_95:
        case TerminalCommandCodes.CMD_SYS_96:
        case TerminalCommandCodes.CMD_SYS_97:
        case TerminalCommandCodes.CMD_SYS_98:
        case TerminalCommandCodes.CMD_SYS_99:
        case TerminalCommandCodes.CMD_SYS_100:
        case TerminalCommandCodes.CMD_SYS_50:
        case TerminalCommandCodes.CMD_SYS_51:
          return string.Format("{0}", value);//назначенные заказу
        // The select codes numbered 3 to 10 each get their own fixed label, unlike the numbered
        // selection group further down.
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT_3:
          return string.Format("Выбрать3");
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT_4:
          return string.Format("Выбрать4");
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT_5:
          return string.Format("Выбрать5");
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT_6:
          return string.Format("Выбрать6");
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT_7:
          return string.Format("Выбрать7");
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT_8:
          return string.Format("Выбрать8");
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT_9:
          return string.Format("Выбрать9");
        case TerminalCommandCodes.SPECIAL_COMMAND_SELECT_10:
          return string.Format("Выбрать10");
        case TerminalCommandCodes.SPECIAL_COMMAND_SEND_MSG:
          return string.Format("Сообщение");
        case TerminalCommandCodes.CMD_Stay:
          return string.Format("Остановка");
        // The numbered selection codes use the same approach: the member name is returned as is.
        case TerminalCommandCodes.CMD_SEL_101:
        case TerminalCommandCodes.CMD_SEL_102:
        case TerminalCommandCodes.CMD_SEL_103:
        case TerminalCommandCodes.CMD_SEL_104:
        case TerminalCommandCodes.CMD_SEL_105:
        case TerminalCommandCodes.CMD_SEL_106:
        case TerminalCommandCodes.CMD_SEL_107:
        case TerminalCommandCodes.CMD_SEL_108:
        case TerminalCommandCodes.CMD_SEL_109:
        case TerminalCommandCodes.CMD_SEL_110:
        case TerminalCommandCodes.CMD_SEL_111:
        case TerminalCommandCodes.CMD_SEL_112:
        case TerminalCommandCodes.CMD_SEL_113:
        case TerminalCommandCodes.CMD_SEL_114:
        case TerminalCommandCodes.CMD_SEL_115:
        case TerminalCommandCodes.CMD_SEL_116:
        case TerminalCommandCodes.CMD_SEL_117:
        case TerminalCommandCodes.CMD_SEL_118:
        case TerminalCommandCodes.CMD_SEL_119:
        case TerminalCommandCodes.CMD_SEL_120:
        case TerminalCommandCodes.CMD_SEL_121:
        case TerminalCommandCodes.CMD_SEL_122:
        case TerminalCommandCodes.CMD_SEL_123:
        case TerminalCommandCodes.CMD_SEL_124:
        case TerminalCommandCodes.CMD_SEL_125:
        case TerminalCommandCodes.CMD_SEL_126:
        case TerminalCommandCodes.CMD_SEL_127:
        case TerminalCommandCodes.CMD_SEL_128:
        case TerminalCommandCodes.CMD_SEL_129:
        case TerminalCommandCodes.CMD_SEL_130:
        case TerminalCommandCodes.CMD_SEL_131:
        case TerminalCommandCodes.CMD_SEL_132:
        case TerminalCommandCodes.CMD_SEL_133:
        case TerminalCommandCodes.CMD_SEL_134:
        case TerminalCommandCodes.CMD_SEL_135:
        case TerminalCommandCodes.CMD_SEL_136:
        case TerminalCommandCodes.CMD_SEL_137:
        case TerminalCommandCodes.CMD_SEL_138:
        case TerminalCommandCodes.CMD_SEL_139:
        case TerminalCommandCodes.CMD_SEL_140:
        case TerminalCommandCodes.CMD_SEL_141:
        case TerminalCommandCodes.CMD_SEL_142:
        case TerminalCommandCodes.CMD_SEL_143:
        case TerminalCommandCodes.CMD_SEL_144:
        case TerminalCommandCodes.CMD_SEL_145:
        case TerminalCommandCodes.CMD_SEL_146:
        case TerminalCommandCodes.CMD_SEL_147:
        case TerminalCommandCodes.CMD_SEL_148:
        case TerminalCommandCodes.CMD_SEL_149:
        case TerminalCommandCodes.CMD_SEL_150:
          return string.Format("{0}", value);//Выбранные адреса
        case TerminalCommandCodes.CMD_RemoveMargins:
          return string.Format("Удалить наценку");
        case TerminalCommandCodes.SPECIAL_COMMAND_SET_MANUAL_COST:
          return string.Format("Задать стоимость вручную");
        case TerminalCommandCodes.CMD_Border:
          return string.Format("Бордюр");
        case TerminalCommandCodes.CMD_Properties:
          return string.Format("Свойства");
        case TerminalCommandCodes.CMD_InfoAboutMe:
          return string.Format("Сегодня");
        case TerminalCommandCodes.CMD_InfoAboutMe_Yesterday:
          return string.Format("Вчера");
        case TerminalCommandCodes.SPECIAL_COMMAND_SearchAreaByGPS:
          return string.Format("Автоматически по GPS");
        case TerminalCommandCodes.CMD_CallForZCPOrder:
          return string.Format("Выполнить звонок на заданный номер для согласования стоимости");
        case TerminalCommandCodes.CMD_AskCallForZCPOrder:
          return string.Format("Заказать звонок для согласования стоимости");
        case TerminalCommandCodes.CMD_Qiwi:
          return string.Format("Пополнить счёт через QIWI-терминал");
        // This code and the next both return the same label, so the text alone does not tell the
        // two route commands apart.
        case TerminalCommandCodes.CMD_Map_RouteTo_AddrFrom:
          return string.Format("Маршрут на карте");
        case TerminalCommandCodes.CMD_Map_ShowRoute_AddrTo:
          return string.Format("Маршрут на карте");
        case TerminalCommandCodes.CMD_RequestUpdate:
          return string.Format("Обновить");
        case TerminalCommandCodes.CMD_MakeSnapshot:
          return string.Format("Фотоосмотр");
        case TerminalCommandCodes.CMD_MMSFree:
          return string.Format("MMS бесплатно"); 
        case TerminalCommandCodes.CMD_Busy:
            return string.Format("ЗАНЯТ");
        case TerminalCommandCodes.CMD_Ready:
          return string.Format("СВОБОДЕН");
        // Any code without an arm ends here, including an integer cast to the enum that matches no
        // member. The message carries the value so the caller can see which code was rejected.
        default:
          throw new System.NotSupportedException(string.Format("Тип {0} не поддерживается", value));
      }
    }

    /// <summary>
    /// Extension form for places where a label must always come back. It defers to ToString and,
    /// only when that rejects the code, returns the integer value as text. Example:
    /// (TerminalCommandCodes)999, if it is not a listed member, gives "999".
    /// </summary>
    public static string ToStringWM(this TerminalCommandCodes value) {
      try {
        // Only NotSupportedException is caught, so any other exception from the lookup would still
        // reach the caller.
        return ToString(value);
      } catch (System.NotSupportedException) {
        // Casting to int makes the fallback print the number. Formatting the enum itself would
        // give the member's name for a defined but unlisted member.
        return string.Format("{0}", (int)value);
      }
    }
  }
}
