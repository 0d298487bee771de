/*
 * Formats exceptions as text for the log and forwards them to the shared logger held in l.Logger.
 * ExceptionDescription wraps the block from ExceptionDescriptionEx (type, message, stack trace)
 * between two rules of asterisks, with the message repeated on top. Process(string, Exception)
 * builds that text and passes it to Process(string, string), which writes it as an error entry.
 */
using System;
using GlobalTypesWM.Diagnostics;
using GlobalTypesWM;

namespace GlobalTypesWM
{
    /// <summary>
    /// Функции по обработке исключений
    /// </summary>
    public static class ExceptionUtils
    {
        /// <summary>
        /// Текст для сообщения об ошибке
        /// </summary>
        public static string ExceptionDescription(Exception e)
        {
            string s = "";
            // PadRight on an empty string yields a line of 70 asterisks, used as the top and
            // bottom separator.
            s = s.PadRight(70, '*');
            // Argument 0 is the newline, so the layout is: rule, message, blank line, detailed
            // block, rule.
            string result = string.Format("{1}{0}{2}{0}{0}{3}{0}{4}", Environment.NewLine, s, e.Message, ExceptionDescriptionEx(e), s);
                    
            return result;
        }

        private static string ErrorInfo = "Произошла ошибка типа:\r\n{0}\r\n\r\nОсновная информация об ошибке:\r\n{1}\r\n\r\nСтек вызова:\r\n{2}";

        public static string ExceptionDescriptionEx(Exception e)
        {  
            // For an exception that was never thrown, StackTrace is null, and string.Format leaves
            // that slot empty.
            return string.Format(ErrorInfo, e.GetType(), e.Message, e.StackTrace);
        }

        /// <summary>
        /// Обработать возникшую ошибку (запись в лог).
        /// </summary>
        public static void Process(string first_msg, Exception e)
        {
            Process(first_msg, ExceptionDescription(e));
        }

        public static void Process(string first_msg, string error_msg)
        {
            try
            {
                // Until l.Logger is assigned, the error text is dropped without being written
                // anywhere.
                if (l.Logger != null)
                    ((GlobalTypesWM.Diagnostics.Logger)l.Logger).Write(first_msg, error_msg);    
            }
            catch
            {
                //пока просто пробрасываем
                throw;
            }
        }

        /// <summary>
        /// Обработать возникшую ошибку (запись в лог)
        /// </summary>
        public static void Process(Exception e)
        {
            Process("", e);
        }

        public static void Process(string msg) { }


        /// <summary>
        /// Используется при необходимости в функцию AppDomain.CurrentDomain.UnhandledException
        /// </summary>
        public static void Process(UnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Применение обработки исключений AppDomain.CurrentDomain.UnhandledException
        /// </summary>
        public static void ApplayUnhundledException()
        {
            AppDomain current_domain = AppDomain.CurrentDomain;
            current_domain.UnhandledException += new 
                UnhandledExceptionEventHandler(current_domain_UnhandledException);
        }

        private static void current_domain_UnhandledException(
            object sender, UnhandledExceptionEventArgs e)
        {
        }

    }
}
