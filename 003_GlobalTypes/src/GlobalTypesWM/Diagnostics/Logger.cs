using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.IO;
using GlobalTypes;
using GlobalTypes.Diagnostics;
using GlobalTypesWM.Threading;

namespace GlobalTypesWM.Diagnostics
{
    /// <summary>
    /// Тип сообщений
    /// </summary>
    public enum LogMessageLevel
    {
        /// <summary>
        /// Критические ошибки которые мешают нормальному использованию приложения
        /// </summary>
        Critical = 0,
        /// <summary>
        /// Важные сообщения
        /// </summary>
        Important = 10,
        /// <summary>
        /// Нормальные сообщения
        /// </summary>
        Normal = 20,
        /// <summary>
        /// Подробные сообщения
        /// </summary>
        Detail = 30
    }

    /// <summary>
    /// Обеспечивает ведение лога и запись его содержимого в заданный файл
    /// </summary>
    public class Logger : IDisposable
    {
        /// <summary>
        /// Отключает запись сторонних сообщений в лог
        /// </summary>
        public static bool disableLog = false; // SAPR-34243

        #region Объявления переменных

        /// <summary>
        /// Messages pass Write(level, ...) only when their level is at or below this value, so
        /// Critical (0) always passes and Detail (30) needs the level raised to Detail.
        /// </summary>
        private LogMessageLevel loggerActiveLevel = LogMessageLevel.Important;
        private object loggerActiveLevelSyncObj = new object();

        public LogMessageLevel LoggerActiveLevel
        {
            get
            {
                lock (loggerActiveLevelSyncObj)
                {
                    return loggerActiveLevel;
                }
            }
            set
            {
                lock (loggerActiveLevelSyncObj)
                {
                    if (loggerActiveLevel != value)
                        loggerActiveLevel = value;
                }
            }
        }



        /// <summary>
        /// Shared between callers and the logger thread; every access is done under lock on this
        /// queue, which also serves as the lock object for enqueue and dequeue.
        /// </summary>
        private Queue<LMess> dataQueue;            // Список сообщений для записи в лог

        /// <summary>
        /// Структура для заполнения списка сообщений
        /// </summary>
        public class LMess
        {
            /// <summary>
            /// Конструктор инициализирует информационное сообщение
            /// </summary>
            /// <param name="mess">Текст сообщения</param>
            public LMess(string mess)
            {
                Mess = mess;
            }
            /// <summary>
            /// Конструктор инициализирует сообщение указанного типа
            /// </summary>
            /// <param name="mess">Текст сообщения</param>
            /// <param name="state">Тип сообщения</param>
            public LMess(string mess, MessageType state)
            {
                Mess = mess;
                State = state;
            }
            /// <summary>
            /// Текст сообщения
            /// </summary>
            internal string Mess = "";
            /// <summary>
            /// Тип сообщения
            /// </summary>
            internal MessageType State = MessageType.Information;
            /// <summary>
            /// Форматированое представление сообщения для записи в лог
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                switch (State)
                {
                    case MessageType.Information:
                        return Mess;
                    case MessageType.Error:
                        return string.Format("{0}: {1}", State, Mess);
                    case MessageType.Warning:
                        return string.Format("{0}: {1}", State, Mess);
                    default:
                        throw new ArgumentOutOfRangeException(Mess);
                }
            }
        }

        /// <summary>
        /// Manual-reset, so it stays signalled until the logger thread sees an empty queue and
        /// resets it; the thread therefore loops without blocking while messages remain.
        /// </summary>
        private ManualResetEvent dataAvailable;        // Event о наличии сообщений в очереди
        private Thread loggerThread;                    // Тред, ведущий лог

        // Объект StreamWriter для записи логов в файл
        private StreamWriter writer;
        private LogFile log_file;
        private bool isDisposing;

        #endregion

        #region Объявления методов

