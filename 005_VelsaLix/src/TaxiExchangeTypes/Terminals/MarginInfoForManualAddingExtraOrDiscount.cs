/*
 * Describes a manually added extra charge or discount, either a fixed amount or a percentage of a
 * base value, and computes its signed cost.
 */
using TaxiExchangeTypes.Pricing;

namespace TaxiExchangeTypes.Terminals
{
	public class MarginInfoForManualAddingExtraOrDiscount : MarginInfoForManualAddingBase
	{
		public MarginInfoForManualAddingExtraOrDiscount(int id, MarginTypeForManualAdding type, string name, TypeDelta calcType, double value, bool isDiscount, bool disableSumInDiscount)
			: base(id, type, name, disableSumInDiscount)
		{
			DeltaValue = value;
			СalcType = calcType;
			IsDiscount = isDiscount;
		}

		public TypeDelta СalcType { get; private set; }
		public bool IsDiscount { get; private set; }
		public double DeltaValue { get; private set; }

		/// <summary>
		/// Stores both the base value and the result on the instance. A 10 percent discount on 200
		/// gives -20, and a fixed extra of 15 gives 15 whatever the value.
		/// </summary>
		public double GetCost(double value)
		{
			double result = 0;
			BaseValue = value;
			if (СalcType == TypeDelta.Percent)
			{
				result = (IsDiscount ? -1 : 1) * DeltaValue * value / 100;
			}
			else
			{
				result = (IsDiscount ? -1 : 1) * DeltaValue;
			}
			Cost = result;
			return result;
		}

		public override MarginInfoForManualAddingBase Clone()
		{
			return new MarginInfoForManualAddingExtraOrDiscount(this.Id, this.Type, this.Name, this.СalcType, this.DeltaValue, this.IsDiscount, DisableSumInDiscount);
		}
	}
}
