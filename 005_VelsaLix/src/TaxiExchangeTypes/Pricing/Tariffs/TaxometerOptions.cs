/*
 * Serializable set of taxi-meter tariff parameters: minimum price, free minutes, per-kilometre and
 * per-minute rates with their unit sizes and included intervals, an idle rate, average-speed
 * thresholds with their time windows, a satellite-loss interval, three rounding rule and value
 * pairs, the calculation type and the tariff name. It only holds values; the full constructor
 * copies each argument into its property and ToString prints most of them on one line.
 */
using System;
using TaxiExchangeTypes.Pricing.Tariffs;
using RepositoryApp.RoundRules;

namespace TaxiExchangeTypes.Pricing.Tariffs
{
	/// <summary>
	/// Настройки для расчета цены заказ
	/// </summary>
	[Serializable]
	public class TaxometerOptions
	{
		public TaxometerOptions()
		{
		}

		/// <summary>
		/// Arguments are positional and many are adjacent ints, so order matters:
		/// includedIntervalKm follows forEachKm and includedIntervalMinutes follows forEachMinute,
		/// even though both are assigned near the end.
		/// </summary>
		public TaxometerOptions(int priceMinimal, int firstFreeMinutes, TaxometerCalculateMode calculateMode, int startCalculateDistanceAfterTimeSec, int priceKm, int forEachKm, int includedIntervalKm, 
			int priceMinutes, int forEachMinute, int includedIntervalMinutes, int avgVelocityForTime, int avgVelocityForTimeIntervalSec, int avgVelocityForKm, int avgVelocityForKmIntervalSec, 
			int idlePrice, int idleForEachMinute, int fallInterval, RuleType roundTypeLastMinuite, double roundLastMinuite, RuleType roundTypeLastKm, double roundLastKm, RuleType roundTypePrice, 
			double roundPrice, 
			TaxometerCalcType calcType, string tariffName)
			: this()
		{
			PriceMinimal = priceMinimal;
			FirstFreeMinutes = firstFreeMinutes;
			CalculateMode = calculateMode;
			StartCalculateDistanceAfterTimeSec = startCalculateDistanceAfterTimeSec;

			PriceKm = priceKm;
			ForEachKm = forEachKm;

			PriceMinutes = priceMinutes;
			ForEachMinute = forEachMinute;

			AvgVelocityForTime = avgVelocityForTime;
			AvgVelocityForTimeIntervalSec = avgVelocityForTimeIntervalSec;

			AvgVelocityForKm = avgVelocityForKm;
			AvgVelocityForKmIntervalSec = avgVelocityForKmIntervalSec;

			IdlePrice = idlePrice;
			IdleForEachMinute = idleForEachMinute;

			FallInterval = fallInterval;
			RoundTypeLastMinuite = roundTypeLastMinuite;
			RoundLastMinuite = roundLastMinuite;
			RoundTypeLastKm = roundTypeLastKm;
			RoundLastKm = roundLastKm;
			RoundTypePrice = roundTypePrice;
			RoundPrice = roundPrice;
			IncludedIntervalKm = includedIntervalKm;
			IncludedIntervalMinutes = includedIntervalMinutes;
			CalcType = calcType;
			TariffName = tariffName;
		}

		/// <summary>
		/// Placeholder 16 (CalcType) sits third in the text but is the last argument, so indexes
		/// and argument order must be kept in step. Example: PriceKm 20, ForEachKm 1,
		/// IncludedIntervalKm 3 print as 20р/1км начиная с 3км. CalculateMode,
		/// StartCalculateDistanceAfterTimeSec and the rounding settings are not printed.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} минимум: {1}, беспл. минуты: {2}, способ расчёта: {16}, {3}р/{4}км начиная с {5}км, {6}р/{7}м начиная с {8}м, простой: {9}р/{10}м," +
				" на километраж: {11}км/ч в течении {12}с, на повременку: {13}км/ч в течении {14}с или пропали спутники на {15}с", TariffName, PriceMinimal, FirstFreeMinutes, PriceKm, ForEachKm, IncludedIntervalKm,
				PriceMinutes, ForEachMinute, IncludedIntervalMinutes, IdlePrice, IdleForEachMinute, AvgVelocityForKm, AvgVelocityForKmIntervalSec, AvgVelocityForTime, AvgVelocityForTimeIntervalSec, FallInterval,
				CalcType);
		}

		public int PriceMinimal
		{
			get;
			set;
		}

		public int FirstFreeMinutes
		{
			get;
			set;
		}

		/// <summary>
		/// Режим расчёта цены за единицу растояния - за все проеханное расстояние или за каждый сегмент
		/// </summary>
		public TaxometerCalculateMode CalculateMode
		{
			get;
			set;
		}

		/// <summary>
		/// Поездка в течении указанного времени,
		/// Если водитель быстро проезжает расстояние, то время ожидания не считается. 
		/// Это время = 0 - то время ожидания не учитывается
		/// </summary>
		public int StartCalculateDistanceAfterTimeSec
		{
			get;
			set;
		}

		/// <summary>
		/// Charged per ForEachKm kilometres, as ToString pairs them.
		/// </summary>
		public int PriceKm
		{
			get;
			set;
		}

		public int ForEachKm
		{
			get;
			set;
		}

		/// <summary>
		/// Charged per ForEachMinute minutes, as ToString pairs them.
		/// </summary>
		public int PriceMinutes
		{
			get;
			set;
		}

		public int ForEachMinute
		{
			get;
			set;
		}

		/// <summary>
		/// Speed in km/h that, with AvgVelocityForTimeIntervalSec seconds, ToString labels as the
		/// condition for time billing.
		/// </summary>
		public int AvgVelocityForTime
		{
			get;
			set;
		}

		public int AvgVelocityForTimeIntervalSec
		{
			get;
			set;
		}

		/// <summary>
		/// Speed in km/h that, with AvgVelocityForKmIntervalSec seconds, ToString labels as the
		/// condition for distance billing.
		/// </summary>
		public int AvgVelocityForKm
		{
			get;
			set;
		}

		public int AvgVelocityForKmIntervalSec
		{
			get;
			set;
		}

		/// <summary>
		/// Charged per IdleForEachMinute minutes of idle time, per ToString.
		/// </summary>
		public int IdlePrice
		{
			get;
			set;
		}

		public int IdleForEachMinute
		{
			get;
			set;
		}

		/// <summary>
		/// Seconds of lost satellites, which ToString gives as an alternative trigger for time
		/// billing.
		/// </summary>
		public int FallInterval
		{
			get;
			set;
		}

		public RuleType RoundTypeLastMinuite
		{
			get;
			set;
		}

		public double RoundLastMinuite
		{
			get;
			set;
		}

		public RuleType RoundTypeLastKm
		{
			get;
			set;
		}

		public double RoundLastKm
		{
			get;
			set;
		}

		public RuleType RoundTypePrice
		{
			get;
			set;
		}

		public double RoundPrice
		{
			get;
			set;
		}

		/// <summary>
		/// Способ рассчета цены
		/// </summary>
		public TaxometerCalcType CalcType
		{
			get;
			set;
		}

		/// <summary>
		/// Включенное время, после него цена будет говориться в соответствии с новым тарифом
		/// </summary>
		public int IncludedIntervalMinutes
		{
			get;
			set;
		}

		/// <summary>
		/// Включенный километраж, после него цена будет говориться в соответствии с новым тарифом
		/// </summary>
		public int IncludedIntervalKm
		{
			get;
			set;
		}

		/// <summary>
		/// Название тарифа
		/// </summary>
		public string TariffName
		{
			get;
			set;
		}

	}
}
