/*
 * Runs a TCP client for a server. ExecCommand connects, sends or disconnects, and framed packets
 * from the server are assembled byte by byte and raised upward as events. Connecting first brings
 * up the device's network link through native Connection Manager calls. It then resolves the host,
 * starts an asynchronous connect and waits on connectDone, which ConnectCallback or
 * DisconnectForce signals. Once connected, one receive loop re-issues BeginReceive after each
 * chunk, and a one-shot timer drops the connection if no packet marker arrives in time. syncObj
 * serializes connect, send and disconnect, and syncBuildPacket guards packet assembly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Communications.Sockets.Packets;
using GlobalTypes;
using GlobalTypes.Diagnostics;
using GlobalTypesWM;

namespace CommunicationsWM.Sockets
{
    public class ServerRepresenterForSocket : ServerRepresenter
    {
        /// <summary>
        /// Bundles server and port into the single state object that ThreadPool.QueueUserWorkItem
        /// passes to DoConnectFromThreadPool.
        /// </summary>
        private class ConnectParams
        {
            public ConnectParams(String server, Int32 port)
            {
                Server = server;
                Port = port;
            }

            public String Server { get; private set; }
            public Int32 Port { get; private set; }
        }

        //Для подключения используем таймаут, чтобы, например, не ждать бесконечно при отсутствии сети
        private const Int32 CONNECT_WAIT_TIMEOUT = 60000;
        /// <summary>
        /// Taken by ExecCommand's branches, DoConnect, Send and Dispose; the receive callbacks, the
        /// watchdog timer and DisconnectForce change the connection state without it.
        /// </summary>
        private readonly Object syncObj = new Object();
        /// <summary>
        /// Set true only by ConnectCallback after EndConnect on a connected socket; cleared by
        /// Disconnect, ProcessSocketException and the watchdog timer.
        /// </summary>
        private Boolean isConnected;
        /// <summary>
        /// Current socket: DoConnect replaces it on each attempt, and Disconnect or the watchdog
        /// timer set it to null, which makes Send do nothing.
        /// </summary>
        private Socket client;
        /// <summary>
        /// Set by Init whether or not its wait succeeded, so DoConnect runs Init only on its first
        /// pass.
        /// </summary>
        public Boolean isInit;
        /// <summary>
        /// Reset by DoConnect before BeginConnect and set by ConnectCallback (on success or
        /// failure) or by DisconnectForce; DoConnect waits on it for at most CONNECT_WAIT_TIMEOUT.
        /// </summary>
        private readonly ManualResetEvent connectDone = new ManualResetEvent(false);
        private readonly ManualResetEvent receiveDone = new ManualResetEvent(false);
        /// <summary>
        /// Static, so connection errors from every instance feed the same analyzer; DoConnect
        /// replaces it with a new instance each time its IsStopError reports true.
        /// </summary>
        private static LogErrorFrequencyAnilizator socketCopnnectionErrorFrequencyAnilizator = new LogErrorFrequencyAnilizator();

        //Таймер для отслеживания долгого отсутствия данных в сокете, после того как произошла инициализация подключения
        private Timer timerRecivePacketFromServerCheck;

        //Процессинг пакета с сервера
        private Boolean isReadPacket;
        /// <summary>
        /// Packet assembly state: needPacketLength holds until the length field is complete,
        /// currentPacketByte counts the bytes of the open packet, packetLength is its declared
        /// total including the header, and isPacketWithInt32Length selects a 4-byte rather than a
        /// 2-byte length field.
        /// </summary>
        private Boolean needPacketLength;
        private Int32 currentPacketByte;
        private Int32 packetLength;
        private readonly List<Byte> packetData = new List<Byte>();
        private Boolean isPacketWithInt32Length;


        /// <summary>
        /// Static table from URL string to native connection handle, so a network connection set up
        /// by one instance is seen, reused and released by all of them.
        /// </summary>
        private static Hashtable ht = new Hashtable();
        /// <summary>
        /// Taken by AddRecivedByte around all of its reads and writes of the packet assembly
        /// fields.
        /// </summary>
        private readonly object syncBuildPacket = new object();

        //Флаг принудительного отключения
        private Boolean isDisconnecting;

        /// <summary>
        /// Releases every entry in the static connection table when the object is finalized.
        /// </summary>
        ~ServerRepresenterForSocket()
        {
            ReleaseAll();
        }

   

        /// <summary>
        /// Reads client once into a local so that Disconnect nulling the field can't cause a null
        /// reference between the check and Shutdown. It only shuts the socket down in both
        /// directions after the base class's own close; closing it and clearing client are left to
        /// Disconnect.
        /// </summary>
        public override void CloseConnectionInternal()
        {
            base.CloseConnectionInternal();
            var socket = client;
            if (IsConnected && socket != null && socket.Connected)
            {
                socket.Shutdown(SocketShutdown.Both);
            }
        }

        /// <summary>
        /// Dispatches on the command's runtime type. Each handled branch returns, so only an
        /// unrecognized type reaches the final error event. Any exception is logged and becomes a
        /// CommandFromServer_Error event instead of propagating.
        /// </summary>
        public override void ExecCommand(CommandForServer commandForServer)
        {
            try
            {
                // A connect request only queues work on the thread pool and returns at once; it is
                // ignored while already connected or connecting.
                if (commandForServer is CommandForServerSocket_Connect)
                {
                    lock (syncObj)
                    {
                        if (!IsConnected && !IsConnecting)
                        {
                            var c = (CommandForServerSocket_Connect)commandForServer;
                            DoConnectAsync(c.Server, c.Port);
                        }
                        return;
                    }
                }
                if (commandForServer is CommandForServerSocket_SendData)
                {
                    try
                    {
                        lock (syncObj)
                        {
                            var c = (CommandForServerSocket_SendData)commandForServer;
                            // The long-operation notice starts for every send except the silent
                            // subtype; AddRecivedByte stops it when a complete packet arrives.
                            if (!(commandForServer is CommandForServerSocket_SendDataSilent))
                                RaiseStartLongOperation();
                            Send(c.Data);
                            // Reports true whenever a socket existed; BeginSend is asynchronous,
                            // so true means the send was started, not that the bytes were
                            // delivered.
                            if (commandForServer is ICommandResultCallBack)
                                ((ICommandResultCallBack)commandForServer).ExecuteResult(client != null);
                        }
                        return;
                    }
                    catch
                    {
                        // The callback still gets false before the exception is rethrown to the
                        // outer handler, which turns it into an error event.
                        if (commandForServer is ICommandResultCallBack)
                            ((ICommandResultCallBack)commandForServer).ExecuteResult(false);
                        throw;
                    }
                }

                if (commandForServer is CommandForServer_Disconnect)
                {
                    //Принудительно разрываем соединение (нормально, цикл приёма и передачи закончим, когда socket вернёт ошибку)
                    //заблочим потоки 
                    lock (syncObj)
                    {
                        Disconnect();
                        NormalDisconnectFromServer();
                    }
                    return;
                }

                // The command's ToString text is appended to the message.
                RaiseOnServerEvent(new CommandFromServer_Error("Данная команда для сервера не поддерживается: " + commandForServer));
            }
            catch (Exception ex)
            {
                ExceptionUtils.Process("Ошибка при обработке команды для сервера", ex);
                RaiseOnServerEvent(new CommandFromServer_Error("Ошибка при обработке команды для сервера", ex));
            }
        }

        /// <summary>
        ///     Запустить асинхронное подключения через thread pool
        /// </summary>
        public void DoConnectAsync(String server, Int32 port)
        {
            // Returns before the connection exists; the outcome arrives later as a
            // CommandFromServerSocket_ConnectionSuccess event from ConnectCallback, or through the
            // error handlers.
            ThreadPool.QueueUserWorkItem(DoConnectFromThreadPool, new ConnectParams(server, port));
        }

        private void DoConnectFromThreadPool(Object state)
        {
            try
            {
                // Checked again because the state may have changed between queuing and this worker
                // running; DoConnect repeats the check under syncObj.
                if (IsConnected || IsConnecting)
                    return;

                var cp = (ConnectParams)state;
                DoConnect(cp.Server, cp.Port);
            }
            catch (Exception ex)
            {
                // Exceptions that escape DoConnect, such as the one the default
                // ProcessInitConnectionFail throws, are logged here instead of leaving the worker
                // thread.
                ExceptionUtils.Process("Ошибка при подключении из рабочего потока", ex);
            }
        }

        /// <summary>
        /// True while DoConnect is between starting an attempt and its finally block; ExecCommand,
        /// DoConnectFromThreadPool and DoConnect all refuse a second attempt while it is set.
        /// </summary>
        private Boolean IsConnecting { get; set; }

        private void Init()
        {
            try
            {
                // Wraps the native ready-event handle in a ManualResetEvent only to wait on it,
                // then closes the handle. The wait has no timeout, so Init blocks until the
                // Connection Manager signals that it is ready.
                var connectionStarted = new ManualResetEvent(false) { Handle = ConnMgrApiReadyEvent() };
                connectionStarted.WaitOne();
                CloseHandle(connectionStarted.Handle);
            }
            catch (Exception ex) when (ex is MissingMethodException || ex is TypeLoadException)
            {
                // A missing native library or entry point is only logged, and connecting goes on
                // without the wait.
                ExceptionUtils.Process("Недоступна система инициализации подключения к сети", ex);
            }
            // Set after either outcome, so DoConnect doesn't retry the wait.
            isInit = true;

        }
        /// <summary>
        ///     Подключение к серверу
        /// </summary>
        /// <param name="server"> IP адрес сервера </param>
        /// <param name="port"> Порт сервера </param>
        public Boolean DoConnect(String server, Int32 port)
        {
            //Проверка аргументов
            TestParams.ArgNotEmpty(server);
            // Port numbers above 65535 pass this check but make the IPEndPoint constructor throw
            // inside the try below, which ends in a false return.
            TestParams.ArgTrue(port >= 0);

            lock (syncObj)
            {
                // Init runs inside the lock, so concurrent callers wait with it until the
                // Connection Manager is ready.
                if (!isInit)
                {
                    Init();
                }
                //Если подключено, то ни какого делать не нужно
                if (IsConnected || IsConnecting)
                    return true;

                // ReleaseAll empties the static table first, so Setup always asks the native layer
                // for a new connection instead of reusing a cached handle.
                try
                {
                    //Отключаем все подключения, чтобы можно было установить новое
                    ReleaseAll();

                    //Подключаем GPRS
                    if (Setup())
                    {
                        // Clearing isDisconnecting makes errors on the new socket reportable
                        // again.
                        IsConnecting = true;
                        try
                        {
                            isDisconnecting = false;
                            isConnected = false;

                            //Сброс событий
                            connectDone.Reset();

                            //Адрес
                            IPAddress ipAddress;
                            try
                            {
                                ipAddress = IPAddress.Parse(server.Trim());
                            }
                            catch (FormatException)
                            {
                                //Запросим DNS сервер
                                ipAddress = new IPAddress(Dns.GetHostEntry(server.Trim()).AddressList[0].GetAddressBytes());
                            }
                            var remoteEP = new IPEndPoint(ipAddress, port);

                            //Создаём сокет
                            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                            //Подключаемся
                            client.BeginConnect(remoteEP, ConnectCallback, client);

                            //Ждём подключения за таймаут (все блокирующие операции обязательно делать с таймаутом)
                            if (!connectDone.WaitOne(CONNECT_WAIT_TIMEOUT, false))
                            {
                                // A timeout is thrown into the catch below and handled like any
                                // other connect failure.
                                throw new Exception(String.Format("Не удалось подключиться к серверу за указанное время ({0}мс)", CONNECT_WAIT_TIMEOUT));
                            }

                            // connectDone is also set when ConnectCallback fails or
                            // DisconnectForce runs, so the flag, not the wake-up, tells whether
                            // the socket connected.
                            if (!isConnected)
                                return false;

                            //Запускаем таймер для отслеживания долгого отсутствтия пакетов с сервера
                            if (timerRecivePacketFromServerCheck != null) timerRecivePacketFromServerCheck.Dispose();
                            // One-shot watchdog, due after CONNECT_WAIT_TIMEOUT with no period:
                            // the first packet marker from the server disposes it, and otherwise
                            // its callback drops the connection.
                            timerRecivePacketFromServerCheck = new Timer(timerRecivePacketFromServerCheck_Callback, null, CONNECT_WAIT_TIMEOUT, Timeout.Infinite);
                        }
                        finally
                        {
                            // Cleared in finally so a timeout, a DNS failure or a false return
                            // can't leave IsConnecting stuck at true.
                            IsConnecting = false;
                        }
                        // The receive loop starts only after a successful connect, once
                        // IsConnecting is already false.
                        Receive(client);
                        return true;
                    }
                    // Reached when Setup couldn't bring up the network connection; the catch below
                    // turns it into a false return.
                    throw new Exception("Невозможно открыть соединение");
                }
                catch (Exception ex)
                {
                    ExceptionUtils.Process("Ошибка при подключении", ex);
                    // Every failure is logged. When the analyzer's IsStopError reports true, the
                    // analyzer is replaced and ProcessInitConnectionFail runs. Its default throws,
                    // so that exception leaves DoConnect instead of the false return.
                    if (socketCopnnectionErrorFrequencyAnilizator.IsStopError())
                    {
                        socketCopnnectionErrorFrequencyAnilizator = new LogErrorFrequencyAnilizator();
                        ProcessInitConnectionFail();
                    }
                    else
                    {
                        ProcessSocketException(ex);
                    }

                    return false;
                }
            }
        }

        /// <summary>
        ///     Вызывается если от сервера нет никаких данных в течении заданного периода времени
        /// </summary>
        private void timerRecivePacketFromServerCheck_Callback(Object state)
        {
            // Runs on a timer thread without syncObj. It closes and clears the socket, clears both
            // connection flags, reports a timeout through ProcessSocketException, then disposes
            // the timer that fired.
            try
            {
                if (client != null)
                {
                    client.Close();
                    client = null;
                }
                isConnected = false;
                IsConnecting = false;
                ProcessSocketException(new Exception(String.Format("Инициализировать подключение не удалось за указанное время: {0}мс", CONNECT_WAIT_TIMEOUT)));
                if (timerRecivePacketFromServerCheck != null)
                    timerRecivePacketFromServerCheck.Dispose();
            }
            catch (Exception ex)
            {
                GlobalTypesWM.Diagnostics.l.Logger.Write(String.Format("Ошибка в мониторинге долгого отсутствия пакетов с сервера: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Called when a packet marker arrives; disposing the timer before it fires cancels the
        /// watchdog for the rest of this connection.
        /// </summary>
        private void ResetTimerRecivePacketFromServerCheck()
        {
            if (timerRecivePacketFromServerCheck != null)
            {
                timerRecivePacketFromServerCheck.Dispose();
                timerRecivePacketFromServerCheck = null;
            }
        }

        /// <summary>
        ///     Подключение на уровне сокета
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                try
                {
                    var connectingSocket = (Socket)ar.AsyncState;

                    // EndConnect is called only if the socket reports Connected; otherwise the
                    // attempt is reported through ProcessSocketException with isConnected left
                    // false.
                    if (connectingSocket.Connected)
                    {
                        connectingSocket.EndConnect(ar);
                        isConnected = true;
                        RaiseOnServerEvent(new CommandFromServerSocket_ConnectionSuccess());
                    }
                    else
                        throw new Exception("Подключиться не удалось");
                }
                finally
                {
                    // Set in finally so DoConnect wakes at once on success or failure instead of
                    // waiting out CONNECT_WAIT_TIMEOUT.
                    connectDone.Set();
                }
            }
            catch (Exception ex)
            {
                ProcessSocketException(ex);
            }
        }

        /// <summary>
        /// Starts the receive loop with a fresh StateObject whose 1024-byte buffer is reused for
        /// every chunk; ReceiveCallback keeps the loop going from there.
        /// </summary>
        private void Receive(Socket client)
        {
            try
            {
                // Create the state object.
                StateObject state = new StateObject();
                state.workSocket = client;

                // Begin receiving the data from the remote device.
                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, ReceiveCallback, state);
            }
            catch (Exception ex)
            {
                //Если отключились специально, то не нужно вызывать исключение, все равно
                //приём закончен
                if (!isDisconnecting)
                {
                    // A failure to start receiving closes the connection and is reported, unless a
                    // disconnect was already requested.
                    Disconnect();
                    ProcessReciveSocketException(ex);
                }
            }
        }

        /// <summary>
        /// A zero-byte read means the peer closed the connection.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the state object and the client socket 
                // from the asynchronous state object.
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;

                // Read data from the remote device.
                int bytesRead = client.EndReceive(ar);
                // The next BeginReceive is issued in finally, so an exception while handling these
                // bytes doesn't end reception.
                if (bytesRead > 0)
                {
                    //Что то с сокета пришло
                    try
                    {
                        // Bytes go through one at a time because a chunk may hold part of a
                        // packet, one packet or several, and the assembly state carries over
                        // between chunks. For example, a 7-byte packet split 4 + 3 is raised while
                        // the second chunk is processed.
                        for (int i = 0; i < bytesRead; i++)
                        {
                            AddRecivedByte(state.buffer[i]);
                        }
                    }
                    finally
                    {
                        //Получаем остальные данные
                        client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, ReceiveCallback, state);
                    }
                }
                else
                {
                    // receiveDone is signaled, and the throw sends the close through the same
                    // catch as a socket error.
                    receiveDone.Set();
                    // The server closed the connection: handled as a failed receive below.
                    throw new Exception("Сервер закрыл соединение");
                }
            }
            catch (Exception ex)
            {
                // The receive of a socket already replaced by a new connection (a reconnect while
                // connected) ends here too; it must not reset or close the new one.
                if (((StateObject)ar.AsyncState).workSocket != client)
                    return;
                // A half-assembled packet is dropped so later bytes start a new packet cleanly.
                ResetReadPacketInfo();

                //Если отключились специально, то не нужно вызывать исключение, все равно приём закончен
                if (!isDisconnecting)
                {
                    Disconnect();
                    ProcessReciveSocketException(ex);
                }
            }
        }

        /// <summary>
        /// Returns assembly to waiting for a packet marker and discards any bytes gathered so far.
        /// </summary>
        private void ResetReadPacketInfo()
        {
            isReadPacket = false;
            needPacketLength = false;
            packetLength = 0;
            currentPacketByte = 0;
            packetData.Clear();
            isPacketWithInt32Length = false;
        }

        /// <summary>
        /// Byte-level state machine. Outside a packet it waits for marker 42 or 43. Inside a packet
        /// it collects bytes, decodes the length once the length field is complete, and raises the
        /// packet when the declared length is reached. For example, with marker 42 the length is
        /// read at byte 3, and a declared length of 7 raises all 7 bytes, header included, on byte
        /// 7.
        /// </summary>
        private void AddRecivedByte(Byte recivedByte)
        {
            //В одном потоке делаем
            lock (syncBuildPacket)
            {
                // While no packet is open, any byte other than 42 or 43 is dropped.
                if (isReadPacket)
                {
                    try
                    {
                        packetData.Add(recivedByte);

                        currentPacketByte++;
                        //Определяем длину пакета
                        if (needPacketLength)
                        {
                            // The length field is complete after byte 3 for a 2-byte length
                            // (marker + 2) or after byte 5 for a 4-byte one (marker + 4); it is
                            // decoded from offset 1 of the bytes read so far.
                            if (isPacketWithInt32Length ? currentPacketByte == 5 : currentPacketByte == 3)
                            {
                                needPacketLength = false;
                                packetLength = isPacketWithInt32Length ? BinUtils.GetInt32(packetData.ToArray(), 1) : BinUtils.GetInt16(packetData.ToArray(), 1);

                                //Длина пакета не может быть меньше уже прочитанного заголовка
                                if (packetLength < currentPacketByte)
                                {
                                    throw new Exception(String.Format("Неверная длина пакета: {0}", packetLength));
                                }
                            }
                        }
                        //Конец пакета?
                        if (currentPacketByte == packetLength)
                        {
                            //Определяем тип пакета, парсим его и отсылаем вверх
                            isReadPacket = false;
                            needPacketLength = false;
                            packetLength = 0;
                            currentPacketByte = 0;

                            try
                            {
                                // The wait ends before the answer is handed on: a dialog the answer opens
                                // would otherwise disable the waiting notice, and a disabled form can't close.
                                RaiseStopLongOperation();
                                //Отсылаем пакет вверх по цепочке
                                RaiseOnServerEvent(new CommandFromServerSocket_OnRecivedData(packetData.ToArray()));
                            }
                            finally
                            {
                                // The event already got its own copy through ToArray, so the
                                // buffer is cleared whether or not a handler threw.
                                packetData.Clear();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure, from a bad length or a throwing handler, is logged and
                        // drops the open packet; the next marker byte starts over.
                        ExceptionUtils.Process("Ошибка при обработке прочитанных из сокета данных", ex);

                        //Сбрасываем инфу о прочитанном пакете
                        ResetReadPacketInfo();
                    }
                }
                else
                {
                    //Первый байт пакета определяет его тип
                    if (recivedByte == 42 || recivedByte == 43)
                    {
                        //Если 42 - то длина 2 байта, если 43 - 4
                        isPacketWithInt32Length = (recivedByte == 43);

                        //Нужно сбросить таймер, т.к. получили первый байт пакета
                        ResetTimerRecivePacketFromServerCheck();
                        // packetLength starts at 1, below currentPacketByte from the next byte on,
                        // so the end-of-packet check can't fire before the real length is read.
                        packetData.Clear();
                        isReadPacket = true;
                        needPacketLength = true;
                        packetData.Add(recivedByte);
                        packetLength = 1;
                        currentPacketByte = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Clears isConnected before calling ConnectionFailed, so overrides already see the
        /// connection as down.
        /// </summary>
        private void ProcessSocketException(Exception e)
        {
            //Сбрасываем флаг подключения
            isConnected = false;
            ConnectionFailed(e);
        }

        ///<summary>
        ///событие на ошибку при подключении
        ///</summary>
        protected virtual void ConnectionFailed(Exception ex)
        {
            // The default only logs the exception and clears the flag again.
            ExceptionUtils.Process("Ошибка подключения к серверу", ex);
            isConnected = false;
        }

        /// <summary>
        /// Wakes a DoConnect blocked on connectDone so it stops waiting, then closes the socket. It
        /// takes no lock, since DoConnect holds syncObj during that wait.
        /// </summary>
        public void DisconnectForce()
        {
            try
            {
                //сбросим, чтобы дать подключению закрыть поток
                connectDone.Set();
                Disconnect();
            }
            catch (Exception ex)
            {
                ExceptionUtils.Process("DisconnectForce. Ошибка при принудительном отключении от сервера", ex);
            }

        }
        ///<summary>
        ///Отключиться
        ///</summary>
        protected void Disconnect()
        {
            try
            {
                try
                {
                    // Set first so that receive and send callbacks failing because of this close
                    // don't report errors; only DoConnect clears it again.
                    isDisconnecting = true;
                    if (client != null)
                    {
                        try
                        {
                            if (client.Connected)
                            {
                                client.Shutdown(SocketShutdown.Both);
                            }
                        }
                        finally
                        {
                            // Close and null happen in finally, so a failing Shutdown still
                            // releases the socket and makes Send skip it.
                            client.Close();
                            client = null;
                            isConnected = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionUtils.Process("Ошибка при отключении от сервера", ex);
                }
            }
            finally
            {
                // isConnected ends false even when closing threw.
                isConnected = false;
            }
        }

        /// <summary>
        /// Under syncObj it closes the socket, releases the static network connections, then lets
        /// the base class dispose.
        /// </summary>
        public override void Dispose()
        {
            lock (syncObj)
            {
                Disconnect();
                ReleaseAll();
                base.Dispose();
            }
        }

        /// <summary>
        /// Starts an asynchronous send of the whole array and returns at once; with no socket it
        /// does nothing, and SendCallback handles completion.
        /// </summary>
        protected void Send(Byte[] byteData)
        {
            lock (syncObj)
            {
                if (client != null)
                {
                    client.BeginSend(byteData, 0, byteData.Length, 0, SendCallback, client);
                }
            }
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                Socket sendingSocket = (Socket)ar.AsyncState;

                int bytesSent = sendingSocket.EndSend(ar);
            }
            catch (Exception ex)
            {
                // Send errors are reported only when they aren't caused by a requested disconnect.
                if (!isDisconnecting)
                {
                    ProcessSendSocketException(ex);
                }
            }
        }

        /// <summary>
        /// The setter writes only on a change and never touches the socket.
        /// </summary>
        public override Boolean IsConnected
        {
            get { return isConnected; }
            set
            {
                if (isConnected != value)
                {
                    isConnected = value;
                }
            }
        }

        #region Setup GPRS

        /// <summary>
        /// Called by DoConnect when the error analyzer asks to stop; the default throws, so the
        /// exception reaches DoConnect's caller.
        /// </summary>
        protected virtual void ProcessInitConnectionFail()
        {
            throw new Exception("Не можем инициализировать подключение. Убедитесь, что сеть доступна.");
        }

        /// <summary>
        /// Brings up the device's network connection. A missing native entry point
        /// (MissingMethodException or TypeLoadException) counts as success: silently on OS major
        /// version 5 or lower, and after logging on later versions. In both cases connecting goes
        /// ahead without the Connection Manager.
        /// </summary>
        private static Boolean Setup()
        {
            try
            {
                if (PlatformUtils.GetOSVersion().Major <= 5)
                {
                    try
                    {
                        return Setup("http://www.connection-check.example");
                    }
                    catch (Exception ex) when (ex is MissingMethodException || ex is TypeLoadException)
                    {
                        return true;
                    }
                }
                else
                {
                    return Setup("http://www.connection-check.example");
                }
            }
            catch (Exception ex) when (ex is MissingMethodException || ex is TypeLoadException)
            {
                ExceptionUtils.Process("Ошибка при инициализации подключения к сети.", ex);
                return true;
            }
        }

        /// <summary>
        /// Returns true at once if ht already holds a handle for this URL. Otherwise it maps the
        /// URL to a destination network, requests a connection synchronously for up to
        /// CONNECT_WAIT_TIMEOUT, and stores the handle under the URL.
        /// </summary>
        private static Boolean Setup(String urlStr)
        {
            ConnectionInfo connectionInfo;
            connectionInfo = new ConnectionInfo();

            IntPtr hConnection = IntPtr.Zero;
            UInt32 dwPriority;
            UInt32 status = 0;
            Int32 hResult;

            if (ht[urlStr] != null)
            {
                return true;
            }

            // ConnMgrMapURL fills guidDestNet with the network that serves the URL; any result
            // other than S_OK ends setup with false.
            hResult = ConnMgrMapURL(urlStr, ref connectionInfo.guidDestNet, IntPtr.Zero);
            if (hResult != S_OK)
            {
                return false;
            }

            // Specify connection parameters.
            connectionInfo.cbSize = (UInt32)Marshal.SizeOf(connectionInfo);
            // dwParams marks guidDestNet as the only parameter filled in; cbSize comes from the
            // struct's marshaled size.
            connectionInfo.dwParams = CONNMGR_PARAM_GUIDDESTNET;
            connectionInfo.dwFlags = CONNMGR_FLAG_PROXY_HTTP;
            dwPriority = CONNMGR_PRIORITY_USERINTERACTIVE;
            connectionInfo.dwPriority = dwPriority;
            connectionInfo.bExclusive = 0;
            connectionInfo.bDisabled = 0;
            connectionInfo.hWnd = IntPtr.Zero;
            connectionInfo.uMsg = 0;
            connectionInfo.lParam = 0;

            // Blocks the calling thread, which in DoConnect holds syncObj, until the connection is
            // up, fails or the timeout passes.
            hResult = ConnMgrEstablishConnectionSync(ref connectionInfo, ref hConnection, (UInt32)CONNECT_WAIT_TIMEOUT, ref status);

            // Setup fails only when both the result code and the status report no connection;
            // either one alone counts as connected.
            if (hResult != S_OK && status != CONNMGR_STATUS_CONNECTED)
            {
                return false;
            }

            // The handle is kept until Release or ReleaseAll hands it back.
            ht[urlStr] = hConnection;
            return true;
        }

        private static Boolean Release(Uri url)
        {
            return Release(url.ToString());
        }

        private static Boolean Release(String urlStr)
        {
            return Release(urlStr, true);
        }

        /// <summary>
        /// Releases the native connection with bCache set to 1 and closes its handle. It returns
        /// true when the URL has no entry and false when the release call fails, and it removes the
        /// entry only if removeNode is true.
        /// </summary>
        private static Boolean Release(String urlStr, Boolean removeNode)
        {
            Boolean retVal = true;

            IntPtr hConnection = IntPtr.Zero;

            if (ht[urlStr] == null)
            {
                return true;
            }

            hConnection = (IntPtr)ht[urlStr];

            if (ConnMgrReleaseConnection(hConnection, 1) != S_OK)
            {

                retVal = false;
            }

            CloseHandle(hConnection);

            if (removeNode)
            {
                ht.Remove(urlStr);
            }

            return retVal;
        }

        protected static void ReleaseAll()
        {
            foreach (DictionaryEntry dictionaryEntry in ht)
            {
                // removeNode is false because removing entries from a Hashtable while enumerating
                // it throws InvalidOperationException; the table is cleared after the loop.
                Release((String)dictionaryEntry.Key, false);
            }
            ht.Clear();
        }

        /// <summary>
        /// Passed by ref to ConnMgrEstablishConnectionSync, so its field order and types make up
        /// the layout the native code reads; the last three fields stay zero here.
        /// </summary>
        public struct ConnectionInfo
        {
            public UInt32 cbSize;
            public UInt32 dwParams;
            public UInt32 dwFlags;
            public UInt32 dwPriority;
            public Int32 bExclusive;
            public Int32 bDisabled;
            public Guid guidDestNet;
            public IntPtr hWnd;
            public UInt32 uMsg;
            public UInt32 lParam;
            public UInt32 ulMaxCost;
            public UInt32 ulMinRcvBw;
            public UInt32 ulMaxConnLatency;
        }

        // Native ConnectionMgr constants  
        // Parameter to the ConnectionInfo structure.  
        private const int S_OK = 000;
        private const UInt32 CONNMGR_PARAM_GUIDDESTNET = 0x00000001;
        private const UInt32 CONNMGR_FLAG_PROXY_HTTP = 0x00000001;
        private const UInt32 CONNMGR_PRIORITY_USERINTERACTIVE = 0x00008000;
        private const UInt32 INFINITE = 0xffffffff;
        private const UInt32 CONNMGR_STATUS_CONNECTED = 0x00000010;

        [DllImport("cellcore.dll")]
        private static extern int ConnMgrMapURL(String pwszURL, ref Guid pguid, IntPtr pdwIndex);

        [DllImport("cellcore.dll")]
        private static extern int ConnMgrEstablishConnectionSync
            (ref ConnectionInfo ci, ref IntPtr phConnection, UInt32 dwTimeout, ref UInt32 pdwStatus);

        /// <summary>
        /// Returns a handle to the event that Init waits on until the Connection Manager is ready.
        /// </summary>
        [DllImport("cellcore.dll")]
        private static extern IntPtr ConnMgrApiReadyEvent();

        [DllImport("cellcore.dll")]
        private static extern int ConnMgrReleaseConnection(IntPtr hConnection, Int32 bCache);

        [DllImport("coredll.dll")]
        private static extern int CloseHandle(IntPtr hObject);

        #endregion

    }
}
