/*
 * Describes a terminal's move to a new state as objects that cannot be changed once built. The
 * base class carries the target state, a confirmation code, a reason text and a signal. Each of
 * the four derived classes passes those four values to the base constructor and adds one extra
 * payload: a custom message view, an indicators view, a selection list view or order-execution
 * info. A consumer can tell which extra data a transition carries by checking the runtime type of
 * the object it receives.
 */
using System;
using VelsaLix.Terminals;
using TaxiGlobalTypes.DriverTerminals;
using TaxiExchangeTypes.Terminals;

namespace Max.Communications {
    /// <summary>
    /// Объект перехода на один из всевозможных видов состоянияи его параметры
    /// </summary>
    public class TerminalChangeStateInfo {

        /// <summary>
        /// Stores all four arguments exactly as given, with no validation, so a null reason or
        /// signal is kept as null.
        /// </summary>
        public TerminalChangeStateInfo(TerminalState         state,
                                       int                   confirmCode,
                                       string                reason,
                                       SignalForTerminal     signal) {
            this.state = state;
            this.confirmCode = confirmCode;
            this.reason = reason;
            this.signal = signal;
        }

        /// <summary>
        /// These backing fields are written only by the constructor and are exposed through
        /// getter-only properties, so every value is fixed once the object is built.
        /// </summary>
        private TerminalState          state;
        /// <summary>
        /// The -1 and "" initializers run before the constructor body, which always overwrites
        /// them. Because this class has only the one constructor, these defaults are never seen
        /// from outside.
        /// </summary>
        private int                    confirmCode = -1;
        private String                 reason = "";
        private SignalForTerminal      signal;

        #region Accessors

        public TerminalState State {
            get {
                return state;
            }
        }

        public int ConfirmCode {
            get {
                return confirmCode;
            }
        }

        public string Reason {
            get {
                return reason;
            }
        }

        public SignalForTerminal Signal {
            get {
                return signal;
            }
        }

        #endregion
    }

    /// <summary>
    /// Объект перехода на состояние с сообщением сервера
    /// </summary>
    public class TerminalChangeStateInfo_CustomMessage : TerminalChangeStateInfo {
        /// <summary>
        /// Конструктор
        /// </summary>
        public TerminalChangeStateInfo_CustomMessage(TerminalState state,
                                                     int confirmCode,
                                                     string reason,
                                                     SignalForTerminal signal,
                                                     CustomizingMessageViewDescriptor messageViewDescriptor) :
            base(state, confirmCode, reason, signal) {
            // The descriptor is stored as passed, with no null check. The private setter means it
            // can only be assigned here.
            MessageViewDescriptor = messageViewDescriptor;
        }

        public CustomizingMessageViewDescriptor MessageViewDescriptor {
            get;
            private set;
        }
    }

    /// <summary>
    /// Объект перехода на состояние с индикаторами
    /// </summary>
    public class TerminalChangeStateInfo_Indicators : TerminalChangeStateInfo {
        /// <summary>
        /// Конструктор
        /// </summary>
        public TerminalChangeStateInfo_Indicators(TerminalState state,
                                                  int confirmCode,
                                                  string reason,
                                                  SignalForTerminal signal,
                                                  IndicatorsViewDescriptor indicatorsViewDescriptor) :
            base(state, confirmCode, reason, signal) {

            // The indicators descriptor is assigned once here, and its private setter keeps it
            // from being replaced later.
            IndicatorsViewDescriptor = indicatorsViewDescriptor;
        }

        public IndicatorsViewDescriptor IndicatorsViewDescriptor {
            get;
            private set;
        }
    }

    /// <summary>
    /// Объект перехода на состояние со списком выбора
    /// </summary>
    public class TerminalChangeStateInfo_CustomSelect : TerminalChangeStateInfo {
        /// <summary>
        /// конструктор
        /// </summary>
        public TerminalChangeStateInfo_CustomSelect(TerminalState state,
                                                    int confirmCode,
                                                    string reason,
                                                    SignalForTerminal signal,
                                                    CustomizingListViewDescriptor selectListViewDescriptor) :
            base(state, confirmCode, reason, signal) {

            // The selection list descriptor is stored unchecked and cannot be changed after
            // construction.
            SelectListViewDescriptor = selectListViewDescriptor;
        }

        public CustomizingListViewDescriptor SelectListViewDescriptor {
            get;
            private set;
        }
    }

    /// <summary>
    /// Объект перехода на состояние выполнения заказа
    /// </summary>
    public class TerminalChangeStateInfo_OnOrder : TerminalChangeStateInfo {
        /// <summary>
        /// конструктор
        /// </summary>
        public TerminalChangeStateInfo_OnOrder(TerminalState state,
                                               int confirmCode,
                                               string reason,
                                               SignalForTerminal signal,
                                               OnOrderStateInfo onOrderStateInfo) :
            base(state, confirmCode, reason, signal) {

            // The order-state payload is set only in this constructor, with no null check.
            OnOrderStateInfo = onOrderStateInfo;
        }

        public OnOrderStateInfo OnOrderStateInfo {
            get;
            private set;
        }
    }
}
