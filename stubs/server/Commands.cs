// Part of the dispatch server stand-in (see Program.cs): one command line for each packet of the
// server that the terminal reads (005 Max/Communications/JavaPacketFactory.cs). Each writer follows
// the terminal's reader of that packet. Words with spaces go in double quotes; options are
// -name=value (or -name); parts inside one word are separated by '|'. Command codes are the
// numbers of TaxiGlobalTypes/Terminals/TerminalCommandCodes.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using static DispatchServer.Wire;

namespace DispatchServer
{
    static class Commands
    {
        public const string Usage =
@"usage: DispatchServer.exe PORT [--deny=REASON] [--driver=N] [--session=N] [--state=Connected|Disconnected|none]
       [--gps=SEC] [--round-type=N] [--round=X] [--cmd=CODE|needConnect|send|phone]... [--ping=SEC] [--ping-check=SEC]
       [--device-log] [--time-delta=MS] [--messages=A|B] [--update=FILE.zip] [--script=FILE]";

        const string Help =
@"Commands (common options: -signal=N on every packet but ping/needupdate; buttons: -left=C,C -right=C,C -middle=C -text=C|Label):
  state Connected|Disconnected [-reason=T] [-op=N]
  state CustomSelect ""Caption"" item... [-default=KEY] [-list=N] [-refresh=SEC] [-nosel] [-ind=IND]... [-op=N] [buttons]
        item = KEY|Text[|TYPE] or Text (key = its position, from 1; TYPE 1 Yandex, 2 Exchange: icon 22004/22005); IND as for Indicators
  state CustomMessage ""Caption"" ""Message"" [-op=N] [buttons]
  state Indicators ""Caption"" IND... [-op=N] [buttons]
        IND = PreText|Value|PostText[|type 0 indicator,1 timer[|delta 0 up,1 down[|initial 0 active,1 inactive,3 disabled[|signal 0,1[|height %]]]]]
  state OnOrder [ORDER] [-reason=T] [-op=N]
        ORDER = -id=ID -sub=N (1 took,2 left,3 waiting,4 with client,6 completed) -desc=T -arrive=MIN -cost=X -min=X
                -wait=Cost|Interval|Threshold|ThresholdCost -idle=(same) -waitmin=N -idlemin=N -fix -timed -drivercost=MIN
                -margin=Name|Cost... -discount=Name|type|value -phone=T -crc=N -tax.NAME=V... (NAME: minimal freemin mode
                startkm km perkm min permin vtime vtimesec vkm vkmsec idle peridle fall roundtypemin roundmin roundtypekm
                roundkm roundtypeprice roundprice calctype inckm incmin tariff)
  substate ORDER_ID N                 force the on-order sub-state (73)
  message ""Text"" [-caption=T] [-confirm=N] [-read=N] [-show=SEC] [-now]
  info ""Text"" [-state=N] [-sub=N,N]   current info caption (66); state number as in TerminalState (1 Connected, 17 CustomSelect...)
  update ACTION|KEY|Text... [-list=N]  custom select update (60); ACTION add, remove or update
  list ""Caption"" item... [-list=N] [-default=KEY] [-refresh=SEC] [-state=N] [-sub=N,N] [-nocursor] [-keep] [-table=ID|HASH]... [buttons]  (64)
  grid ""Caption"" item... (same options)  (20)
  input ""Caption"" FIELD... [-op=N] [-ok=T] [-cancel=T] [-nocancel] [-answer]   (19)
        FIELD = num|CODE|Caption[|default]  dec|..|[default]  decstr|..|max|default  str|..|max[|default]  bool|..[|0/1]
                range|..|default|min|max  sel|..|default|KEY=Text,KEY=Text[|multi]  group|CODE|Caption  delim|CODE|Caption
  pricing ORDER [-confirm=T]          pricing changed (13), ORDER options as for OnOrder
  resource TYPE ID HASH TEXT|@FILE    (15) TYPE 1 text, 2 sound, 3 png; kept to answer requests (14)
  table ID HASH ""Name"" ROW...         (17) ROW = KEY|Data[|Description[|tag[|tag2]]]; kept to answer requests (16); -nosend: only kept
  time MS                              time delta (3)
  notified                             client notified to exit (51), with the time now
  needupdate                           (75)
  alert on|off                         alert state (25)
  ping | close | sleep SEC | wait TYPE [SEC] | help | quit";

