namespace ClientTypesWM
{
    using System;
    using System.Windows.Forms;
    using CommunicationsWM;
    using GlobalTypes;
    using GlobalTypesWM;

    /// <summary>
    /// Базовый класс для всех клиентских контроллеров
    /// </summary>
    public abstract class ClientController : IDisposable
    {
        /// <summary>
        /// Объект для синхронизации. Используется при мониторинге долгих операций
        /// </summary>
        private object syncLongOperation = new object();

        /// <summary>
        /// Создает клиентский контроллер
        /// </summary>
        /// <param name="server">Представитель сервера</param>
        /// <param name="optionsFileName">Имя файла параметров терминала</param>
        public ClientController(ServerRepresenter server, string optionsFileName)
        {
            // A null server is rejected here, before any handler is attached to it.
            TestParams.ArgNotNull(new object[] { server });
            this.Server = server;
            this.Options = new GlobalTypesWM.Options.TerminalOptions(optionsFileName);
            // The controller subscribes to four server events; Dispose detaches them before
            // dropping the reference.
            this.Server.OnReciveCommandError += new ExceptionEventHandler(this.Server_OnReciveCommandError);
            this.Server.OnSendCommandError += new ExceptionEventHandler(this.Server_OnSendCommandError);
            this.Server.OnStartLongOperation += new System.EventHandler(this.server_OnStartLongOperation);
            this.Server.OnStopLongOperation += new System.EventHandler(this.server_OnStopLongOperation);
        }

        /// <summary>
        /// Возникает при начале долгой операции на сервере
        /// </summary>
        public event System.EventHandler OnStartLongOperation;

        /// <summary>
        /// Возникает при спокойчании долгой операции на сервере
        /// </summary>
        public event System.EventHandler OnStopLongOperation;

        /// <summary>
        /// Обработчик окончания операции на сервере
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргументы события</param>
        private void server_OnStopLongOperation(object sender, EventArgs e)
        {
            // The watchdog is stopped first so a tick cannot report the operation as unfinished
            // after the server has already ended it.
            this.StopTimerForLongOperation();
            this.RaiseStopLongOperation();
        }

