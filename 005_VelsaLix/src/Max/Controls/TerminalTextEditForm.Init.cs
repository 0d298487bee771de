using System.Collections.Generic;
using System.Windows.Forms;
using ClientTypesWM.BaseControls;
using ClientTypesWM.Forms;

namespace Max.Controls
{
	public partial class TerminalTextEditForm
	{
		/// <summary>
		/// text is the starting text. The text box sits above a 6 x 7 keyboard whose button i shows
		/// entry i of the current keyMap set; all three sets are offered, Russian letters first.
		/// </summary>
		public TerminalTextEditForm(string text)
			: base(new EmptyUIElement())
		{
			keyMap = new Dictionary<AvalibleLetters, List<string>>()
			{
				{ AvalibleLetters.LettersEng, KeyRow("abcdefghijklmnopqrstuvwxyz", "AA", "Аа", "a b", "123", "Ru", "<-", "<", ">", "") },
				{ AvalibleLetters.LettersRus, KeyRow("абвгдеёжзийклмнопрстуфхцчшщьыъэюя", "AA", "Aa", "а б", "123", "En", "<-", "<", ">", "") },
				{ AvalibleLetters.Digits, KeyRow("1234567890().,?!-+*=[]{}:;@#$%^&\"", "'", "№", "", "АБВ", "", "<-", "<", ">", "") }
			};
			avalibleKeyboards = new List<AvalibleLetters>() { AvalibleLetters.LettersRus, AvalibleLetters.LettersEng, AvalibleLetters.Digits };
			currentLettersSet = lastLettersSet = lastUsedLanguage = AvalibleLetters.LettersRus;

			tbEditText = new TextBox();
			tbEditText.Multiline = false;
			tbEditText.Height = 25;
			tbEditText.Text = text;
			tbEditText.SelectionStart = text.Length;
			Controls.Add(tbEditText);

			blLetters = new ButtonsList(0, null);
			blLetters.Columns = 6;
			blLetters.Rows = 7;
			buttons = new List<ButtonsListItem>();
			for (int i = 0; i < blLetters.Columns * blLetters.Rows; i++)
				buttons.Add(new ButtonsListItem(i.ToString(), i.ToString()));
			blLetters.SetMenuItems(buttons);
			blLetters.MenuItemClick += new OnMenuItemClickDelegate(blLetters_MenuItemClick);
			Canvas.Children.Add(blLetters);

			UpdateButtonLetters();
			ProcessContainerElementResize(ContainerElement);
		}

		/// <summary>
		/// One key per letter, blank keys up to SpecialKeyCode_CapsLock, then the special keys.
		/// </summary>
		private static List<string> KeyRow(string letters, params string[] specialKeys)
		{
			List<string> keys = new List<string>();
			foreach (char letter in letters)
				keys.Add(letter.ToString());
			while (keys.Count < SpecialKeyCode_CapsLock)
				keys.Add(string.Empty);
			keys.AddRange(specialKeys);
			return keys;
		}
	}
}
