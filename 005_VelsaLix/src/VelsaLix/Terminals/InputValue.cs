using System.Collections.Generic;
using System.Linq;
using GlobalTypes;
using VelsaLix.Terminals;

namespace VelsaLix.Terminals
{
	/// <summary>
	/// Базовый класс для пользовательского ввода
	/// </summary>
	public abstract class InputValueInfo
	{
		public InputValueInfo(int resultValueCode, InputValueType inputValueType, string valueCaption, object defaultValue)
		{
			ResultValueCode = resultValueCode;
			InputValueType = inputValueType;
			ValueCaption = valueCaption;
			DefaultValue = defaultValue;
		}

		/// <summary>
		/// Код результата пользовательского ввода
		/// </summary>
		public int ResultValueCode { get; private set; }

		/// <summary>
		/// Тип значения
		/// </summary>
		public InputValueType InputValueType { get; private set; }

		/// <summary>
		/// Значение, отображаемое пользователю
		/// </summary>
		public string ValueCaption { get; private set; }

		/// <summary>
		/// Умолчательное значение
		/// </summary>
		public object DefaultValue { get; set; }
	}

	/// <summary>
	/// Выбор элемента из списка
	/// Result value: Список выбранных ключей
	/// </summary>
	public class InputValueInfoSelector : InputValueInfo
	{
		/// <summary>
		/// Список элементов
		/// </summary>
		public List<IdString> ListValues { get; set; }

		/// <summary>
		/// Есть ли возможность выбрать несколько элементов
		/// </summary>
		public bool AllowMultiSelect { get; set; }

		/// <summary>
		/// selectedItemIds becomes DefaultValue and holds the selected keys separated by ';'.
		/// </summary>
		public InputValueInfoSelector(int resultValueCode, string valueCaption, string selectedItemIds, List<IdString> values, bool allowMultiSelect)
			: base(resultValueCode, VelsaLix.Terminals.InputValueType.Selector, valueCaption, selectedItemIds)
		{
			ListValues = values;
			AllowMultiSelect = allowMultiSelect;
		}

		/// <summary>
		/// Returns the captions of the selected items in ListValues order, joined by "; ". Example:
		/// "2;5" with items (2, "A") and (5, "B") gives "A; B". Keys with no matching item are
		/// ignored.
		/// </summary>
		public string GetSelectedItemsAsString()
		{
			var selectedKeys = ((string)DefaultValue).Split(new char[] { ';' }).ToList();
			string res = string.Empty;
			foreach(var item in ListValues)
			{
				// Keys must match exactly, so a space next to ';' prevents a match.
				if (selectedKeys.Contains(item.KeyValue))
				{
					if (string.IsNullOrEmpty(res))
						res = item.StringValue;
					else
						res += "; " + item.StringValue; 
				}
			}
			return res;
		}

	}
}
