using System;
using System.Threading;
using GlobalTypes;
using GlobalTypesWM;

namespace GlobalTypesWM.Threading
{
	/// <summary>
	/// Общие функции для работы с потоками для приложний Windows Mobile.
	/// </summary>
	public static class ThreadUtilWM
	{

        /// <summary>
        /// Закрывает поток
        /// </summary>
        /// <param name="th">Закрываемый поток</param>
        public static void CloseThread(Thread th)
        {
            //Проверки
            TestParams.ArgNotNull(th);

            // A null thread fails ArgNotNull above and throws to the caller. Otherwise waits up to
            // 3 s for the thread to end, then aborts it and waits 1 s more. Failures are logged,
            // not rethrown, but an exception from the logger itself still escapes.
            try
            {
                // дождаться окончания потока
                bool is_closed = th.Join(3000);
                if (!is_closed)
                {
                    th.Abort();
                    if (!th.Join(1000))
                        throw new Exception(string.Format("{0} {1}", "Ошибка при выгрузке потока", th.Name));
                }
            }
            catch (Exception ex)
            {
                string msg_add = string.Format("Не могу выгрузить поток с именем \"{0}\"", th.Name);
                ExceptionUtils.Process(msg_add, ex);
            }
        }

	}
}
