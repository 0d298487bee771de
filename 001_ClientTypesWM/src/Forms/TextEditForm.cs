/*
 * An on-screen keyboard dialog edits one line of text through a 6 × 7 grid of buttons. The button
 * labels come from one of three 42-entry key lists in keyMap (English, Russian, and digits with
 * symbols), picked by currentLettersSet. Every grid press goes to blLetters_MenuItemClick, which
 * uses the button id as a position: fixed positions move the caret, delete, switch sets or toggle
 * Shift and Caps Lock, and all others go to WriteLetter, which replaces the text box selection
 * with that position's character. Any change of set or case state is followed by
 * UpdateButtonLetters, so the labels match what WriteLetter will insert. The Apply and Cancel
 * items set DialogResult and close, and ShowDlg copies the text back to the caller only on Apply.
 */
namespace ClientTypesWM.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    using ClientTypesWM.BaseControls;
    using ClientTypesWM.UI;
    using ClientTypesWM.UI.ColorSchemes;

    /// <summary>
    /// Форма для ввода числа или букв с клавиатуры.
    /// </summary>
    public class TextEditForm : TerminalBaseForm
    {
        #region Private members

        // Список клавиш для обработки специального поведения (коды заклбржены в терминал)
        // Вход вправо/влево
        const int SpecialKeyCode_MoveRight = 40;
        /// <summary>
        /// Each special code is a position in the 42-entry key lists and matches the label at that
        /// index: 39 is "&lt;", 40 is "&gt;", 38 is "&lt;-", 36 is the digits key and 37 the
        /// language key.
        /// </summary>
        const int SpecialKeyCode_MoveLeft = 39;

        // Вход цифр
        const int SpecialKeyCode_LettersDigitsSwitch = 36;

        // Вход букв - смена языков букв
        const int SpecialKeyCode_LanguageSwitch = 37;

        // Удаление последнего символа
        const int SpecialKeyCode_Bksp = 38;

        // Специальный ввод букв
        const int SpecialKeyCode_Shift = 34;
        /// <summary>
        /// Positions 33 and 34 hold case keys only in the letter sets; in the digit set they hold
        /// "'" and "№", which the click handler types as ordinary characters.
        /// </summary>
        const int SpecialKeyCode_CapsLock = 33;
        /// <summary>
        /// Position 35 is the space key in the letter sets; in the digit set the same position has
        /// an empty label.
        /// </summary>
        const int SpecialKeyCode_Space = 35;

        #endregion //Private

        /// <summary>
        /// One item per grid cell, created once in the constructor with ids "0" to "41". Switching
        /// sets only rewrites their Text, so the ids stay usable as indexes into keyMap's lists.
        /// </summary>
        List<ButtonsListItem> buttons;

        /// <summary>
        /// The letter set the digits key returns to. The constructor sets it from the allowed
        /// flags, and it is updated each time the view leaves a letter set.
        /// </summary>
        AvalibleLetters lastLettersSet;
        /// <summary>
        /// Set by the language key to the language that was active just before the swap.
        /// </summary>
        AvalibleLetters lastUsedLanguage;

        // Клавиатура
        Dictionary<AvalibleLetters, List<string>> keyMap =
                new Dictionary<AvalibleLetters, List<string>>()
                        {
                            {
                                AvalibleLetters.EnLetters,
                                new List<string>()
                                        {
                                            "a",
                                            "b",
                                            "c",
                                            "d",
                                            "e",
                                            "f",
                                            "g",
                                            "h",
                                            "i",
                                            "j",
                                            "k",
                                            "l",
                                            "m",
                                            "n",
                                            "o",
                                            "p",
                                            "q",
                                            "r",
                                            "s",
                                            "t",
                                            "u",
                                            "v",
                                            "w",
                                            "x",
                                            "y",
                                            "z",
                                            "",
                                            "",
                                            "",
                                            "",
                                            "",
                                            "",
                                            "",
                                            "AA",
                                            "Аа",
                                            "a b",
                                            "123",
                                            "Ru",
                                            "<-",
                                            "<",
                                            ">",
                                            ""
                                        }
                            },
                            {
                                AvalibleLetters.RuLetters,
                                new List<string>()
                                        {
                                            "а",
                                            "б",
                                            "в",
                                            "г",
                                            "д",
                                            "е",
                                            "ё",
                                            "ж",
                                            "з",
                                            "и",
                                            "й",
                                            "к",
                                            "л",
                                            "м",
                                            "н",
                                            "о",
                                            "п",
                                            "р",
                                            "с",
                                            "т",
                                            "у",
                                            "ф",
                                            "х",
                                            "ц",
                                            "ч",
                                            "ш",
                                            "щ",
                                            "ь",
                                            "ы",
                                            "ъ",
                                            "э",
                                            "ю",
                                            "я",
                                            "AA",
                                            "Aa",
                                            "а б",
                                            "123",
                                            "En",
                                            "<-",
                                            "<",
                                            ">",
                                            ""
                                        }
                            },
                            {
                                AvalibleLetters.Digits,
                                new List<string>()
                                        {
                                            "1",
                                            "2",
                                            "3",
                                            "4",
                                            "5",
                                            "6",
                                            "7",
                                            "8",
                                            "9",
                                            "0",
                                            "(",
                                            ")",
                                            ".",
                                            ",",
                                            "?",
                                            "!",
                                            "-",
                                            "+",
                                            "*",
                                            "=",
                                            "[",
                                            "]",
                                            "{",
                                            "}",
                                            ":",
                                            ";",
                                            "@",
                                            "#",
                                            "$",
                                            "%",
                                            "^",
                                            "&",
                                            "\"",
                                            "'",
                                            "№",
                                            "",
                                            "АБВ",
                                            "",
                                            "<-",
                                            "<",
                                            ">",
                                            ""
                                        }
                            }
                        };


        #region Ctrls

        //Text box for editing the values
        TextBox tbEditText;

        //Button area
        ButtonsList blLetters;
        /// <summary>
        /// Two-item bar: Items[0] is Apply and Items[1] is Cancel.
        /// </summary>
        MenuBar menu;

        #endregion //Ctrls

        // Текущий набор текста
        AvalibleLetters currentLettersSet = AvalibleLetters.RuLetters;
        /// <summary>
        /// Stays on until pressed again. It flips the case of letters only while Shift is off.
        /// </summary>
        bool useCapsLock;
        /// <summary>
        /// Cleared by WriteLetter after one character, so it applies to the next letter only.
        /// Pressed together with Caps Lock, it cancels it back to lower case.
        /// </summary>
        bool useShift;

        /// <summary>
        /// Конструктор
        /// </summary>
        public TextEditForm(AvalibleLetters avalibleLetters, AvalibleLetters initialLetters, string text, bool hideText)
        {
            //Creating controls

            #region Editing text box & buttons

            //Text box
            tbEditText = new TextBox();
            // Starts with the caller's text; the caret is moved after its last character below, so
            // typing appends.
            tbEditText.Text = text;
            tbEditText.Multiline = false;
            tbEditText.ScrollBars = ScrollBars.None;
            tbEditText.Height = 25;
            if (hideText)
            {
                // Shows '*' for every character while Text still returns the real value.
                tbEditText.PasswordChar = '*';
            }
            // Guarded because text may be null or empty; in that case the caret stays at 0.
            if (!String.IsNullOrEmpty(text))
            {
                tbEditText.SelectionStart = text.Length;
            }

            //Apply button
            menu = new MenuBar();
            // Only two items are shown and their texts are set here; menu_MenuBarItemSelected
            // tells them apart by comparing the reference with Items[0].
            menu.MenuItemsOnScreen = 2;
            menu.Items[0].Text = "Применить";
            menu.Items[1].Text = "Отмена";
            menu.MenuBarItemSelected += new MenuBarItemSelectedDelegate(menu_MenuBarItemSelected);
            menu.Height = Constants.Sizes.StandartMenuHeight;

            //Adding controls
            Controls.Add(tbEditText);

            #endregion //Editing text box & buttons

            #region Buttons Area

            blLetters = new ButtonsList(0, null);
            // Columns and rows are set before the buttons are built because the loop below takes
            // its count from them: 6 × 7 = 42, the length of every keyMap list.
            blLetters.Columns = 6;
            blLetters.Rows = 7;

            // Each item starts with its index as both id and label; UpdateButtonLetters replaces
            // the labels at the end of the constructor.
            buttons = new List<ButtonsListItem>();
            for (int i = 0; i < blLetters.Columns * blLetters.Rows; i++)
                buttons.Add(new ButtonsListItem(i.ToString(), i.ToString()));

            //Setting the buttons on the screen
            blLetters.SetMenuItems(buttons);
            // Grid presses are the only input path to the text box; they all go through this one
            // handler.
            blLetters.MenuItemClick += new OnMenuItemClickDelegate(blLetters_MenuItemClick);

            Canvas.Children.Add(blLetters);

            #endregion //Buttons Area

            //Init
            Canvas.Children.Add(menu);

            //Initing the last language
            if ((avalibleLetters & AvalibleLetters.EnLetters) == AvalibleLetters.EnLetters)
                lastLettersSet = AvalibleLetters.EnLetters;
            else if ((avalibleLetters & AvalibleLetters.RuLetters) == AvalibleLetters.RuLetters)
                lastLettersSet = AvalibleLetters.RuLetters;
            else
                lastLettersSet = AvalibleLetters.Digits;
            // The initial set is assigned directly rather than through LettersSet, so
            // lastLettersSet keeps the value chosen above from the allowed flags, preferring
            // English, then Russian, then digits. If initialLetters is not one of the three keyMap
            // keys, the next call throws.
            currentLettersSet = initialLetters;
            // The labels have to be filled here; until this call each button shows its own index.
            UpdateButtonLetters();
        }

        #region Event Handlers

        /// <summary>
        /// Null selections are ignored. Any item other than Items[0] counts as Cancel, and both
        /// paths close the form through CloseInternal.
        /// </summary>
        private void menu_MenuBarItemSelected(MenuBarItem barItem)
        {
            if (barItem != null)
            {
                if (menu.Items[0] == barItem)//Apply
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                else
                    DialogResult = System.Windows.Forms.DialogResult.Cancel;

                CloseInternal();
            }
        }

        /// <summary>
        /// Обработчик события нажатия кнопки меню: для поведения, специфического для полноэкранного ввода данных.
        /// </summary>
        private void blLetters_MenuItemClick(ButtonsListItem menuItem)
        {
            // The button id is the grid position. It is checked against the special codes first,
            // and every other position is written as a character.
            switch (menuItem.IdAsInt)
            {
                case SpecialKeyCode_MoveRight:

                    tbEditText.SelectionLength = 0;//Reset the selection
                    // Clamped at the text length: with "abc" and the caret at 3, 3 + 1 = 4 is cut
                    // back to 3. Resetting SelectionLength first makes the move collapse any
                    // selection.
                    tbEditText.SelectionStart = Math.Min(Math.Max(0, tbEditText.Text.Length), tbEditText.SelectionStart + 1);
                    break;

                case SpecialKeyCode_MoveLeft:

                    tbEditText.SelectionLength = 0;//Reset the selection
                    // Clamped at 0, so the caret never moves before the first character.
                    tbEditText.SelectionStart = Math.Max(0, tbEditText.SelectionStart - 1);
                    break;

                case SpecialKeyCode_LettersDigitsSwitch:

                    // From a letter set, the handler remembers that set and shows digits; from
                    // digits, it returns to the remembered set. For example, Russian → digits →
                    // Russian.
                    if (currentLettersSet == AvalibleLetters.EnLetters || currentLettersSet == AvalibleLetters.RuLetters)
                    {
                        lastLettersSet = currentLettersSet;
                        currentLettersSet = AvalibleLetters.Digits;
                    }
                    else
                    {
                        currentLettersSet = lastLettersSet;
                    }

                    UpdateButtonLetters();                    
                    break;

                case SpecialKeyCode_LanguageSwitch:

                    if (currentLettersSet == AvalibleLetters.EnLetters || currentLettersSet == AvalibleLetters.RuLetters)
                    {
                        lastUsedLanguage = currentLettersSet;
                        // Swaps Russian and English. In the digit set this position has an empty
                        // label, and the set is left unchanged.
                        currentLettersSet = lastUsedLanguage == AvalibleLetters.RuLetters ? AvalibleLetters.EnLetters : AvalibleLetters.RuLetters;
                    }

                    // Labels are refreshed every time, even when nothing changed.
                    UpdateButtonLetters();
                    break;

                case SpecialKeyCode_Shift:

                    // Лишь для букв
                    if (currentLettersSet == AvalibleLetters.EnLetters || currentLettersSet == AvalibleLetters.RuLetters)
                    {
                        // Toggles Shift and relabels the grid. In the digit set this position is
                        // the "№" key, so it is typed instead.
                        useShift = !useShift;
                        UpdateButtonLetters();
                    }
                    else
                    {
                        WriteLetter(menuItem);
                    }

                    break;

                case SpecialKeyCode_CapsLock:
                    // Лишь для букв
                    if (currentLettersSet == AvalibleLetters.EnLetters || currentLettersSet == AvalibleLetters.RuLetters)
                    {
                        // Works like Shift but stays on. In the digit set position 33 types "'".
                        useCapsLock = !useCapsLock;
                        UpdateButtonLetters();
                    }
                    else
                    {
                        WriteLetter(menuItem);
                    }

                    break;

                case SpecialKeyCode_Bksp:

                    // With no selection, the character before the caret is selected and then
                    // replaced by an empty string. For example, "abc" with the caret at 2 becomes
                    // "ac" with the caret at 1. At position 0 only an existing selection is
                    // removed; with none, nothing happens.
                    if (tbEditText.SelectionStart != 0)
                    {
                        if (tbEditText.SelectionLength == 0)
                        {
                            tbEditText.SelectionStart--;
                            tbEditText.SelectionLength = 1;
                        }

                        tbEditText.SelectedText = "";
                    }
                    else if (tbEditText.SelectionLength != 0)
                    {
                        tbEditText.SelectedText = "";
                    }

                    break;

                case SpecialKeyCode_Space:

                    // Лишь для букв
                    if (currentLettersSet == AvalibleLetters.EnLetters || currentLettersSet == AvalibleLetters.RuLetters)
                    {
                        // Replaces any selection with a space, like a typed character, but leaves
                        // Shift as it is.
                        tbEditText.SelectedText = " ";
                    }
                    else
                    {
                        // In the digit set position 35 is empty, so this writes an empty string,
                        // which only removes any selection.
                        WriteLetter(menuItem);
                    }

                    break;

                default:

                    // Ordinary keys, including the empty positions such as English 26–32 and
                    // position 41 in every set. Their empty string only deletes a selection.
                    WriteLetter(menuItem);
                    break;
            }
        }

        /// <summary>
        /// Replaces the selection, or inserts at the caret, with the current set's entry at the
        /// button's index, upper-cased when IsUpperCaseLetter allows it. Throws when
        /// currentLettersSet has no keyMap entry.
        /// </summary>
        private void WriteLetter(ButtonsListItem menuItem)
        {
            List<string> lettersForButtons;
            if (keyMap.TryGetValue(currentLettersSet, out lettersForButtons))
                tbEditText.SelectedText = IsUpperCaseLetter(lettersForButtons,
                                                            menuItem.IdAsInt) ? lettersForButtons[menuItem.IdAsInt].ToUpper() : lettersForButtons[menuItem.IdAsInt];
            else
                throw new Exception("Не удалось получить текущий набор символов: " + currentLettersSet);

            // Сбрасываем шифт
            if (useShift)
            {
                // Shift covers one character only, so it is cleared here and the labels are
                // redrawn in lower case, unless Caps Lock is on.
                useShift = false;
                UpdateButtonLetters();
            }
        }

        /// <summary>
        /// Upper case only when exactly one of Caps Lock and Shift is on; with both on the result
        /// is lower case. Only single letters qualify, so labels such as "AA", "123" or "&lt;-"
        /// never change.
        /// </summary>
        private bool IsUpperCaseLetter(List<string> lettersForButtons, int i)
        {             
            return (((useCapsLock && !useShift) || (!useCapsLock && useShift)) && IsLetter(lettersForButtons[i]));
        }

        #endregion // Event Handlers

        /// <summary>
        /// Текущий набор букв
        /// </summary>
        public AvalibleLetters LettersSet
        {
            get { return currentLettersSet; }
            set
            {
                // Assigning the current set does nothing. Otherwise the previous set becomes
                // lastLettersSet, which the digits key returns to when leaving digits.
                if (currentLettersSet != value)
                {
                    lastLettersSet = currentLettersSet;
                    currentLettersSet = value;
                    UpdateButtonLetters();
                }
            }
        }

        private void UpdateButtonLetters()
        {
            List<string> lettersForButtons;
            if (keyMap.TryGetValue(currentLettersSet, out lettersForButtons))
            {
                // Digits are never upper-cased. Letters follow the same rule WriteLetter uses, so
                // a label always shows the character its button will insert.
                for (int i = 0; i < buttons.Count; i++)
                {
                    buttons[i].Text = currentLettersSet == AvalibleLetters.Digits ? lettersForButtons[i]
                                        : IsUpperCaseLetter(lettersForButtons, i) ? lettersForButtons[i].ToUpper() : lettersForButtons[i];
                }
            }
            else
                throw new Exception("Не удалось получить текущий набор символов: " + currentLettersSet);
        }

        private bool IsLetter(string letter)
        {
            // True only for a one-character string whose lower-case form appears in the Russian or
            // Latin alphabet string; "ё" is included.
            return !(String.IsNullOrEmpty(letter) || letter.Length != 1 || !("абвгдеёжзийклмнопрстуфхцчшщьыъэюяabcdefghijklmnopqrstuvwxyz".Contains(letter.ToLower())));
        }

        //Resize the form to the new desired size
        protected override void OnResize(System.EventArgs e)
        {
            // The text box, the grid and the menu are stacked top to bottom, each the full client
            // width.
            tbEditText.Top = ClientRectangle.Top;
            tbEditText.Width = ClientRectangle.Width;
            tbEditText.Left = ClientRectangle.Left;

            blLetters.Top = ClientRectangle.Top + tbEditText.Height;
            blLetters.Width = ClientRectangle.Width;
            blLetters.Left = ClientRectangle.Left;
            // The grid takes the height the text box and menu leave. With a 320-pixel client area
            // and both at 25, the grid is 270 tall starting at 25, and the menu starts at 295.
            blLetters.Height = ClientRectangle.Height - (tbEditText.Height + menu.Height);

            // Placed from the grid's bottom, so the grid has to be laid out first.
            menu.Top = blLetters.Rectangle.Bottom;
            menu.Width = ClientRectangle.Width;
            menu.Left = ClientRectangle.Left;

            base.OnResize(e);
        }

        /// <summary>
        /// Получить текст для редактируемого поля
        /// </summary>
        public string Text
        {
            // Declared without override, so it hides the inherited Text. Only references typed as
            // TextEditForm see the text box contents.
            get { return tbEditText.Text; }
        }

        #region Overrides for applying colos style

        public override void AppyColorScheme(StyleProvider styleProvider)
        {
            // Rebuilds the font at the buttons' size, keeping its name and style, before the base
            // scheme is applied.
            tbEditText.Font = new Font(tbEditText.Font.Name, StyleProvider.ButtonsFontSize, tbEditText.Font.Style);
            base.AppyColorScheme(styleProvider);
        }

        #endregion

        #region Dialog static property

        /// <summary>
        /// Returns true and overwrites text only when Apply is chosen; on Cancel, text keeps the
        /// caller's value.
        /// </summary>
        public static bool ShowDlg(Form owner,
                                          AvalibleLetters avalibleLetters,
                                          AvalibleLetters initialLetters,
                                     ref string text,
                                     bool hideText,
                                     int maxLengthOrZero)
        {
            TextEditForm formDialog = new TextEditForm(avalibleLetters, initialLetters, text, hideText);
            formDialog.Owner = owner;
            if (maxLengthOrZero > 0)
            {
                // A value of 0 or less leaves the text box's default length limit.
                formDialog.tbEditText.MaxLength = maxLengthOrZero;
            }

            if (formDialog.ShowDialog() == DialogResult.OK)
            {
                // Reads this class's Text property, the text box contents, because formDialog is
                // typed as TextEditForm.
                text = formDialog.Text;
                return true;
            }

            return false;
        }

        #endregion
    }
}