        /// <summary>Runs one line; false on quit.</summary>
        public static bool Execute(string line)
        {
            var words = Split(line);
            if (words.Count == 0 || words[0].StartsWith("#")) return true;
            try { return Run(words); }
            catch (Exception e) { Program.Log("error: {0} ({1})", e.Message, line); return true; }
        }

        static bool Run(List<string> words)
        {
            string cmd = words[0].ToLowerInvariant();
            var opt = new Dictionary<string, List<string>>();
            var pos = new List<string>();
            foreach (var w in words.Skip(1))
            {
                if (w.Length > 1 && w[0] == '-' && !char.IsDigit(w[1]))
                {
                    int eq = w.IndexOf('=');
                    string k = eq < 0 ? w.Substring(1) : w.Substring(1, eq - 1);
                    if (!opt.ContainsKey(k)) opt[k] = new List<string>();
                    opt[k].Add(eq < 0 ? "1" : w.Substring(eq + 1));
                }
                else pos.Add(w);
            }
            Func<string, string, string> o = (k, d) => opt.ContainsKey(k) ? opt[k].Last() : d;
            Func<string, int, int> oi = (k, d) => opt.ContainsKey(k) ? int.Parse(opt[k].Last()) : d;
            Func<string, IEnumerable<string>> all = k => opt.ContainsKey(k) ? opt[k] : Enumerable.Empty<string>();
            byte signal = (byte)oi("signal", 0);

            switch (cmd)
            {
                case "help": Console.WriteLine(Usage); Console.WriteLine(Help); return true;
                case "quit": case "exit": return false;
                case "sleep": Thread.Sleep((int)(Program.Num(pos[0]) * 1000)); return true;
                case "wait": Wait(int.Parse(pos[0]), pos.Count > 1 ? Program.Num(pos[1]) : 60); return true;
                case "close":
                    var cur = Program.Current;
                    if (cur != null) cur.Close();
                    return true;
                case "ping": Send(Session.Ping()); return true;
                case "state": Send(State(pos, o, oi, all, signal)); return true;
                case "substate": Send(new Frame(73, true, signal).Str(0, pos[0]).I8(1, int.Parse(pos[1]))); return true;
                case "message":
                    // PacketMessage: [0] text, [1] confirm code, [2] read code, [3] caption, [4] show interval, [5] immediate
                    var m = new Frame(6, true, signal).Str(0, pos[0]);
                    if (opt.ContainsKey("confirm")) m.I32(1, oi("confirm", -1));
                    if (opt.ContainsKey("read")) m.I32(2, oi("read", -1));
                    if (opt.ContainsKey("caption")) m.Str(3, o("caption", ""));
                    if (opt.ContainsKey("show")) m.I32(4, oi("show", 0));
                    if (opt.ContainsKey("now")) m.I8(5, 1);
                    Send(m); return true;
                case "info":
                    // PacketSetCurrentInfo: [0] text, [1] state byte, [2] one sub-state byte each
                    var inf = new Frame(66, true, signal).Str(0, pos[0]).I8(1, oi("state", 1));
                    foreach (var n in Ints(o("sub", ""))) inf.I8(2, n);
                    Send(inf); return true;
                case "update":
                    // PacketCustomSelectUpdate: [1] signal type, [2] list id, [0] update byte + list item
                    var u = new Frame(60, true, signal).I8(1, signal);
                    if (opt.ContainsKey("list")) u.I32(2, oi("list", 0));
                    foreach (var w in pos)
                    {
                        var p = w.Split('|');
                        int action = Array.IndexOf(new[] { "add", "remove", "update" }, p[0].ToLowerInvariant());
                        if (action < 0) throw new Exception("update item: add|KEY|Text, remove|KEY or update|KEY|Text");
                        u.Sub(0, new[] { B(action) }.Concat(Item(p[1], p.Length > 2 ? p[2] : "", 0)).ToArray());
                    }
                    Send(u); return true;
                case "list": Send(List(64, pos, o, oi, all, signal)); return true;
                case "grid": Send(List(20, pos, o, oi, all, signal)); return true;
                case "input": Send(Input(pos, o, oi, opt.ContainsKey, signal)); return true;
                case "pricing":
                    var pr = new Frame(13, true, signal);
                    Order(pr, o, all, false);
                    if (opt.ContainsKey("confirm")) pr.Str(25, o("confirm", "")); // a string here (PacketOrderPricingChanged)
                    Send(pr); return true;
                case "resource":
                    // PacketToClient_Resource: [0] type byte, hash byte, id word, raw data
                    byte[] raw = pos[3].StartsWith("@") ? File.ReadAllBytes(pos[3].Substring(1)) : U(pos[3]);
                    var res = new Frame(15, true, signal).Sub(0, B(int.Parse(pos[0])), B(int.Parse(pos[2])), W(int.Parse(pos[1])), raw);
                    lock (Program.Resources) Program.Resources[pos[0] + "/" + pos[1]] = res;
                    Send(res); return true;
                case "table":
                    // PacketToClient_TablesInfo: [1] per row: table word, LV key, hash byte, tag, tag2, LV data,
                    // LV description; then [2] table word, hash dword, name (word length + bytes)
                    int table = int.Parse(pos[0]);
                    var t = new Frame(17, true, signal);
                    foreach (var r in pos.Skip(3))
                    {
                        var p = r.Split('|');
                        string data = p.Length > 1 ? p[1] : "";
                        t.Sub(1, W(table), LV(p[0]), B(RowHash(data)), D(p.Length > 3 ? int.Parse(p[3]) : 0),
                            D(p.Length > 4 ? int.Parse(p[4]) : 0), LV(data), LV(p.Length > 2 ? p[2] : ""));
                    }
                    t.Sub(2, W(table), D(int.Parse(pos[1])), W(Encoding.UTF8.GetByteCount(pos[2])), U(pos[2]));
                    lock (Program.Tables) Program.Tables[table] = t;
                    if (!opt.ContainsKey("nosend")) Send(t);
                    return true;
                case "time": Send(new Frame(3, true, signal).I64(0, long.Parse(pos[0]))); return true;
                case "notified": Send(new Frame(51, true, signal).Time(252, DateTime.Now)); return true; // TaxiPacket terminal time
                case "needupdate": Send(new Frame(75, taxiSignal: false)); return true;
                case "alert": Send(new Frame(25, true, signal).I8(0, pos[0] == "on" ? 1 : 0)); return true;
                default: Program.Log("unknown command `{0}`; `help` lists them", cmd); return true;
            }
        }

