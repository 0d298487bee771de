/*
 * Serializable holder for a time-based price setting. It keeps a cost per interval of minutes, an
 * optional flat threshold price for the first minutes, and two rounding pairs of rule type and
 * value, one for the argument and one for the sum.
 */
using System;
using RoundRules = RepositoryApp.RoundRules;

namespace TaxiExchangeTypes.Terminals
{
	[Serializable]
	public class PricingAlgorithmTimeParamsHolder
	{
		public PricingAlgorithmTimeParamsHolder(bool thresholdEnabled, double thresholdCost, int threshold, double cost, int interval, RoundRules.RuleType roundArg_RuleType, double roundArg_RoundValue, RoundRules.RuleType roundSumm_RuleType, double roundSumm_RoundValue)
		{
			this.ThresholdEnabled = thresholdEnabled;
			this.ThresholdCost = thresholdCost;
			this.Threshold = threshold;
			this.Cost = cost;
			this.Interval = interval;
			this.RoundArg_RuleType = roundArg_RuleType;
			this.RoundArg_RoundValue = roundArg_RoundValue;
			this.RoundSumm_RuleType = roundSumm_RuleType;
			this.RoundSumm_RoundValue = roundSumm_RoundValue;
		}

		/// <summary>
		/// With Cost 10, Interval 1, threshold enabled, ThresholdCost 50 and Threshold 5, yields
		/// the cost and interval followed by a note of 50 for the first 5 minutes; the note is
		/// dropped when ThresholdEnabled is false.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}p/{1}мин{2}", 
				Cost, 
				Interval,
				ThresholdEnabled ? string.Format(" ({0}р за первые {1}мин)", ThresholdCost, Threshold) : string.Empty);
		}

		public bool ThresholdEnabled { get; set; }
		public double ThresholdCost { get; set; }
		public int Threshold { get; set; }

		public double Cost { get; set; }
		public int Interval { get; set; }

		public RoundRules.RuleType RoundArg_RuleType { get; set; }
		public double RoundArg_RoundValue { get; set; }

		public RoundRules.RuleType RoundSumm_RuleType { get; set; }
		public double RoundSumm_RoundValue { get; set; }
	}
}
