// DispatchServer: a stand-in for the taxi dispatch server, for running the terminal (005 Max.exe)
// here. The real server is not part of this project; this program speaks the terminal's TCP
// protocol as the terminal's own readers and writers define it (002 Packet/PacketUtils, 005
// JavaPacketFactory, VelsaLix/Java/Packets/*, TaxiServerRepresenter) and nothing more. It is no
// dispatch logic: the person running it (or a script) decides what the terminal is told.
//
// Start:  mono stubs/server/bin/Debug/net48/DispatchServer.exe PORT [options]
// and set the terminal's `servers` option (terminal.mto) to 127.0.0.1:PORT.
// Options:
//   --deny=REASON        answer every logon with denied (2); REASON 0..4 or Unknown, AlreadyConnected,
//                        BadLogin, BadPassword, LimitLicenses (PacketLogonResultDenied.cs)
//   --driver=N --session=N   ids in the logon answer (default 1, 1)
//   --state=S            state set after the terminal confirms a logon (5): Connected (default),
//                        Disconnected or none
//   --gps=SEC            SendGpsData on, every SEC seconds (default: off)
//   --round-type=N --round=X  RoundOrderCostType (0 Math, 1 Up, 2 Down) and RoundOrderCostValue
//                        (default 0 and 1; the terminal throws without them)
//   --cmd=CODE[|needConnect|sendToServer|phone]  an OnOrderCommandProcessingInfo entry (repeatable;
//                        flags default 0|1|0): which order commands are sent to the server
//   --margin=ID|TYPE|...|Name  a margin the driver may add by hand (repeatable): TYPE 0 fix |COST;
//                        1 time, 2 distance |flag|FirstCost|FirstVal|ForEachCost|ForEach|RoundLast|RoundCost;
//                        3 discount, 4 extra |TypeDelta|Value (PacketLogonResultSuccess, sub-packet 9)
//   --taxometer-no-gps   UseTaxometerEvenNoGPS=1 in the logon answer
//   --ping=SEC           send a ping every SEC seconds and put PingInterval=SEC in the logon answer
//   --ping-check=SEC     PingCheckInterval in the logon answer
//   --device-log         DeviceLogEnable=1 in the logon answer (else the terminal turns its log off)
//   --time-delta=MS      CurrentDomainTimeDelta in the logon answer
//   --messages=A|B|C     the standard messages list sent on request (61 -> 62); default empty
//   --update=FILE.zip    the file sent on an update request (77 -> 78, 79...)
//   --script=FILE        command lines run once, after the first logon is confirmed
// Commands, one a line on stdin or in the script (`help` prints the full syntax, Commands.cs):
//   state Connected|Disconnected|CustomSelect|CustomMessage|Indicators|OnOrder ...   (32)
//     e.g. state CustomSelect "Title" "1|First" "2|Second" -left=6,8 -text=6|Take
//          state OnOrder -id=o:7 -sub=1 -desc="Lenina 1" -cost=250
//   substate ID N (73)   message "text" (6)   info "text" (66)   update add|KEY|Text (60)
//   list / grid "Caption" items (64 / 20)   input "Caption" num|1|Count ... (19)   pricing ... (13)
//   resource (15)   table (17)   time MS (3)   notified (51)   needupdate (75)   alert on|off (25)
//   ping   close   sleep SEC   wait TYPE [SEC]   help   quit
// Options are -name=value; parts inside one word are separated by '|'; quote words with spaces.
//
// Log: every frame on stdout, "<-" from the terminal and "->" to it, type by name and each
// sub-packet as [id]=value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DispatchServer
{
    class Settings
    {
        public int Port;
        public int DenyReason = -1;
        public int Driver = 1, SessionId = 1;
        public string InitialState = "Connected";
        public int GpsInterval;
        public int RoundType;
        public double Round = 1;
        public List<int[]> OrderCommands = new List<int[]>();
        public List<string[]> Margins = new List<string[]>();
        public bool TaxometerNoGps;
        public int Ping, PingCheck;
        public bool DeviceLog;
        public long? TimeDelta;
        public List<string> Messages = new List<string>();
        public string UpdateZip, Script;
    }

    static class Program
    {
        public static Settings S = new Settings();
        static Session current;
        static readonly object logLock = new object();
        static bool scriptStarted;
        /// <summary>Tables and resources given by the table/resource commands, to answer requests (16, 14).</summary>
        public static readonly Dictionary<int, Frame> Tables = new Dictionary<int, Frame>();
        public static readonly Dictionary<string, Frame> Resources = new Dictionary<string, Frame>();

        static int Main(string[] args)
        {
            var stdout = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true };
            Console.SetOut(stdout);
            try { ParseArgs(args); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); Console.WriteLine(Commands.Usage); return 2; }

            var listener = new TcpListener(IPAddress.Loopback, S.Port);
            listener.Start();
            Log("listening on 127.0.0.1:{0}; type `help` for commands", S.Port);
            new Thread(() => AcceptLoop(listener)) { IsBackground = true }.Start();

            var stdin = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));
            string line;
            while ((line = stdin.ReadLine()) != null)
                if (!Commands.Execute(line)) return 0;
            Thread.Sleep(Timeout.Infinite); // stdin closed (started in the background): keep serving
            return 0;
        }

        static void ParseArgs(string[] args)
        {
            if (args.Length == 0 || !int.TryParse(args[0], out S.Port)) throw new Exception("first argument must be the port");
            foreach (var a in args.Skip(1))
            {
                int eq = a.IndexOf('=');
                string key = eq < 0 ? a : a.Substring(0, eq), val = eq < 0 ? "" : a.Substring(eq + 1);
                switch (key)
                {
                    case "--deny": S.DenyReason = DenyReason(val); break;
                    case "--driver": S.Driver = int.Parse(val); break;
                    case "--session": S.SessionId = int.Parse(val); break;
                    case "--state": S.InitialState = val; break;
                    case "--gps": S.GpsInterval = int.Parse(val); break;
                    case "--round-type": S.RoundType = int.Parse(val); break;
                    case "--round": S.Round = Num(val); break;
                    case "--cmd":
                        var p = val.Split('|').Select(int.Parse).ToArray();
                        S.OrderCommands.Add(new[] { p[0], p.Length > 1 ? p[1] : 0, p.Length > 2 ? p[2] : 1, p.Length > 3 ? p[3] : 0 });
                        break;
                    case "--margin": S.Margins.Add(val.Split('|')); break;
                    case "--taxometer-no-gps": S.TaxometerNoGps = true; break;
                    case "--ping": S.Ping = int.Parse(val); break;
                    case "--ping-check": S.PingCheck = int.Parse(val); break;
                    case "--device-log": S.DeviceLog = true; break;
                    case "--time-delta": S.TimeDelta = long.Parse(val); break;
                    case "--messages": S.Messages = val.Split('|').ToList(); break;
                    case "--update": S.UpdateZip = val; if (!File.Exists(val)) throw new Exception("no file " + val); break;
                    case "--script": S.Script = val; if (!File.Exists(val)) throw new Exception("no file " + val); break;
                    default: throw new Exception("unknown option " + a);
                }
            }
        }

        static int DenyReason(string v)
        {
            var names = new[] { "unknown", "alreadyconnected", "badlogin", "badpassword", "limitlicenses" };
            int n;
            if (int.TryParse(v, out n)) return n;
            n = Array.IndexOf(names, v.ToLowerInvariant());
            if (n < 0) throw new Exception("deny reason: 0..4 or " + string.Join(", ", names));
            return n;
        }

        public static double Num(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }

        public static void Log(string format, params object[] args)
        {
            lock (logLock) Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + string.Format(format, args));
        }

        static void AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                var session = new Session(client);
                var old = current;
                current = session;
                if (old != null) Log("new connection replaces the previous one (commands go to the new one)");
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        public static Session Current { get { return current; } }

        /// <summary>After the first confirmed logon the script, if any, runs once in its own thread.</summary>
        public static void LogonConfirmed()
        {
            if (S.Script == null || scriptStarted) return;
            scriptStarted = true;
            new Thread(() =>
            {
                Log("running script {0}", S.Script);
                foreach (var line in File.ReadAllLines(S.Script, Encoding.UTF8))
                    if (!Commands.Execute(line)) Environment.Exit(0);
                Log("script done");
            }) { IsBackground = true }.Start();
        }
    }

    /// <summary>One connection from the terminal: what the protocol itself demands is answered here.</summary>
    class Session
    {
        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly object sendLock = new object();
        readonly Dictionary<int, int> received = new Dictionary<int, int>();
        int lastLogonType = -1;
        public bool Closed;

        public Session(TcpClient c) { client = c; stream = c.GetStream(); }

        public void Run()
        {
            Program.Log("terminal connected from {0}", client.Client.RemoteEndPoint);
            Timer pinger = null;
            try
            {
                Send(new Frame(4)); // the server speaks first: sPromptConnect
                if (Program.S.Ping > 0)
                    pinger = new Timer(_ => { try { Send(Ping()); } catch { } }, null, Program.S.Ping * 1000, Program.S.Ping * 1000);
                byte[] frame;
                while ((frame = Wire.ReadFrame(stream)) != null)
                {
                    Program.Log("<- {0}", Wire.Describe(frame));
                    short type = Wire.TypeOf(frame);
                    lock (received) { int n; received.TryGetValue(type, out n); received[type] = n + 1; }
                    Answer(type, Wire.SubPackets(frame));
                }
            }
            catch (Exception e) { if (!Closed) Program.Log("connection error: {0}", e.Message); }
            finally
            {
                if (pinger != null) pinger.Dispose();
                Closed = true;
                client.Close();
                Program.Log("terminal disconnected");
            }
        }

        public int ReceivedCount(int type) { lock (received) { int n; received.TryGetValue(type, out n); return n; } }

        public void Send(Frame f) { Send(f.Build()); }

        public void Send(byte[] data)
        {
            lock (sendLock)
            {
                Program.Log("-> {0}", Wire.Describe(data));
                stream.Write(data, 0, data.Length);
            }
        }

        public void Close() { Closed = true; client.Close(); }

        public static Frame Ping() { return new Frame(4095, taxiSignal: false); } // PingPacket: a bare Packet

        static Dictionary<short, byte[]> ById(List<byte[]> subs)
        {
            var d = new Dictionary<short, byte[]>();
            foreach (var s in subs) d[Communications.Sockets.Packets.PacketUtils.getWord(s, 0)] = s;
            return d;
        }

        static string Str(byte[] sp) { return Communications.Sockets.Packets.PacketUtils.ExtractString(sp); }

        /// <summary>
        /// Every frame the terminal receives ends its wait for an answer (002 ServerRepresenterForSocket
        /// AddRecivedByte calls RaiseStopLongOperation after each frame); packets it sends without
        /// "silent" wait for one (001 ClientController: "Сервер не отвечает" after 30 s). Those that
        /// have no answer of their own get a ping, the protocol's empty packet; the terminal answers
        /// a ping with a ping, which needs no answer.
        /// </summary>
        void Answer(short type, List<byte[]> subs)
        {
            var s = Program.S;
            var sp = ById(subs);
            switch (type)
            {
                case 0:   // cLogon
                case 40:  // cLogonBackground (after a lost link)
                    lastLogonType = type;
                    Program.Log("   logon of \"{0}\" password \"{1}\"", sp.ContainsKey(0) ? Str(sp[0]) : "?", sp.ContainsKey(1) ? Str(sp[1]) : "?");
                    Send(s.DenyReason >= 0 ? new Frame(2).I8(0, s.DenyReason) : LogonSuccess());
                    break;
                case 5:   // cConfirmConnect: the server now puts the terminal into a state
                    if (lastLogonType == 0 && !s.InitialState.Equals("none", StringComparison.OrdinalIgnoreCase))
                        Commands.Execute("state " + s.InitialState);
                    Program.LogonConfirmed();
                    break;
                case 50:  // cOrderJournalPartSerial: acknowledge every part (70)
                    int part = -1;
                    foreach (var p in subs)
                    {
                        short id = Communications.Sockets.Packets.PacketUtils.getWord(p, 0);
                        if (id == 0) part = p[4];
                        if (id == 2 && part >= 0)
                        {
                            // PacketOrderJournalPartSerial: a 4-byte id not starting with 'o' is a legacy number
                            string order = p.Length == 8 && p[4] != (byte)'o'
                                ? "o:" + Communications.Sockets.Packets.PacketUtils.ExtractInt32(p) : Str(p);
                            Send(new Frame(70).I8(0, part).Str(1, order));
                        }
                    }
                    break;
                case 61:  // cQueryStandartMessages -> sStandartMessagesList (sub-packet id 0 each)
                    var list = new Frame(62);
                    foreach (var m in s.Messages) list.Str(0, m);
                    Send(list);
                    break;
                case 58:  // cSelectedCommandCode; CMD_Alert (21) carries the wanted alert state as operation
                    if (sp.ContainsKey(0) && sp[0][4] == 21)
                        Send(new Frame(25).I8(0, sp.ContainsKey(1) && Communications.Sockets.Packets.PacketUtils.ExtractInt32(sp[1]) == 1 ? 1 : 0));
                    else Send(Ping());
                    break;
                case 77:  // cManualRequestUpdate
                    if (s.UpdateZip != null) SendUpdate(s.UpdateZip);
                    else { Program.Log("   no --update file given; answered with a ping"); Send(Ping()); }
                    break;
                case 16:  // cGetTableData: tables given by the `table` command, by table id
                    bool any = false;
                    foreach (var p in subs)
                    {
                        short id = Communications.Sockets.Packets.PacketUtils.getWord(p, 0);
                        if (id != 0 && id != 1) continue;
                        int table = Communications.Sockets.Packets.PacketUtils.getWord(p, 4);
                        Frame f;
                        lock (Program.Tables) Program.Tables.TryGetValue(table, out f);
                        if (f != null) { Send(f); any = true; }
                        else Program.Log("   table {0} was not given (command `table`)", table);
                    }
                    if (!any) Send(Ping());
                    break;
                case 14:  // cGetResource: [0] = type byte, id word
                    bool found = false;
                    foreach (var p in subs)
                    {
                        if (Communications.Sockets.Packets.PacketUtils.getWord(p, 0) != 0 || p.Length < 7) continue;
                        string key = p[4] + "/" + Communications.Sockets.Packets.PacketUtils.getWord(p, 5);
                        Frame f;
                        lock (Program.Resources) Program.Resources.TryGetValue(key, out f);
                        if (f != null) { Send(f); found = true; }
                        else Program.Log("   resource {0} (type/id) was not given (command `resource`)", key);
                    }
                    if (!found) Send(Ping());
                    break;
                case 7:   // cSearchAreaByGps
                case 55:  // cCustomSelectResult
                case 59:  // cInputValues
                case 65:  // cClientSelectListItem
                    Send(Ping());
                    break;
            }
        }

        /// <summary>sLogonResultSuccess: a plain Packet (no signal sub-packet); ids from PacketLogonResultSuccess.cs.</summary>
        static Frame LogonSuccess()
        {
            var s = Program.S;
            var f = new Frame(1, taxiSignal: false).I32(0, s.Driver).I32(1, s.SessionId);
            f.I8(4, s.GpsInterval > 0 ? 1 : 0);
            if (s.GpsInterval > 0) f.I32(5, s.GpsInterval);
            if (s.TimeDelta.HasValue) f.I64(6, s.TimeDelta.Value);
            foreach (var c in s.OrderCommands) f.Sub(8, Wire.B(c[0]), Wire.B(c[1]), Wire.B(c[2]), Wire.B(c[3]));
            foreach (var m in s.Margins)
            {
                int type = int.Parse(m[1]);
                var body = new List<byte[]> { Wire.D(int.Parse(m[0])), Wire.B(type) };
                if (type == 1 || type == 2) body.Add(Wire.B(int.Parse(m[2])));
                if (type >= 3) body.Add(Wire.B(type == 3 ? 1 : 0));
                if (type >= 3) body.Add(Wire.B(int.Parse(m[2])));
                for (int i = type == 1 || type == 2 ? 3 : type == 0 ? 2 : 3; i < m.Length - 1; i++) body.Add(Wire.F(Program.Num(m[i])));
                body.Add(Wire.U(m[m.Length - 1]));
                f.Sub(9, body.ToArray());
            }
            if (s.TaxometerNoGps) f.I8(10, 1);
            f.I8(13, s.RoundType).Dbl(14, s.Round);
            if (s.Ping > 0) f.I8(19, s.Ping);
            if (s.PingCheck > 0) f.I8(20, s.PingCheck);
            if (s.DeviceLog) f.I8(28, 1);
            return f;
        }

        /// <summary>sUpdateFileData (78: [1] name, [2] parts) then sUpdateFileDataPart (79: [1] part no from 0, [2] count, [3] bytes).</summary>
        void SendUpdate(string path)
        {
            const int partSize = 16 * 1024; // a part is a plain 0x2A frame and a bytes sub-packet: under 32 KB
            byte[] data = File.ReadAllBytes(path);
            int parts = Math.Max(1, (data.Length + partSize - 1) / partSize);
            Send(new Frame(78, taxiSignal: false).I32(2, parts).Str(1, Path.GetFileName(path)));
            for (int i = 0; i < parts; i++)
            {
                var chunk = data.Skip(i * partSize).Take(partSize).ToArray();
                Send(new Frame(79, taxiSignal: false).I32(1, i).I32(2, parts).Bytes(3, chunk));
            }
        }
    }
}