        static void Send(Frame f)
        {
            var s = Program.Current;
            if (s == null || s.Closed) { Program.Log("no terminal connected; not sent: {0}", Wire.Describe(f.Build())); return; }
            s.Send(f);
        }

        static void Wait(int type, double seconds)
        {
            var s = Program.Current;
            int start = s == null ? 0 : s.ReceivedCount(type);
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                var now = Program.Current;
                if (now != null && (now != s ? now.ReceivedCount(type) > 0 : now.ReceivedCount(type) > start)) return;
                Thread.Sleep(100);
            }
            Program.Log("wait {0}: nothing after {1} s", type, seconds);
        }

        /// <summary>
        /// PacketSetState: signal sub-packet, [0] state Int32, [1] operation id, [2] reason; the state
        /// value must sit at offset 14, so these come first. Then the sub-packets of each state's packet.
        /// </summary>
        static Frame State(List<string> pos, Func<string, string, string> o, Func<string, int, int> oi,
            Func<string, IEnumerable<string>> all, byte signal)
        {
            var states = new Dictionary<string, int> { { "connected", 1 }, { "disconnected", 2 }, { "onorder", 6 },
                { "customselect", 17 }, { "custommessage", 18 }, { "indicators", 22 } };
            int state;
            if (!states.TryGetValue(pos[0].ToLowerInvariant(), out state)) throw new Exception("state: " + string.Join(", ", states.Keys));
            var f = new Frame(32, true, signal).I32(0, state).I32(1, oi("op", -1));
            if (o("reason", "") != "") f.Str(2, o("reason", ""));
            switch (state)
            {
                case 17: // PacketSetState_SelectAny + PacketSetState_CustomSelect
                    f.Str(3, o("default", "")).Str(5, pos[1]);
                    for (int i = 2; i < pos.Count; i++) f.Sub(4, ListItem(pos[i], i - 1));
                    Buttons(f, o, all, 6, 7, 11, 8);
                    foreach (var ind in all("ind")) f.Parts.Add(Indicator(10, ind));
                    if (o("list", "") != "") f.I16(12, oi("list", 0));
                    if (o("refresh", "") != "") f.I16(13, oi("refresh", 0));
                    if (o("nosel", "") != "") f.I8(24, 1);
                    break;
                case 18: // PacketSetState_CustomMessage: [6] caption, [5] message, [3]/[4] buttons, [8] middle, [7] texts
                    f.Str(6, pos[1]);
                    if (pos.Count > 2) f.Str(5, pos[2]);
                    Buttons(f, o, all, 3, 4, 8, 7);
                    break;
                case 22: // PacketSetState_Indicators: [3] caption, [4]/[5] buttons, [6] texts, [7] indicators
                    f.Str(3, pos[1]);
                    Buttons(f, o, all, 4, 5, -1, 6);
                    foreach (var ind in pos.Skip(2)) f.Parts.Add(Indicator(7, ind));
                    break;
                case 6:
                    Order(f, o, all, true);
                    break;
            }
            return f;
        }

