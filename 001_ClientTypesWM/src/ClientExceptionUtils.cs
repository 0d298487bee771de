/*
 * Builds readable error texts from exceptions and passes them to the GlobalTypesWM logger, to a
 * MessageForm dialog, or to both. It also attaches a handler for unhandled exceptions to the
 * current application domain.
 */
using System;
using System.Windows.Forms;
using GlobalTypes;
using System.Diagnostics;
using ClientTypesWM.Forms;

namespace ClientTypesWM
{
    public static class ClientExceptionUtils
    {
        private static String ErrorInfo = "Произошла ошибка типа:\r\n{0}\r\n\r\nОсновная информация об ошибке:\r\n{1}\r\n\r\nСтек вызова:\r\n{2}";

        public static String ExceptionDescription(Exception e)
        {
            String preLine = "";
            preLine = preLine.PadRight(70, '*');
            // The layout is a line of 70 asterisks, the message, a blank line, the type, message
            // and stack block from ErrorInfo, then the asterisk line again.
            return string.Format("{1}{0}{2}{0}{0}{3}{0}{4}", Environment.NewLine, preLine, e.Message, ExceptionDescriptionEx(e), preLine);
        }

        public static String ExceptionDescriptionEx(Exception e)
        {
            return string.Format(ErrorInfo, e.GetType(), e.Message, e.StackTrace);
        }

        public static void Process(String first_msg, Exception e)
        {
            Process(first_msg, ExceptionDescription(e));
        }

        public static void Process(String first_msg, String error_msg)
        {
            // The same combined text is written to the log first and then shown to the user.
            GlobalTypesWM.ExceptionUtils.Process(String.Format(
 "Ошибка: {1}{0}{0}Детально:{2}"
                , Environment.NewLine, first_msg, error_msg));
            MessageForm.ShowDlg(null, String.Format(
 "Ошибка: {1}{0}{0}Детально:{2}"
                , Environment.NewLine, first_msg, error_msg));
        }

        public static void ProcessShort(String msg)
        {
            MessageForm.ShowDlg(null, String.Format(
 "{0}"
                , msg));
        }

        public static void Process(Exception e)
        {
            Process("", e);
        }

        public static void Process(String msg)
        {
            GlobalTypesWM.ExceptionUtils.Process(msg);
        }

        public static void Process(System.UnhandledExceptionEventArgs e)
        {
            GlobalTypesWM.ExceptionUtils.Process(e);
        }


        public static void ApplayUnhundledException()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            // Each call adds another subscription, so calling this twice attaches the handler
            // twice.
            domain.UnhandledException += new System.UnhandledExceptionEventHandler(current_domain_UnhandledException);
        }

        private static void current_domain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            throw e.ExceptionObject as Exception;
        }
    }
}
