/*
 * Margins that can be added to an order by hand. The abstract root fixes an id and a type, and
 * keeps a name and a flag that is editable. The Base variant adds a base value and a cost. One of
 * its constructors always uses the Fix type with an empty name, and the other leaves both numbers
 * at zero. The Fix variant stores its value as Cost. Clone produces a copy through each class's
 * own constructor, so the copy holds only what that constructor receives.
 */
using System;

namespace TaxiExchangeTypes.Terminals
{
    public abstract class MarginInfoForManualAdding
    {
        public MarginInfoForManualAdding(int id, MarginTypeForManualAdding type, string name, bool disableSumInDiscount)
        {
            this.Id = id;
            this.Type = type;
            this.Name = name;
            this.DisableSumInDiscount = disableSumInDiscount;
        }

        public int Id { get; private set; }

        public MarginTypeForManualAdding Type { get; private set; }

        public string Name { get; set; }

        /// <summary>
        /// не учитывать этот тариф во вкладках "Тарифы" и "Оплата" при корректировке стоимости заказа
        /// </summary>
        public bool DisableSumInDiscount { get; set; }
    }

    public class MarginInfoForManualAddingBase : MarginInfoForManualAdding
    {
        /// <summary>
        /// Always typed Fix with an empty name, whatever the caller intends.
        /// </summary>
        public MarginInfoForManualAddingBase(int id, double baseValue, double cost, bool disableSumInDiscount)
            : base(id, MarginTypeForManualAdding.Fix, string.Empty, disableSumInDiscount)
        {
            BaseValue = baseValue;
            Cost = cost;
        }

        public MarginInfoForManualAddingBase(int id,
                                             MarginTypeForManualAdding type,
                                             string name,
                                             bool disableSumInDiscount)
            : base(id, type, name, disableSumInDiscount)
        {
            BaseValue = 0;
            Cost = 0;
        }

        public double BaseValue { get; set; }
        public double Cost { get; set; }

        /// <summary>
        /// Rebuilds through the first constructor, so the copy has type Fix and an empty Name even
        /// when the source had another type or a name.
        /// </summary>
        public virtual MarginInfoForManualAddingBase Clone()
        {
            return new MarginInfoForManualAddingBase(Id, BaseValue, Cost, DisableSumInDiscount);
        }
    }

    public class MarginInfoForManualAddingFix : MarginInfoForManualAddingBase
    {
        /// <summary>
        /// The given value becomes Cost, and BaseValue stays 0.
        /// </summary>
        public MarginInfoForManualAddingFix(int id, string name, double value, bool disableSumInDiscount)
            : base(id, MarginTypeForManualAdding.Fix, name, disableSumInDiscount)
        {
            Cost = value;
        }

        /// <summary>
        /// Copies Name and Cost. BaseValue is not passed, so the copy's BaseValue is 0.
        /// </summary>
        public override MarginInfoForManualAddingBase Clone()
        {
            return new MarginInfoForManualAddingFix(Id, Name, Cost, DisableSumInDiscount);
        }
    }
}