        /// <summary>Left, right, middle buttons and button texts, with the sub-packet ids of the packet at hand.</summary>
        static void Buttons(Frame f, Func<string, string, string> o, Func<string, IEnumerable<string>> all, short left, short right, short middle, short text)
        {
            if (o("left", "") != "") f.Bytes(left, Ints(o("left", "")).Select(n => (byte)n).ToArray());
            if (o("right", "") != "") f.Bytes(right, Ints(o("right", "")).Select(n => (byte)n).ToArray());
            if (middle >= 0 && o("middle", "") != "") f.I8(middle, int.Parse(o("middle", "")));
            foreach (var t in all("text"))
            {
                var p = t.Split(new[] { '|' }, 2);
                f.Sub(text, B(int.Parse(p[0])), U(p[1])); // code byte, then the label to the end
            }
        }

        /// <summary>CustomListItem.GetBytes: LV key, order, tag, tag2, LV text, LV short text, item type.</summary>
        static byte[][] Item(string key, string text, int order, int type = 0)
        {
            return new[] { LV(key), D(order), D(0), D(0), LV(text), LV(""), D(type) };
        }

        static byte[][] ListItem(string word, int index)
        {
            var p = word.Split(new[] { '|' }, 3);
            return p.Length > 1 ? Item(p[0], p[1], index, p.Length > 2 ? int.Parse(p[2]) : 0) : Item(index.ToString(), word, index);
        }

        /// <summary>TerminalCounterItemInfoHolder.GetIndicatorSubPacket.</summary>
        static byte[] Indicator(short id, string spec)
        {
            var p = spec.Split('|');
            Func<int, int> n = i => p.Length > i && p[i] != "" ? int.Parse(p[i]) : 0;
            var parts = new List<byte[]> { B(n(3)), Q(p.Length > 1 && p[1] != "" ? long.Parse(p[1]) : 0), B(n(5)), B(n(6)), B(n(4)),
                B(0), B(0), LV(p[0]), LV(p.Length > 2 ? p[2] : "") }; // no zero actions
            if (p.Length > 7) parts.Add(B(n(7)));
            return Communications.Sockets.Packets.PacketUtils.CreateSubPacket(id, parts);
        }

        /// <summary>PacketCustomList (64) and PacketCustomizingGridView (20): IPacketLength_Int32, so 0x2B.</summary>
        static Frame List(short type, List<string> pos, Func<string, string, string> o, Func<string, int, int> oi,
            Func<string, IEnumerable<string>> all, byte signal)
        {
            var f = new Frame(type, true, signal, int32Length: true);
            f.I8(0, o("nocursor", "") != "" ? 0 : 1);
            Buttons(f, o, all, 2, 3, 11, 4);
            f.Str(1, pos[0]);
            for (int i = 1; i < pos.Count; i++) f.Sub(5, ListItem(pos[i], i));
            int list = oi("list", 1);
            f.I16(6, list);
            if (o("default", "") != "") f.Str(7, o("default", ""));
            if (o("refresh", "") != "") f.I16(8, oi("refresh", 0));
            f.I32(9, oi("state", 0)); // show in state (0: any)
            var subs = Ints(o("sub", "")).ToList();
            if (subs.Count > 0) f.Bytes(10, subs.Select(x => (byte)x).ToArray());
            if (o("keep", "") != "") f.I8(22, 1); // do not close on select
            foreach (var tb in all("table")) // [12] the rows of a table the terminal keeps (asked for by 16 if missing)
            {
                var p = tb.Split('|');
                f.Sub(12, W(int.Parse(p[0])), D(p.Length > 1 ? int.Parse(p[1]) : 1));
            }
            return f;
        }

