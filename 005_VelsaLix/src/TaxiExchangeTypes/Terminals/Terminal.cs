/*
 * Order sub-states and the types of margin that can be added by hand.
 */
using System;
using TaxiGlobalTypes.DriverTerminals;
using TaxiGlobalTypes.Terminals;
using System.Xml.Serialization;
using GlobalTypes;
using TaxiExchangeTypes.Terminals;
using VelsaLix.Terminals;
using TaxiExchangeTypes.Pricing;
using TaxiExchangeTypes;

namespace TaxiExchangeTypes.Terminals
{
    #region Enum

    [Serializable]
    public enum OnOrderSubState
    {
        Unknown,
        TookOrder,
        HasLeft,
        Waiting,
        WithClient,
        /// <summary>
        /// Complited is pinned to 6, so the values run 0 to 4 and then 6; no member has the value
        /// 5.
        /// </summary>
        Complited = 6
    }

    public enum MarginTypeForManualAdding
    {
        Fix = 0,
        Time = 1,
        Distance = 2,
        Discount = 3,
        Extra = 4
    }

    
    #endregion
}