        /// <summary>
        /// Генерирует событие OnStopLongOperation
        /// </summary>
        protected void RaiseStopLongOperation()
        {
            if (this.OnStopLongOperation != null)
            {
                this.OnStopLongOperation(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Обработчик начала долгой операции на сервере
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргументы события</param>
        private void server_OnStartLongOperation(object sender, EventArgs e)
        {
            // The watchdog is armed before subscribers hear of the start, so a slow subscriber
            // still falls inside the 30-second window.
            this.StartTimerForLongOperation();
            this.RaiseStartLongOperation();
        }

        /// <summary>
        /// Генерирует событие OnStartLongOperation
        /// </summary>
        protected void RaiseStartLongOperation()
        {
            if (this.OnStartLongOperation != null)
            {
                this.OnStartLongOperation(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Таймер для мониторинга долгих операций
        /// </summary>
        private Timer timerForLongOperationMonitoring;

        /// <summary>
        /// Запускает таймер мониторинга долгих операций
        /// </summary>
        /// <remarks>Если таймер не создан, то создание и запуск</remarks>
        protected void StartTimerForLongOperation()
        {
            // The lock covers lazy creation and restart. The timer is a Windows Forms timer, so
            // its Tick runs on the UI thread that owns the message loop.
            lock (this.syncLongOperation)
            {
                if (this.timerForLongOperationMonitoring == null)
                {
                    this.timerForLongOperationMonitoring = new Timer();
                    // 30000 ms gives a 30-second limit for a long operation before it counts as
                    // not completed.
                    this.timerForLongOperationMonitoring.Interval = 30000;
                    this.timerForLongOperationMonitoring.Tick += new System.EventHandler(timerForLongOperationMonitoring_Tick);
                }

                // Disabling and then enabling again restarts the countdown. If a second start
                // arrives while one is pending, the 30 seconds are counted again from that moment.
                this.timerForLongOperationMonitoring.Enabled = false;
                this.timerForLongOperationMonitoring.Enabled = true;
            }
        }

        /// <summary>
        /// Возникает когда долгая операция не завершилась в течении определенного времени
        /// </summary>
        public event System.EventHandler OnLongOperationNotComplited;

        /// <summary>
        /// Обработчик таймера мониторинга долгих операций
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргументы события</param>
        private void timerForLongOperationMonitoring_Tick(object sender, EventArgs e)
        {
            lock (this.syncLongOperation)
            {
                // The timer fires only once per start. Subscribers get a stop first and then the
                // not-completed notice, so a busy indicator is cleared before the error is shown.
                timerForLongOperationMonitoring.Enabled = false;
                if (this.OnStopLongOperation != null)
                {
                    this.OnStopLongOperation(this, System.EventArgs.Empty);
                }

                if (this.OnLongOperationNotComplited != null)
                {
                    this.OnLongOperationNotComplited(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Останавливает таймер мониторинга долгих операций
        /// </summary>
        protected void StopTimerForLongOperation()
        {
            // Stopping before any start does nothing because the timer is created lazily.
            lock (this.syncLongOperation)
            {
                if (this.timerForLongOperationMonitoring != null)
                {
                    this.timerForLongOperationMonitoring.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Интервал мониторинга клиентского терминала. Стандартное значение: 10 сек
        /// </summary>
        int monitoringIntervalSec = 10;

        /// <summary>
        /// Интервал мониторинга клиентского терминала в секундах. Стандартное значение: 10 сек
        /// </summary>
        protected virtual int MonitoringIntervalSec
        {
            get { return this.monitoringIntervalSec; }
        }

        /// <summary>
        /// Метод вызываемый периодически для мониторинга клиентского приложения.
        /// </summary>
        /// <remarks>
        /// Переопределите этот метод, чтобы обновлять данные на экране
        /// </remarks>
        protected virtual void Monitor()
        {
        }

        /// <summary>
        /// Таймер мониторинга клиентского терминала 
        /// </summary>
        private Timer timerTerminalMonitoring;

        /// <summary>
        /// Запускает мониторирование приложения
        /// </summary>
        protected void InitTerminalMonitoring()
        {
            // A second call replaces the old timer instead of adding another one. Without this,
            // Monitor would run once per timer.
            if (this.timerTerminalMonitoring != null)
            {
                this.timerTerminalMonitoring.Dispose();
                this.timerTerminalMonitoring = null;
            }

            this.timerTerminalMonitoring = new Timer();
            // The property is in seconds; with the default of 10, the interval is 10 * 1000 =
            // 10000 ms. A value of 0 or less makes the assignment throw.
            this.timerTerminalMonitoring.Interval = this.MonitoringIntervalSec * 1000;
            this.timerTerminalMonitoring.Tick += new System.EventHandler(timerTerminalMonitoring_Tick);
            this.timerTerminalMonitoring.Enabled = true;
        }

        /// <summary>
        /// Останавливает мониторирование приложения
        /// </summary>
        protected void StopTerminalMonitoring()
        {
            if (this.timerTerminalMonitoring != null)
            {
                this.timerTerminalMonitoring.Dispose();
                this.timerTerminalMonitoring = null;
            }
        }

        /// <summary>
        /// Обработчик таймера мониторинга клиентского терминала
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргументы события</param>
        private void timerTerminalMonitoring_Tick(object sender, EventArgs e)
        {
            // The timer is paused while Monitor runs so that ticks cannot pile up or re-enter when
            // Monitor pumps messages or runs longer than the interval.
            timerTerminalMonitoring.Enabled = false;

            try
            {
                this.Monitor();
            }
            catch (Exception ex)
            {
                // Exceptions from Monitor are reported and swallowed so that one failure does not
                // stop the periodic refresh.
                ClientExceptionUtils.Process("Ошибка при вызове Monitor()", ex);
            }
            finally
            {
                // Re-enabling in finally keeps monitoring alive after an error. It assumes
                // StopTerminalMonitoring was not called from inside Monitor, since that sets this
                // field to null.
                timerTerminalMonitoring.Enabled = true;
            }
        }


        public event ExceptionEventHandler OnSendCommandError;

        public event ExceptionEventHandler OnReciveCommandError;

        /// <summary>
        /// Вызывает событиe OnSendCommandError
        /// </summary>
        /// <param name="ex">Информация об исключении</param>
        protected virtual void Server_OnSendCommandError(Exception ex)
        {
            if (this.OnSendCommandError != null)
            {
                this.OnSendCommandError(ex);
            }
        }

        /// <summary>
        /// Вызывает событиe OnReciveCommandError
        /// </summary>
        /// <param name="ex">Информация об исключении</param>
        protected virtual void Server_OnReciveCommandError(Exception ex)
        {
            if (this.OnReciveCommandError != null)
            {
                this.OnReciveCommandError(ex);
            }
        }

        protected ServerRepresenter Server { get; set; }

        /// <summary>
        /// Возникает когда на клиентском терминале произошло какое-либо событие.
        /// События генерируются тогда когда невозникает ошибки, но нельзя определить точно что 
        /// следует делать.
        /// </summary>
        public event ClientControllerEventHandler OnClientEvent;

        /// <summary>
        /// Возникает при начале операции на сервере. Долгой желательно.
        /// </summary>
        public event StartLongOperationEventHandler OnServerOperationStart;

        /// <summary>
        /// Вызывает событие OnServerOperationStart.
        /// </summary>
        /// <param name="operationName">Имя операции</param>
        /// <param name="operationDescription">Подробное описание операции</param>
        private void RaiseServerOperationStartEvent(string operationName, string operationDescription)
        {
            if (this.OnServerOperationStart != null)
            {
                this.OnServerOperationStart(operationName, operationDescription);
            }
        }

        /// <summary>
        /// Возникает при завершении операции на сервере. Долгой желательно.
        /// </summary>
        public event System.EventHandler OnServerOperationComplited;

        /// <summary>
        /// Вызывает событие OnServerOperationComplited
        /// </summary>
        private void RaiseServerOperationComplitedEvent()
        {
            if (this.OnServerOperationComplited != null)
            {
                // The sender is null here, unlike the other events, which pass this controller.
                this.OnServerOperationComplited(null, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Вызывает событие OnClientEvent
        /// </summary>
        /// <param name="eventInfo">Информация о событии</param>
        protected void RaiseOnClientEvent(ClientControllerEvent eventInfo)
        {
            if (this.OnClientEvent != null)
            {
                this.OnClientEvent(eventInfo);
            }
        }

        /// <summary>
        /// Вызывается при сохрании опций клиентского приложения в случае какой-либо ошибки при их сохранении. 
        /// Переопределите для корректного устранения ошибки
        /// </summary>
        public virtual void ResetOptions()
        {
        }

        /// <summary>
        /// Параметры клиентского терминала
        /// </summary>
        public GlobalTypesWM.Options.TerminalOptions Options{ get; protected set; }

        /// <summary>
        /// Возвращает статус подключения к серверу
        /// </summary>
        public bool IsConnectedToServer
        {
            get
            {
                // Returns false rather than throwing after Dispose has cleared Server.
                return this.Server != null && this.Server.IsConnected;
            }
        }

        /// <summary>
        /// Возникает при необходимости отобразить информационную или предупреждающую информацию
        /// </summary>
        public event OnShowMessageDelegate OnShowMessage;

        /// <summary>
        ///  Отображает предупреждения
        /// </summary>
        /// <param name="message">Отображаемое сообщение</param>
        protected void RaiseShowWarning(string message)
        {
            this.RaiseShowMessage(Constants.Strings.Warning, message);
        }

        /// <summary>
        /// Отображает информационное или предупреждающее сообщеине
        /// </summary>
        /// <param name="caption">Заголовок сообщения</param>
        /// <param name="message">Отображаемое сообщение</param>
        protected void RaiseShowMessage(string caption, string message)
        {
            if (this.OnShowMessage != null)
            {
                this.OnShowMessage(caption, message);
            }
        }

        /// <summary>
        /// Возникает при необходимости закрытия клиентского приложения
        /// </summary>
        public event System.EventHandler OnCloseApp;

        /// <summary>
        /// Запускает событие закрытия клиентского приложения
        /// </summary>
        protected void RaiseOnCloseAppEvent()
        {
            if (this.OnCloseApp != null)
            {
                this.OnCloseApp(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Закрывает обертку
        /// </summary>
        public void CloseApp()
        {
            this.RaiseOnCloseAppEvent();
        }

        /// <summary>
        /// Удаляет данные клиентского контроллера
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                // The handlers are detached and the reference is cleared. The server object itself
                // is not disposed or disconnected here.
                if (this.Server != null)
                {
                    this.Server.OnReciveCommandError -= new ExceptionEventHandler(this.Server_OnReciveCommandError);
                    this.Server.OnSendCommandError -= new ExceptionEventHandler(this.Server_OnSendCommandError);
                    this.Server.OnStartLongOperation -= new System.EventHandler(this.server_OnStartLongOperation);
                    this.Server.OnStopLongOperation -= new System.EventHandler(this.server_OnStopLongOperation);
                    this.Server = null;
                }

                // Only the monitoring timer is released; the long-operation timer is left as it
                // is.
                if (this.timerTerminalMonitoring != null)
                {
                    this.timerTerminalMonitoring.Dispose();
                    this.timerTerminalMonitoring = null;
                }
            }
            catch (Exception ex)
            {
                GlobalTypesWM.ExceptionUtils.Process("Ошибка при уничтожении клиентского контроллера", ex);
            }
        }
    }
}
