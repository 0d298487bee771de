/*
 * Serializable record of a named cost with a flag; the constructor fixes name and cost, while
 * DisableSumInDiscount stays writable afterwards.
 */
using System;
namespace TaxiExchangeTypes.Terminals
{
    [Serializable]
    public class MarginInfo
    {

        public MarginInfo(string name, double cost, bool disableSumInDiscount)
        {
            this.Name = name;
            this.Cost = cost;
            this.DisableSumInDiscount = disableSumInDiscount;
        }

        public string Name { get; private set; }

        public double Cost { get; private set; }

        public bool DisableSumInDiscount { get; set; }
    }
}
