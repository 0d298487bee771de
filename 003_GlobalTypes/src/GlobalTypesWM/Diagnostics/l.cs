namespace GlobalTypesWM.Diagnostics
{
    /// <summary>
    /// Обертка для записи в лог.
    /// </summary>
    public static class l
    {
        /// <summary>
        /// Клиентский лог для WM.
        /// </summary>
        public static GlobalTypesWM.Diagnostics.Logger Logger; 

        static l()
        {
        }

        /// <summary>
        /// Does nothing until Logger is assigned, so messages written before that are dropped.
        /// </summary>
        public static void WriteSafeMsg(string message)
        {
            if (Logger != null)
                Logger.Write(message);
        }
    }
}