        /// <summary>PacketInputValues: [5] operation, [1] caption, [2] show cancel, [0] one item each, [3]/[4] texts, [6] need answer.</summary>
        static Frame Input(List<string> pos, Func<string, string, string> o, Func<string, int, int> oi, Func<string, bool> has, byte signal)
        {
            var f = new Frame(19, true, signal).I32(5, oi("op", 0)).Str(1, pos[0]).I8(2, has("nocancel") ? 0 : 1);
            var types = new[] { "num", "dec", "decstr", "str", "bool", "delim", "group", "range", "sel" };
            foreach (var field in pos.Skip(1))
            {
                var p = field.Split('|');
                int type = Array.IndexOf(types, p[0]);
                if (type < 0 || p.Length < 3) throw new Exception("field: TYPE|CODE|Caption..., TYPE one of " + string.Join(" ", types));
                Func<int, string> a = i => p.Length > i ? p[i] : "";
                var b = new List<byte[]> { B(type), D(int.Parse(p[1])), LV(p[2]) };
                switch (p[0])
                {
                    case "num": b.Add(D(a(3) == "" ? 0 : int.Parse(a(3)))); break;
                    case "dec": b.Add(F(a(3) == "" ? 0 : Program.Num(a(3)))); break;
                    case "decstr": b.Add(D(a(3) == "" ? 10 : int.Parse(a(3)))); b.Add(F(a(4) == "" ? 0 : Program.Num(a(4)))); break;
                    case "str": b.Add(D(a(3) == "" ? 100 : int.Parse(a(3)))); b.Add(U(a(4))); break;
                    case "bool": b.Add(B(a(3) == "1" ? 1 : 0)); break;
                    case "range": b.Add(D(int.Parse(a(3)))); b.Add(D(int.Parse(a(4)))); b.Add(D(int.Parse(a(5)))); break;
                    case "sel":
                        b.Add(LV(a(3))); b.Add(B(a(5) == "multi" ? 1 : 0));
                        foreach (var kv in a(4).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            var x = kv.Split(new[] { '=' }, 2);
                            b.Add(LV(x[0])); b.Add(LV(x.Length > 1 ? x[1] : x[0]));
                        }
                        break;
                }
                f.Bytes(0, b.SelectMany(x => x).ToArray());
            }
            if (o("ok", "") != "") f.Str(3, o("ok", ""));
            if (o("cancel", "") != "") f.Str(4, o("cancel", ""));
            if (has("answer")) f.I8(6, 1);
            return f;
        }

        static readonly Dictionary<string, short> taxNames = new Dictionary<string, short>
        {
            {"km",4097},{"perkm",4098},{"min",4099},{"permin",4100},{"vtime",4101},{"vtimesec",4102},{"vkm",4103},
            {"vkmsec",4104},{"minimal",4105},{"idle",4106},{"peridle",4107},{"fall",4108},{"freemin",4109},
            {"roundmin",4110},{"roundtypemin",4111},{"roundkm",4112},{"roundtypekm",4113},{"roundprice",4114},
            {"roundtypeprice",4115},{"tariff",4116},{"calctype",4117},{"inckm",4118},{"incmin",4119},{"mode",4120},{"startkm",4121},
        };

