/*
 * On-screen keyboard form: a text box sits above a ButtonsList whose captions come from keyMap for
 * the current symbol set, and each click edits the text box at its caret. blLetters_MenuItemClick
 * handles caret moves, backspace and the mode keys, and passes other ids to WriteLetter, which
 * indexes the same per-set list by button id. Shift, caps lock and the set switches change shared
 * fields, then call UpdateButtonLetters to relabel the buttons.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ClientTypesWM.BaseControls;
using ClientTypesWM.Forms;
using ClientTypesWM.UI.ColorSchemes;

namespace Max.Controls
{
	public partial class TerminalTextEditForm : TerminalContainerForm
	{
		/// <summary>
		/// Button ids with special meaning. Each id is also an index into every keyMap list, so
		/// those entries serve as the key labels. In any set other than the two letter sets, they
		/// are also the text that Shift, CapsLock and Space write.
		/// </summary>
		private const int SpecialKeyCode_MoveRight = 40;
		private const int SpecialKeyCode_MoveLeft = 39;
		private const int SpecialKeyCode_LettersDigitsSwitch = 36;
		private const int SpecialKeyCode_LanguageSwitch = 37;
		private const int SpecialKeyCode_Bksp = 38;
		private const int SpecialKeyCode_Shift = 34;
		private const int SpecialKeyCode_CapsLock = 33;
		private const int SpecialKeyCode_Space = 35;
		private List<ButtonsListItem> buttons;
		private AvalibleLetters lastLettersSet;
		private AvalibleLetters lastUsedLanguage;
		protected List<AvalibleLetters> avalibleKeyboards;

		/// <summary>
		/// Набор команд для каждого набора символов
		/// </summary>
		private Dictionary<AvalibleLetters, List<string>> keyMap;
		/// <summary>
		/// Caps lock stays on until pressed again, while shift is cleared by WriteLetter after one
		/// character; letter case is the exclusive-or of the two.
		/// </summary>
		private bool useCapsLock;
		private bool useShift;
		private TextBox tbEditText;
		private ButtonsList blLetters;

		public TerminalTextEditForm()
			: this(string.Empty)
		{ }

		#region Обработка нажатия кнопок

		private void blLetters_MenuItemClick(ButtonsListItem menuItem)
		{
			switch (menuItem.IdAsInt)
			{
				case SpecialKeyCode_MoveRight:
					tbEditText.SelectionLength = 0;
					// The caret moves one place right but never past the end of the text; any
					// selection is dropped first.
					tbEditText.SelectionStart = Math.Min(Math.Max(0, tbEditText.Text.Length), tbEditText.SelectionStart + 1);
					break;

				case SpecialKeyCode_MoveLeft:
					tbEditText.SelectionLength = 0;
					tbEditText.SelectionStart = Math.Max(0, tbEditText.SelectionStart - 1);
					break;

				case SpecialKeyCode_LettersDigitsSwitch:

					// The switch needs the digits set and at least one letter set, otherwise the
					// key does nothing and UpdateButtonLetters shows it with an empty caption.
					if (!avalibleKeyboards.Contains(AvalibleLetters.Digits) || !avalibleKeyboards.Contains(AvalibleLetters.LettersEng) && !avalibleKeyboards.Contains(AvalibleLetters.LettersRus))
						break;

					// Example: from LettersRus the key stores LettersRus and shows Digits; pressed
					// again, it restores LettersRus from lastLettersSet.
					if (currentLettersSet == AvalibleLetters.LettersEng || currentLettersSet == AvalibleLetters.LettersRus)
					{
						lastLettersSet = currentLettersSet;
						currentLettersSet = AvalibleLetters.Digits;
					}
					else
						currentLettersSet = lastLettersSet;

					UpdateButtonLetters();

					break;

				case SpecialKeyCode_LanguageSwitch:

					if (!avalibleKeyboards.Contains(AvalibleLetters.LettersEng) || !avalibleKeyboards.Contains(AvalibleLetters.LettersRus))
						break;

					// Only a letter set is toggled, Rus to Eng or Eng to Rus; in the digits set
					// the buttons are just relabelled.
					if (currentLettersSet == AvalibleLetters.LettersEng || currentLettersSet == AvalibleLetters.LettersRus)
					{
						lastUsedLanguage = currentLettersSet;
						currentLettersSet = lastUsedLanguage == AvalibleLetters.LettersRus ? AvalibleLetters.LettersEng : AvalibleLetters.LettersRus;
					}

					UpdateButtonLetters();

					break;

				case SpecialKeyCode_Shift:

					// Outside the two letter sets Shift acts as an ordinary key and writes its
					// list entry; inside them it toggles one-shot shift.
					if (currentLettersSet != AvalibleLetters.LettersEng && currentLettersSet != AvalibleLetters.LettersRus)
						WriteLetter(menuItem);
					else
					{
						useShift = !useShift;
						UpdateButtonLetters();
					}

					break;

				case SpecialKeyCode_CapsLock:

					if (currentLettersSet != AvalibleLetters.LettersEng && currentLettersSet != AvalibleLetters.LettersRus)
						WriteLetter(menuItem);
					else
					{
						useCapsLock = !useCapsLock;
						UpdateButtonLetters();
					}

					break;

				case SpecialKeyCode_Bksp:
					// With no selection, the character before the caret is selected and replaced
					// by nothing. At position 0 only an existing selection is deleted, and with
					// none nothing happens.
					if (tbEditText.SelectionStart != 0)
					{
						if (tbEditText.SelectionLength == 0)
						{
							tbEditText.SelectionStart = tbEditText.SelectionStart - 1;
							tbEditText.SelectionLength = 1;
						}

						tbEditText.SelectedText = string.Empty;
					}
					else if (tbEditText.SelectionLength != 0)
					{
						tbEditText.SelectedText = string.Empty;
						break;
					}

					break;

				case SpecialKeyCode_Space:
					if (currentLettersSet != AvalibleLetters.LettersEng && currentLettersSet != AvalibleLetters.LettersRus)
						WriteLetter(menuItem);
					else
						tbEditText.SelectedText = " ";
					break;

				default:
					WriteLetter(menuItem);
					break;
			}
		}

		private void WriteLetter(ButtonsListItem menuItem)
		{
			List<string> lettersForButtons;

			// The button id is the index into the current set's list, so it must match the
			// position UpdateButtonLetters uses for that button's caption; a set missing from
			// keyMap throws.
			if (keyMap.TryGetValue(currentLettersSet, out lettersForButtons))
				tbEditText.SelectedText = IsUpperCaseLetter(lettersForButtons, menuItem.IdAsInt) ? lettersForButtons[menuItem.IdAsInt].ToUpper() : lettersForButtons[menuItem.IdAsInt];
			else
				throw new Exception("Не удалось получить текущий набор символов: " + currentLettersSet);

			// Shift is one-shot: after one character it is cleared and the captions return to
			// their unshifted case.
			if (useShift)
			{
				useShift = false;
				UpdateButtonLetters();
			}
		}

		private bool IsUpperCaseLetter(List<string> lettersForButtons, int i)
		{
			// Upper case applies when exactly one of caps lock and shift is on, and only to single
			// Russian or Latin letters; for example, caps on plus shift gives lower case.
			return (useCapsLock && !useShift || !useCapsLock && useShift) && IsLetter(lettersForButtons[i]);
		}

		#endregion

		#region Наборы символов

		/// <summary>
		/// Текущий набор символов
		/// </summary>
		public AvalibleLetters LettersSet
		{
			get { return currentLettersSet; }
			set
			{
				if (currentLettersSet != value)
				{
					lastLettersSet = currentLettersSet;
					currentLettersSet = value;
					UpdateButtonLetters();
				}
			}
		}

		/// <summary>
		/// Набор кнопок для отображения символов
		/// </summary>
		public ButtonsList BlLetters { get { return blLetters; } }

		protected AvalibleLetters currentLettersSet;

		/// <summary>
		/// Обновление размещения букв и текущего набора команд.
		/// </summary>
		protected void UpdateButtonLetters()
		{
			List<string> lettersForButtons;

			// Every keyMap list must hold at least as many entries as there are buttons, because
			// button i takes entry i.
			if (keyMap.TryGetValue(currentLettersSet, out lettersForButtons))
			{
				for (int i = 0; i < buttons.Count; i++)
				{
					if (i == SpecialKeyCode_LettersDigitsSwitch &&
						(!avalibleKeyboards.Contains(AvalibleLetters.Digits) || !avalibleKeyboards.Contains(AvalibleLetters.LettersEng) && !avalibleKeyboards.Contains(AvalibleLetters.LettersRus)))
					{
						buttons[i].Text = string.Empty;
						continue;
					}
					buttons[i].Text = currentLettersSet == AvalibleLetters.Digits ? lettersForButtons[i] : IsUpperCaseLetter(lettersForButtons, i) ? lettersForButtons[i].ToUpper() : lettersForButtons[i];
				}
			}
			else
				throw new Exception("Не удалось получить текущий набор символов: " + currentLettersSet);
		}

		private bool IsLetter(string letter)
		{
			// True only for a one-character string found, lower-cased, in the Russian or Latin
			// alphabet, so digits and punctuation are never upper-cased.
			return !string.IsNullOrEmpty(letter) && letter.Length == 1
				&& ("абвгдеёжзийклмнопрстуфхцчшщьыъэюя" + "abcdefghijklmnopqrstuvwxyz").Contains(letter.ToLower());
		}

		#endregion

		protected override void ProcessContainerElementResize(UIElement containerElement)
		{
			base.ProcessContainerElementResize(containerElement);

			// The text box takes the top of the container and the button list fills the rest of
			// its height.
			tbEditText.Top = containerElement.Top;
			tbEditText.Width = containerElement.Width;
			tbEditText.Left = containerElement.Left;

			blLetters.Top = containerElement.Top + tbEditText.Height;
			blLetters.Width = containerElement.Width;
			blLetters.Left = containerElement.Left;
			blLetters.Height = containerElement.Height - tbEditText.Height;
		}

		public string EditingText
		{
			get
			{
				return tbEditText.Text;
			}
			set
			{
				if (tbEditText.Text != value)
					tbEditText.Text = value;
			}
		}

		public override void AppyColorScheme(StyleProvider styleProvider)
		{
			// The font size is the larger of 9 and StyleProvider.ButtonsFontSize, set before the
			// base scheme is applied.
			tbEditText.Font = new System.Drawing.Font(tbEditText.Font.Name, Convert.ToInt32(9) > StyleProvider.ButtonsFontSize ? Convert.ToInt32(9) : StyleProvider.ButtonsFontSize, tbEditText.Font.Style);
			base.AppyColorScheme(styleProvider);
		}
	}
}
