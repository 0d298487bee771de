using System;

namespace ClientTypesWM.BaseControls
{
    public class CommandItem
    {
        public CommandItem(string id)
        {
            this.Id = id;
        }

        /// <summary>
        /// The int overloads keep the id as its decimal string. IdAsInt can parse it back.
        /// </summary>
        public CommandItem(int id)
            : this(id.ToString())
        {
        }

        public CommandItem(string id, string text)
            : this(id)
        {
            this.Text = text;
        }

        public CommandItem(int id, string text)
            : this(id.ToString(), text)
        {
        }
        /// <summary>
        /// Получает или задает текст кнопки
        /// </summary>
        /// <value>Строка, описывающая кнопку</value>
        public string Text { get; set; }
        /// <summary>
        /// Получает или задает Id кнопки
        /// </summary>
        /// <value>Строка, уникальный идентификатор кнопки</value>
        public string Id { get; set; }
        /// <summary>
        /// Способ получения Id кнопки как целочисленного значения
        /// </summary>
        /// <value>Целое число - Id кнопки</value>
        public int IdAsInt
        {
            get
            {
                // A null or empty Id gives 0. Any other text that is not a whole number makes
                // int.Parse throw. Parsing uses the current culture.
                return String.IsNullOrEmpty(Id) ? 0 : int.Parse(Id);
            }
        }
    }
}
