namespace ClientTypesWM
{
    /// <summary>
    /// Базовый класс для локализаторов сообщений
    /// </summary>
    public abstract class Localizer
    {
        protected Localizer() { }

        /// <summary>
        /// This stays null until a subclass sets it. LocalizerEmpty sets it in its constructor, so
        /// the most recently constructed one wins.
        /// </summary>
        protected static Localizer instance = null;

        /// <summary>
        /// Возвращает локализатор НАШИХ сообщений
        /// </summary>
        public static Localizer Instance
        {
            get { return instance; }
        }


        /// <summary>
        /// Перевод тестового сообщения Slice на локализованный язык
        /// </summary>
        /// <param name="baseWord">Текст сообщения Slice</param>
        /// <returns>Локализованный текст сообщения Slice</returns>
        public abstract string Translate(string baseWord);
    }

    /// <summary>
    /// Локализатор, который НИЧЕГО не делает, возвращает в переводе то же сообщение, которое принимает
    /// </summary>
    public class LocalizerEmpty : Localizer
    {
        public LocalizerEmpty()
        {
            // Creating an instance also replaces the shared Localizer.Instance.
            Localizer.instance = this;
        }

        public override string Translate(string baseWord)
        {
            // The input comes back unchanged, null included.
            return baseWord;
        }
    }
}
