/*
 * Pricing enums for taxometer calculation, delta kinds and how an order's cost is calculated.
 */
using System;
using System.Xml.Serialization;

namespace TaxiExchangeTypes.Pricing
{
    #region Taxometer
    [Serializable]
    public enum TaxometerCalcType
    {
        ConsiderLastPeriod = 0,
        ConsiderNextPeriod = 1,
        InFact = 2
    }
    #endregion

    /// <summary>
    /// Unknown is -1, so default(TaxometerCalculateMode) is Mixed, not Unknown, and a field that
    /// was never set reads as Mixed.
    /// </summary>
    public enum TaxometerCalculateMode
    {
        Unknown = -1,
        Mixed = 0,
        ByKM = 1,
        ByTime = 2
    }

    public enum TypeDelta
    {
        AbsoluteValue = 0,
        Percent = 1
    }   
}

namespace TaxiExchangeTypes.Pricing.Tariffs
{
    public enum OrderCalculateType
    {
        octFixed = 0,
        octByTime = 1,
        octByDistance = 2,
        octTaxometer = 3
    }
}
