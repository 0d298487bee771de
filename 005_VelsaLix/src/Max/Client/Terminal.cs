/*
 * Client-side taxometer types: the interval kinds and the kinds of view shown with a client, plus
 * delegates for price, interval and state changes, custom-select updates, signals and state-change
 * reasons. Both enums start at Unknown = 0, so their default value is Unknown.
 */
using Communications.Sockets.Packets;
using VelsaLix.Terminals;
using ClientTypesWM;
using System.Collections.Generic;

namespace Max.Client
{
    public enum TaxometerIntervalType
    {
        Unknown = 0,
        Fix = 1,
        Distance = 2,
        Time = 3,
        Idle = 4
    }

    public enum WithClientViewType
    {
        Unknown = 0,
        Message = 1,
        Taxometer = 2
    }

    #region events

    public delegate void ChangedTaxometerPriceDelegate(int newPrice);
    public delegate void ChangedTaxometerIntervalValueDelegate(TaxometerIntervalType currentIntervalType, object value);
    public delegate void ChangedTaxometerIntervalTypeDelegate(TaxometerIntervalType newIntervalType, object value);
    /// <summary>
    /// Passes the previous TerminalState together with the change info, so a handler sees both
    /// sides of the change.
    /// </summary>
    public delegate void OnChangedStateDelegate(VelsaLix.Terminals.TerminalState oldState, Max.Communications.TerminalChangeStateInfo changeStateInfo);
    public delegate void OnUpdateCustomSelectDelegate(List<CustomListItem> updateItems);
    public delegate void OnSignalDelegate(TaxiGlobalTypes.DriverTerminals.SignalForTerminal signal);
    public delegate void OnChangeStateReasonDelegate(string reason);

    #endregion
}
