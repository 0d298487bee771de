namespace ClientTypesWM.Forms
{
    using System;

    /// <summary>
    /// Доступные буквы для вода
    /// </summary>
    [Flags]
    public enum AvalibleLetters
    {
        /// <summary>
        /// Не задано
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Цифры
        /// </summary>
        Digits = 0x01,

        /// <summary>
        /// Русские буквы
        /// </summary>
        RuLetters = 0x02,

        /// <summary>
        /// Англ. буквы
        /// </summary>
        EnLetters = 0x04,

        // Те же наборы под другими именами
        NONE = None,
        Numbers = Digits,
        Numeric = Digits,
        NumsAllDash = Digits,
        LettersRus = RuLetters,
        LettersEng = EnLetters,
        ABC = EnLetters,
        EnglishBig = EnLetters,
        EnglishSmall = EnLetters
    }
}
