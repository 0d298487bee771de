using System;
using GlobalTypes;

namespace GlobalTypesWM
{
    /// <summary>
    /// Работа с временем на терминале ТПО
    /// </summary>
    public static class TerminalTimeUtils
    {
        /// <summary>
        /// таймаут, в мс, на команды
        /// </summary>
        public static int COMMANDS_TIMEOUT_MILLISEC = 1000;

        private static TimeSpan timeOffset = TimeSpan.Zero;
        private static DateTime lastUsedNow = DateTime.MinValue;

        /// <summary>
        /// Смещение на терминале относительно сервера
        /// </summary>
        public static TimeSpan TimeOffset
        {
            get { return timeOffset; }
            set
            {
                if (timeOffset != value)
                {
                    // The first nonzero offset also becomes lastDelta, so GetCurrentTime does not
                    // roll it back.
                    if (timeOffset == TimeSpan.Zero)
                        lastDelta = value;
                    timeOffset = value;
                    lastUsedNow = DateTime.MinValue;
                }
            }
        }
        private static DateTime lastCheckTimestamp = DateTime.MinValue;
        private static DateTime lastCurrentTimeValue = DateTime.MinValue;

        private static DateTime lastCurrentTime = DateTime.MinValue;
        private static int lastCurrentTicks;
        /// <summary>
        /// Обнуление переменных, задающих время и дельту времени
        /// </summary>
        public static void ResetTimeValues()
        {
            lastCurrentTime = DateTime.MinValue;
            lastTime = DateTime.MinValue;
            lastDelta = TimeSpan.Zero;
            baseTimeDelta = TimeSpan.Zero;
        }
        /// <summary>
        /// Принудительная перенастройка времени
        /// </summary>
        public static void SetTimeDeltaForServerForce(TimeSpan newOffset)
        {
            // Clearing lastTime first disables the rollback check in GetCurrentTime, so an offset
            // of any size is kept.
            ResetTimeValues();
            TimeOffset = newOffset;            
        }
        private static TimeSpan baseTimeDelta = TimeSpan.Zero;
        private static TimeSpan lastDelta = TimeSpan.Zero;
        private static DateTime lastTime = DateTime.MinValue;

        /// <summary>
        /// получение текущего времени на терминале
        /// </summary>
        /// <returns></returns>
        public static DateTime GetCurrentTime()
        {
            DateTime now1 = DateTime.Now;
            int ticks = Environment.TickCount;
            // Time that really passed since the previous call: the tick count is not moved by a
            // change of the local clock.
            TimeSpan elapsed = TimeSpan.FromMilliseconds(unchecked(ticks - lastCurrentTicks));
            bool tstampIsValid = false;
            // A local clock change of more than 5 minutes (300000 ms) between calls is folded into
            // baseTimeDelta, so the result continues from the previous reading plus the time that
            // passed. Example: previous call 10:00 one minute ago, clock now reads 10:21, adds
            // -20 min.
            if (lastCurrentTime > DateTime.MinValue)
            {
                TimeSpan sysTime = now1 - lastCurrentTime - elapsed;
                if (Math.Abs(sysTime.TotalMilliseconds) > 300000)
                {
                    tstampIsValid = true;
                    baseTimeDelta += (lastCurrentTime + elapsed - now1);
                }
            }
            lastCurrentTime = now1;
            lastCurrentTicks = ticks;
            DateTime now = now1 + TimeOffset;
            // If the adjusted time moved over 5 minutes more than the time that passed while the
            // local clock did not jump, the offset changed since the last call and is reverted to
            // the previous one.
            if (lastTime > DateTime.MinValue)
                if ((Math.Abs((now - lastTime - elapsed).TotalMilliseconds) > 300000) && (!tstampIsValid))
                {
                    TimeOffset = lastDelta;
                    now = now1 + TimeOffset;
                }
            lastTime = now;
            lastDelta = TimeOffset;
            // Result is local time plus TimeOffset plus the accumulated baseTimeDelta.
            return now + baseTimeDelta;
        }
    }
}
