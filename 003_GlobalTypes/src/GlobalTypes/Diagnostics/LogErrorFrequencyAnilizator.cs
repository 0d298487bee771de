using System;

namespace GlobalTypes.Diagnostics
{
    /// <summary>
    /// Класс анализирует часоту ошибок, возникающих в приложении.
    /// Основная задача:
    /// 1. Сохранять сведения только об одной ошибке с одинаковым суммарным описанием, 
    ///      при этом в суммарное описание не входят значения координат (доли секунд),
    ///      т.к. ошибки, связанные с неверными координатами считаются одинаковыми.
    /// 2. Определить, нет ли потока однотипных ошибок в секунду,
    ///      (например - 100 однотипных ошибок за секунду).
    ///  Тогда и выводятся в лог лишь информация, что за секунду возникает поток однотпных ошибок.
    /// </summary>
    public class LogErrorFrequencyAnilizator
    {
        #region Declaration

        /// <summary>
        /// Count of errors seen since the last reset; the total of intervals covers errors 2 to 10.
        /// </summary>
        private int error_count = 0;
        private double sum_average_time_eror = 0;
        private DateTime time_last_eror = DateTime.MinValue;

        #endregion

        #region Public Methods

        /// <summary>
        /// Было ли выяснено, что слишком много ошибок
        /// </summary>
        /// <returns></returns>
        public bool IsStopError()
        {
            // The first 10 calls only collect timing. From the 11th call on, the latest interval is
            // added and the total is divided by the number of intervals, for example 10 intervals
            // totalling 1000 ms / 10 gives 100 ms, below 1000, so errors are stopped.
            if (++error_count > 10)
            {
                sum_average_time_eror += (DateTime.UtcNow - time_last_eror).TotalMilliseconds;
                time_last_eror = DateTime.UtcNow;
                double average = sum_average_time_eror / (error_count - 1);
                // While the rate stays high the window is kept at the latest intervals, so the
                // average rises again once errors become rare.
                if (average < 1000)
                {
                    sum_average_time_eror -= average;
                    error_count--;
                    return true;
                }

                // сбросить статистику
                error_count = 0;
                sum_average_time_eror = 0;
                time_last_eror = DateTime.MinValue;
            }
            else
            {
                // The first error in a window has no previous time, so no interval is added for
                // it.
                if (time_last_eror > DateTime.MinValue)
                {
                    sum_average_time_eror += (DateTime.UtcNow - time_last_eror).TotalMilliseconds;
                }
                time_last_eror = DateTime.UtcNow;
            }
            return false;
        }
        #endregion
    }
}
