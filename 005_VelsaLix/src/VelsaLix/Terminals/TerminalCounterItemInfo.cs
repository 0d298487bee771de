using System;
using System.Collections.Generic;
using RepositoryApp.RoundRules;

namespace VelsaLix.Terminals
{
	/// <summary>
	/// Данные строки из BRILETOR, отображаемой на терминале
	/// </summary>
	public class TerminalCounterItemInfo
	{
		/// <summary>
		/// Indicator form. A non-empty preText always ends with a newline, so the value starts on
		/// its own line.
		/// </summary>
		public TerminalCounterItemInfo(string preText, long value, string postText, IndicatorInitialStateType initialState)
		{
			Type = TerminalCounterItemInfoType.Indicator;
			//гарантируем наличия каретки в конце предшествующего текста
			if (!String.IsNullOrEmpty(preText) && !preText.EndsWith(Environment.NewLine))
			{
				preText += Environment.NewLine;
			}
			PreText = preText;
			Value = value;
			PostText = postText;
			IndicatorInitialState = initialState;
		}

		/// <summary>
		/// Timer form. The indicator constructor runs first, then Type is switched to Timer.
		/// </summary>
		public TerminalCounterItemInfo(string preText, long value, string postText, IndicatorInitialStateType initialState, List<ZeroAction> zeroActions)
			: this(preText, value, postText, initialState)
		{
			Type = TerminalCounterItemInfoType.Timer;
			ZeroActions = zeroActions;
		}

		/// <summary>
		/// Тип строки. Свечение или таймер
		/// </summary>
		public TerminalCounterItemInfoType Type { get; set; }

		/// <summary>
		/// Текст перед основным словом
		/// </summary>
		public string PreText { get; private set; }

		/// <summary>
		/// Текст после основного слова
		/// </summary>
		public string PostText { get; private set; }

		/// <summary>
		/// Значение текущего слова.
		/// </summary>
		public long Value { get; set; }

		/// <summary>
		/// Начальное состояние индикатора (включен или выключен).
		/// </summary>
		public IndicatorInitialStateType IndicatorInitialState { get; set; }

		/// <summary>
		/// Тип индикации, ели индикатор включен.
		/// </summary>
		public IndicatorSignalType IndicatorSignalType { get; set; }

		/// <summary>
		/// Тип дельты (инкремент или декремент).
		/// </summary>
		public IndicatorDeltaType DeltaType { get; set; }

		/// <summary>
		/// Высота строки в процентах от максимально возможной (на полном экране).
		/// </summary>
		public byte heightInPercentsOfScreen = 255;	//255 это дефолтный номер для таймеров, они могут менять свою высоту
		public byte HeightInPercentsOfScreen
		{
			get
			{
				return heightInPercentsOfScreen;
			}
			set
			{
				if (heightInPercentsOfScreen != value)
				{
					heightInPercentsOfScreen = value;
				}
			}
		}

		/// <summary>
		/// Действия выполняемые при обнулении таймера
		/// </summary>
		public List<ZeroAction> ZeroActions { get; set; }

		private DateTime lastAppliedDeltaTimestamp = DateTime.MinValue;

		/// <summary>
		/// Value is in milliseconds. The first call only stamps the time, so it adds 0. Each later
		/// call adds the time elapsed since the previous call, e.g. 1500 ms later with Desc, Value
		/// drops by 1500. Any DeltaType other than Inc counts down.
		/// </summary>
		public void ApplyDelta()
		{
			if (lastAppliedDeltaTimestamp == DateTime.MinValue)
				lastAppliedDeltaTimestamp = DateTime.UtcNow;
			int delta = Convert.ToInt32((DateTime.UtcNow - lastAppliedDeltaTimestamp).TotalMilliseconds);
			lastAppliedDeltaTimestamp = DateTime.UtcNow;
			//уменьишаем или увеличиваем на рассчитанное значение
			Value += (DeltaType == IndicatorDeltaType.Inc ? 1 : -1) * delta;
		}

		/// <summary>
		/// Возвращает строку для анализа.
		/// </summary>
		public override string ToString()
		{
			if (Type == TerminalCounterItemInfoType.Timer)
			{
				// This pushes the shown time one minute away from zero while the timer is still
				// running. Desc at 90000 ms (1:30) gives 150000, shown as 2:02? No: as 0:02, so 30
				// seconds left still shows 0:01.
				int minuteModify = 0;
				if (DeltaType == IndicatorDeltaType.Desc && Value > 0)
				{
					minuteModify = 60000;
				}
				else if (DeltaType == IndicatorDeltaType.Inc && Value < 0)
				{
					minuteModify = -60000;
				}
				double tempValue = Value;
				if (RoundRule != null)
				{
					bool dummyParam;
					// The round rule works on minutes (Value / 60000), and the result is converted
					// back to milliseconds before the minute shift is added.
					double valueForShow = RoundController.ExecuteRoundRule(Value / 60000.0, RoundRule, out dummyParam);
					valueForShow = valueForShow * 1000 * 60;
					tempValue = valueForShow;
				}
				// The sign is dropped. Only Hours (0–23) and Minutes are shown, so whole days and
				// seconds never appear.
				var timespan = TimeSpan.FromMilliseconds(Math.Abs(tempValue + minuteModify));
				return String.Format("{0}:{1}", timespan.Hours, timespan.Minutes < 10 ? ("0" + timespan.Minutes) : ("" + timespan.Minutes));
			}
			else
			{
				// Indicators show the raw number.
				return Value.ToString();
			}
		}

		public RoundRule RoundRule { get; set; }
	}
}