        /// <summary>
        /// The order body shared by PacketSetState_OnOrder and PacketOrderPricingChanged, in their
        /// writers' order. The wait and idle rules are always sent: the order screens read
        /// WaitAlgorithm.Cost and IdleAlgorithm.Cost without a null check (RepresenterForStateOnOrder.cs).
        /// </summary>
        static void Order(Frame f, Func<string, string, string> o, Func<string, IEnumerable<string>> all, bool onOrderState)
        {
            f.I8(10, int.Parse(o("sub", "1"))).Str(9, o("id", "o:1")).Str(3, o("desc", ""));
            f.Time(4, DateTime.Now.AddMinutes(Program.Num(o("arrive", "10"))));
            f.Parts.Add(TimeRule(5, o("wait", "0|1|0|0")));
            f.Parts.Add(TimeRule(11, o("idle", "0|1|0|0")));
            f.I32(12, int.Parse(o("idlemin", "0"))).I32(13, int.Parse(o("waitmin", "0")));
            f.Dbl(14, Program.Num(o("min", "0")));
            var tax = all("tax").ToList();
            if (tax.Count == 0) f.Dbl(6, Program.Num(o("cost", "0")));
            foreach (var t in tax)
            {
                // -tax.km=20 arrives as option "tax.km" (see below), kept here as "km=20"
                var kv = t.Split(new[] { '=' }, 2);
                short code;
                if (!taxNames.TryGetValue(kv[0], out code)) throw new Exception("tax." + kv[0] + ": not one of " + string.Join(" ", taxNames.Keys));
                if (code == 4116) f.Str(code, kv[1]);
                else if (code == 4110 || code == 4112 || code == 4114) f.Dbl(code, Program.Num(kv[1]));
                else if (code == 4111 || code == 4113 || code == 4115 || code == 4117 || code == 4120) f.I8(code, int.Parse(kv[1]));
                else f.I32(code, int.Parse(kv[1]));
            }
            f.I8(15, o("timed", "") != "" ? 1 : 0).I8(16, o("fix", "") != "" ? 1 : 0);
            var margins = all("margin").Select(m => m.Split('|')).ToList();
            if (margins.Count > 0)
                f.Sub(7, margins.SelectMany(m => new[] { F(Program.Num(m[1])), W(Encoding.UTF8.GetByteCount(m[0])), U(m[0]) }).ToArray());
            if (o("discount", "") != "")
            {
                var d = o("discount", "").Split('|');
                f.Sub(8, B(int.Parse(d[1])), F(Program.Num(d[2])), W(Encoding.UTF8.GetByteCount(d[0])), U(d[0]));
            }
            if (o("drivercost", "") != "") f.I8(17, 1).Dbl(18, Program.Num(o("drivercost", "")));
            if (onOrderState && o("phone", "") != "") f.Str(25, o("phone", ""));
            if (o("crc", "") != "") f.I32(29, int.Parse(o("crc", "")));
        }

        /// <summary>PricingAlgorithmTimeParamsHolderUtils.GetBytes: threshold word, threshold cost, cost, interval word, two round rules.</summary>
        static byte[] TimeRule(short id, string spec)
        {
            var p = spec.Split('|');
            Func<int, string, string> a = (i, d) => p.Length > i && p[i] != "" ? p[i] : d;
            return Communications.Sockets.Packets.PacketUtils.CreateSubPacket(id, new List<byte[]> {
                W(int.Parse(a(2, "0"))), F(Program.Num(a(3, "0"))), F(Program.Num(a(0, "0"))), W(int.Parse(a(1, "1"))),
                B(0), F(1), B(0), F(1) });
        }

        /// <summary>As TerminalTableDataInfo_Row.GetHash: the UTF-8 bytes of the data XORed.</summary>
        static int RowHash(string data)
        {
            int h = 0;
            foreach (var b in Encoding.UTF8.GetBytes(data ?? "")) h ^= b;
            return h;
        }

        static IEnumerable<int> Ints(string s)
        {
            return s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);
        }

        /// <summary>Words split at spaces, double quotes group; -tax.NAME=V becomes -tax=NAME=V.</summary>
        static List<string> Split(string line)
        {
            var res = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line.Trim())
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (c == ' ' && !quoted) { if (any) res.Add(sb.ToString()); sb.Clear(); any = false; }
                else { sb.Append(c); any = true; }
            }
            if (any) res.Add(sb.ToString());
            for (int i = 0; i < res.Count; i++)
                if (res[i].StartsWith("-tax.")) res[i] = "-tax=" + res[i].Substring(5);
            return res;
        }
    }
}