        /// <summary>
        /// Starts the single background writer thread once; being a background thread, it does not
        /// keep the process alive on exit.
        /// </summary>
        private void InitThread()
        {
            if (loggerThread == null)
            {
                loggerThread = new Thread(LoggerThreadProc);
                loggerThread.Name = "Logger";
                loggerThread.IsBackground = true;
                loggerThread.Start();
            }
        }

        /// <summary>
        /// Тред, ведущий лог
        /// </summary>
        private void LoggerThreadProc()
        {
            try
            {
                int countLine = 0;

                // The writer is opened on this thread, so only this thread ever writes to or
                // replaces it.
                CreateWriter();

                try
                {

                    while (true)
                    {
                        dataAvailable.WaitOne();

                        lock (dataQueue)
                        {
                            // The event may be set while the queue is already empty; resetting
                            // here avoids spinning on a signalled event.
                            if (dataQueue.Count == 0)
                            {
                                dataAvailable.Reset();
                                continue;
                            }
                            // Извлекаем из очереди сообщение
                            LMess mess = dataQueue.Dequeue();

                            // Null is queued only by Dispose; returning leaves the loop and the
                            // finally block closes the file.
                            if (mess == null)
                            {
                                return;
                            }
                            else
                            {
                                // Записываем это сообщение как цельный блок
                                writer.WriteLine("{0} {1}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.FFF"), mess);

                                countLine++;
                                // The size check runs every 10 lines rather than per line; the
                                // file can therefore grow by up to 10 lines past the limit before
                                // it rotates.
                                if (countLine >= 10) // периодически проверяем размер файла лога и переустанавливаем StreamWriter
                                {
                                    bool log_file_changed;
                                    // The callback closes the writer before the file is renamed,
                                    // and the writer is reopened only if the file actually
                                    // changed.
                                    log_file.CheckSizeLogFile(out log_file_changed, new LogFile.CheckSizeLogFile_BeforeRename(proc_checkSizeLogFile_BeforeRename));
                                    if (log_file_changed)
                                        CreateWriter();
                                    countLine = 0; 
                                }


                                // Если в очереди больше нет сообщений, cбрасываем объект 
                                if (dataQueue.Count == 0)
                                    dataAvailable.Reset();
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on the stop marker or on a failure, so the file handle is released
                    // either way.
                    DestroyWriter();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Called by LogFile just before it renames the log file; the file must not be held open by
        /// the writer at that moment.
        /// </summary>
        private void proc_checkSizeLogFile_BeforeRename()
        {
            DestroyWriter();
        }


        private void CreateWriter()
        {
            // Appends in UTF-16 to the current path; AutoFlush makes each line reach the file as
            // soon as it is written.
            writer = new StreamWriter(log_file.LogFilePath, true, Encoding.Unicode);
            writer.AutoFlush = true;
        }


        private void DestroyWriter()
        {
            if (writer != null)
            {
                writer.Close();
                writer.Dispose();
                writer = null;
            }
        }

        #endregion

        #region Публичные методы

        /// <summary>
        /// Инициализирует Logger из <see cref="LogFile"/>.
        /// </summary>
        /// <param name="log_file">имя файла лога</param>
        public Logger(LogFile log_file)
        {
            TestParams.ArgNotNull(log_file);

            this.log_file = log_file;
            dataQueue = new Queue<LMess>();
            // Created signalled, so the thread's first wait passes at once and the empty-queue
            // check resets it.
            dataAvailable = new ManualResetEvent(true);

            InitThread();
        }

        /// <summary>
        /// Инициализирует Logger из файла лога по умолчанию.
        /// </summary>
        public Logger()
            : this(VE.LogFile)
        { }

        /// <summary>
        /// Деструктор
        /// </summary>
        ~Logger()
        {
            Dispose();
        }

        /// <summary>
        /// Записывает заданное сообщение в лог
        /// </summary>
        /// <param name="messageLevel">Тип сообщения</param>
        /// <param name="message">Текст сообщения</param>
        public void Write(LogMessageLevel messageLevel, string message)
        {
            // Lower numbers mean more important; with the default Important (10), Critical and
            // Important pass and Normal and Detail are dropped.
            if (LoggerActiveLevel >= messageLevel)
                Write(message);
        }

        /// <summary>
        /// Записывает заданное сообщение в лог
        /// </summary>
        /// <param name="mess">Текс сообщения</param>
        public void Write(string mess)
        {
            lock (dataQueue)
            {
                WriteMess(new LMess(mess));
            }
        }

        /// <summary>
        /// Записывает заданное сообщение с указанным типом (информационное, предупреждение, ошибка) в лог
        /// </summary>
        /// <param name="mess">Текст сообщения</param>
        /// <param name="atype">Тип сообщения</param>
        public void Write(string mess, MessageType atype)
        {
            lock (dataQueue)
            {
                WriteMess(new LMess(mess, atype));
            }
        }

        /// <summary>
        /// Записывает заданное сообщение и описание исключения в лог
        /// </summary>
        /// <param name="first_mess">Текст сообщения</param>
        /// <param name="e">Объект исключения, информация о котором записывается</param>
        public void Write(string first_mess, Exception e)
        {
            string error_msg = "";
            // Cтрока записи в лог
            error_msg = ExceptionUtils.ExceptionDescription(e);
            // Заполняем лог
            Write(first_mess, error_msg);
        }


        /// <summary>
        /// Записывает заданное сообщение об ошибке в лог
        /// </summary>
        /// <param name="first_mess">Текст сообщения</param>
        /// <param name="error_msg">Сообщение об ошибке, которое записывается</param>
        public void Write(string first_mess, string error_msg)
        {
            lock (dataQueue)
            {
                // With no leading text the error description is logged alone, avoiding a line that
                // starts with ": ".
                if (string.IsNullOrEmpty(first_mess))
                {
                    WriteMess(new LMess(error_msg, MessageType.Error));
                }
                else
                {
                    WriteMess(new LMess(string.Format("{0}: {1}", first_mess, error_msg), MessageType.Error));
                }
            }
        }

        /// <summary>
        /// Записывает заданное сообщение в лог
        /// </summary>
        /// <param name="e">Объект исключения, информация о котором записывается</param>
        public void Write(Exception e)
        {
            Write("", e);
        }

        /// <summary>
        /// Записывает заданное сообщение в лог
        /// </summary>
        /// <param name="e">Объект исключения, информация о котором записывается</param>
        public void Write(UnhandledExceptionEventArgs e)
        {
            // ExceptionObject can be any object, so non-exceptions are logged through ToString as
            // a plain message with the "UE" prefix.
            if (e.ExceptionObject is Exception)
            {
                Write("UE", (Exception)e.ExceptionObject);
            }
            else
            {
                Write(string.Format("{0}: {1}", "UE", e.ExceptionObject.ToString()));
            }
        }


        /// <summary>
        /// Записывает заданное сообщение в лог при следующем просмотре очереди
        /// </summary>
        /// <param name="mess">Сообщение для записи в лог</param>
        public void WriteMess(LMess mess)
        {
            lock (dataQueue)
            {
                // When disabled, every message is dropped, including the null stop marker from
                // Dispose.
                if (disableLog)
                    return; // SAPR-34243

                if (isDisposing && dataAvailable.Handle == new IntPtr(-1))
                    return;

                // Добавялем сообщение в очередь
                dataQueue.Enqueue(mess);

                // Устанавливем event о том что в очереди появились данные
                dataAvailable.Set();
            }
        }

        /// <summary>
        /// Закрывает поток вывода сообщений лога
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Marks disposal before the stop marker is queued, so WriteMess can check it.
                isDisposing = true;
            // Null tells the logger thread to finish the queue and close the file.
            WriteMess(null);
            ThreadUtilWM.CloseThread(loggerThread);
            }
            finally
            {
                GC.SuppressFinalize(this);
         }
        }

        #endregion
    }
}
