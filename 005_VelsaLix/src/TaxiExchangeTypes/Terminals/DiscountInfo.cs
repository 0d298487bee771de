/*
 * Holds a named discount, fixed at construction. GetValue applies it to a base amount either as an
 * absolute delta or as a fraction of the base.
 */
using System;
using System.Xml.Serialization;
using TaxiExchangeTypes.Pricing;

namespace TaxiExchangeTypes.Terminals
{
    [Serializable]
    public class DiscountInfo
    {
        public DiscountInfo(string name, TypeDelta typeDelta, double deltaValue)
        {
            this.Name = name;
            this.TypeDelta = typeDelta;
            this.DeltaValue = deltaValue;
        }
        
        public string Name { get; private set; }
        public TypeDelta TypeDelta { get; private set; }
        public double DeltaValue { get; private set; }

        /// <summary>
        /// значение по отношению к базе
        /// </summary>
        /// <param name="baseValue"></param>
        /// <returns></returns>
        public double GetValue(double baseValue)
        {
            // For AbsoluteValue the delta is added as is; any other type multiplies it by the base
            // first, so base 200 with delta -0.1 gives 200 + 200 * -0.1 = 180.
            return baseValue + (TypeDelta == TypeDelta.AbsoluteValue ? DeltaValue : baseValue * DeltaValue);
        }
        public override string ToString()
        {
            return string.Format("скидка {0} ({1}{2})", this.Name, this.DeltaValue, this.TypeDelta == TypeDelta.Percent ? "%" : string.Empty);
        }
    }
}
