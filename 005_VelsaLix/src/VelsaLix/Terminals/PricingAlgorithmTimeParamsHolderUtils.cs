/*
 * Time-based pricing helpers for PricingAlgorithmTimeParamsHolder. Calculate turns a measured
 * value into a whole-number cost, GetBytes packs the holder's settings into a sub-packet, and
 * GetTimeParamsHolder reads the same field order back.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;
using TaxiExchangeTypes.Terminals;

namespace VelsaLix.Terminals
{
	public static class PricingAlgorithmTimeParamsHolderUtils
	{
		public static double Calculate(PricingAlgorithmTimeParamsHolder holder, double value)
		{
            bool tmp;
            // The raw value is first rounded by the argument rule; a failed rounding throws.
            value = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(value,
                    new RepositoryApp.RoundRules.RoundRule(-1,
                        Convert.ToInt32(holder.RoundArg_RoundValue),
                        holder.RoundArg_RuleType, 0),
                    out tmp);

            if (!tmp)
                throw new Exception(string.Format("Не удалось выполнить округление параметра ({1}).{0}Тип округления: {2}{0}Величина округления: {3}",
                    Environment.NewLine, value, holder.RoundArg_RuleType, holder.RoundArg_RoundValue));

			// A value not within MathUtils.PRECISION of zero but below an enabled threshold costs
			// exactly ThresholdCost.
			if (holder.ThresholdEnabled && value < holder.Threshold && Math.Abs(value) > GlobalTypes.MathUtils.PRECISION)
				return holder.ThresholdCost;

			// A zero value costs nothing unless an enabled threshold of 0 makes ThresholdCost the
			// minimum.
			if (Math.Abs(value) < GlobalTypes.MathUtils.PRECISION)
			{
				if (holder.ThresholdEnabled && holder.Threshold == 0)
					return holder.ThresholdCost;
				else
					return 0;
			}

			value = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(value - (holder.ThresholdEnabled ? holder.Threshold : 0), new RepositoryApp.RoundRules.RoundRule(-1, Convert.ToInt32(holder.RoundArg_RoundValue), holder.RoundArg_RuleType, 0), out tmp);

			if (!tmp)
				throw new Exception(string.Format("Не удалось выполнить округление параметра ({1}).{0}Тип округления: {2}{0}Величина округления: {3}",
					Environment.NewLine, value, holder.RoundArg_RuleType, holder.RoundArg_RoundValue));

			// Example, assuming rounding leaves the numbers unchanged: Threshold 5, ThresholdCost
			// 100, Cost 20, Interval 1 and value 8 give 100 + 20 × (8 − 5) / 1 = 160. A zero
			// Interval yields an infinite or NaN quotient.
			double result = (holder.ThresholdEnabled ? holder.ThresholdCost : 0) + holder.Cost * value / holder.Interval;

			result = RepositoryApp.RoundRules.RoundController.ExecuteRoundRule(result,
				new RepositoryApp.RoundRules.RoundRule(-1, Convert.ToInt32(holder.RoundSumm_RoundValue), holder.RoundSumm_RuleType, 0), out tmp);

			// Convert.ToInt32 rounds to nearest with ties to even and throws OverflowException
			// outside the Int32 range.
			return Convert.ToDouble(Convert.ToInt32(result));
		}

		public static byte[] GetBytes(PricingAlgorithmTimeParamsHolder holder, short subPacketType)
		{
			List<byte[]> bytes = new List<byte[]>();

			// Payload order: threshold word, threshold cost, cost, interval word, argument rule
			// byte and value, then sum rule byte and value, 38 bytes in all; a disabled threshold
			// is written as zeros.
			bytes.Add(PacketUtils.GetWord(holder.ThresholdEnabled ? (short)holder.Threshold : (short)0));
			bytes.Add(PacketUtils.GetDouble(holder.ThresholdEnabled ? holder.ThresholdCost : 0));
			bytes.Add(PacketUtils.GetDouble(holder.Cost));
			bytes.Add(PacketUtils.GetWord((short)holder.Interval));
			bytes.Add(PacketUtils.GetByte((byte)holder.RoundArg_RuleType));
			bytes.Add(PacketUtils.GetDouble(holder.RoundArg_RoundValue));
			bytes.Add(PacketUtils.GetByte((byte)holder.RoundSumm_RuleType));
			bytes.Add(PacketUtils.GetDouble(holder.RoundSumm_RoundValue));

			return PacketUtils.CreateSubPacket(subPacketType, bytes);
		}

		public static PricingAlgorithmTimeParamsHolder GetTimeParamsHolder(byte[] subPacket)
		{
			// Offset 4 skips the 4-byte sub-packet header.
			int off = 4;

			int techThreshold = PacketUtils.getWord(subPacket, off);
			off += 2;

			double techThresholdCost = PacketUtils.getDouble(subPacket, off);
			off += 8;

			// The enabled flag is not sent but inferred from a nonzero threshold or cost, so an
			// enabled holder with both at zero reads back as disabled.
			bool tmpThresholdEnabled = ((techThreshold != 0) || (!GlobalTypes.MathUtils.IsZero(techThresholdCost)));

			double tmpCost = PacketUtils.getDouble(subPacket, off);
			off += 8;

			int tmpInterval = PacketUtils.getWord(subPacket, off);
			off += 2;

			RepositoryApp.RoundRules.RuleType tmpArgRuleType = (RepositoryApp.RoundRules.RuleType)PacketUtils.getByte(subPacket, off);
			off += 1;

			double tmpArgRoundValue = PacketUtils.getDouble(subPacket, off);
			off += 8;

			RepositoryApp.RoundRules.RuleType tmpSummRuleType = (RepositoryApp.RoundRules.RuleType)PacketUtils.getByte(subPacket, off);
			off += 1;

			double tmpSummRoundValue = PacketUtils.getDouble(subPacket, off);
			off += 8;

			return new PricingAlgorithmTimeParamsHolder(tmpThresholdEnabled, techThresholdCost, techThreshold, tmpCost,
				tmpInterval, tmpArgRuleType, tmpArgRoundValue, tmpSummRuleType, tmpSummRoundValue);
		}
	}
}
