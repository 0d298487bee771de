// Part of the dispatch server stand-in (see Program.cs): the frame format the terminal reads and
// writes, taken from 002 Packet.cs / PacketUtils.cs and 005 JavaPacketFactory.cs.
//   0x2A, Int16 length, Int16 type, sub-packets...      (IPacketLength_Int32 packets: 0x2B, Int32 length)
//   sub-packet: Int16 id, Int16 length of the payload, payload; everything big-endian.
// The length counts the whole frame, header included.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Communications.Sockets.Packets;

namespace DispatchServer
{
    /// <summary>One packet for the terminal: its type and the sub-packets in wire order.</summary>
    class Frame
    {
        public readonly short Type;
        public readonly bool Int32Length;
        public readonly List<byte[]> Parts = new List<byte[]>();

        /// <summary>
        /// taxiSignal: the packet derives from the terminal's TaxiPacket, whose writer always puts the
        /// signal sub-packet (255, one byte) first. PacketSetState is read at fixed offsets that rely
        /// on it (state Int32 at offset 14, PacketSetState.cs GetPacketSetState).
        /// </summary>
        public Frame(short type, bool taxiSignal = true, byte signal = 0, bool int32Length = false)
        {
            Type = type;
            Int32Length = int32Length;
            if (taxiSignal) Parts.Add(PacketUtils.CreateSubPacketByte(255, signal));
        }

        public Frame Str(short id, string v) { Parts.Add(PacketUtils.CreateSubPacketStr(id, v)); return this; }
        public Frame I8(short id, int v) { Parts.Add(PacketUtils.CreateSubPacketByte(id, (byte)v)); return this; }
        public Frame I16(short id, int v) { Parts.Add(PacketUtils.CreateSubPacketInt16(id, (short)v)); return this; }
        public Frame I32(short id, int v) { Parts.Add(PacketUtils.CreateSubPacketInt32(id, v)); return this; }
        public Frame I64(short id, long v) { Parts.Add(PacketUtils.CreateSubPacketInt64(id, v)); return this; }
        public Frame Dbl(short id, double v) { Parts.Add(PacketUtils.CreateSubPacketDouble(id, v)); return this; }
        public Frame Bytes(short id, byte[] v) { Parts.Add(PacketUtils.CreateSubPacketBytes(id, v)); return this; }
        /// <summary>A sub-packet whose payload is the given pieces joined.</summary>
        public Frame Sub(short id, params byte[][] pieces) { Parts.Add(PacketUtils.CreateSubPacket(id, pieces.ToList())); return this; }
        /// <summary>Millisecond time since 1970 as the terminal reads it (no time zone applied).</summary>
        public Frame Time(short id, DateTime t) { Parts.Add(PacketUtils.CreateSubPacketDateTime(id, t)); return this; }

        public byte[] Build()
        {
            int header = Int32Length ? 7 : 5;
            int length = header + Parts.Sum(p => p.Length);
            if (!Int32Length && length > short.MaxValue)
                throw new Exception("frame longer than 32767 bytes: " + length);
            var res = new byte[length];
            res[0] = (byte)(Int32Length ? 0x2B : 0x2A);
            if (Int32Length) PacketUtils.fillDWord(res, 1, length); else PacketUtils.fillWord(res, 1, (short)length);
            PacketUtils.fillWord(res, header - 2, Type);
            int off = header;
            foreach (var p in Parts) { Buffer.BlockCopy(p, 0, res, off, p.Length); off += p.Length; }
            return res;
        }
    }

    static class Wire
    {
        // Payload helpers (no sub-packet header), as the terminal's writers join them.
        public static byte[] B(int v) { return new[] { (byte)v }; }
        public static byte[] W(int v) { return PacketUtils.GetWord((short)v); }
        public static byte[] D(int v) { return PacketUtils.GetDWord(v); }
        public static byte[] Q(long v) { return PacketUtils.GetQWord(v); }
        public static byte[] F(double v) { return PacketUtils.GetDouble(v); }
        public static byte[] LV(string s) { return PacketUtils.GetStringLV(s); }
        public static byte[] U(string s) { return PacketUtils.GetString(s); }

        /// <summary>Reads one frame; null at end of stream. Bytes before a frame marker are skipped.</summary>
        public static byte[] ReadFrame(Stream s)
        {
            int first;
            do { first = s.ReadByte(); if (first < 0) return null; } while (first != 0x2A && first != 0x2B);
            int lenBytes = first == 0x2B ? 4 : 2;
            var head = new byte[1 + lenBytes];
            head[0] = (byte)first;
            if (!ReadAll(s, head, 1, lenBytes)) return null;
            int length = lenBytes == 4 ? PacketUtils.getDWord(head, 1) : PacketUtils.getWord(head, 1);
            if (length < head.Length + 2) throw new IOException("bad frame length " + length);
            var frame = new byte[length];
            Buffer.BlockCopy(head, 0, frame, 0, head.Length);
            if (!ReadAll(s, frame, head.Length, length - head.Length)) return null;
            return frame;
        }

        static bool ReadAll(Stream s, byte[] buf, int off, int count)
        {
            while (count > 0)
            {
                int n = s.Read(buf, off, count);
                if (n <= 0) return false;
                off += n; count -= n;
            }
            return true;
        }

        public static short TypeOf(byte[] frame) { return PacketUtils.getWord(frame, frame[0] == 0x2B ? 5 : 3); }

        public static List<byte[]> SubPackets(byte[] frame)
        {
            var res = new List<byte[]>();
            int off = frame[0] == 0x2B ? 7 : 5;
            for (var sp = PacketUtils.getSubPacket(frame, off); sp != null; off += sp.Length, sp = PacketUtils.getSubPacket(frame, off))
                res.Add(sp);
            return res;
        }

        /// <summary>One log line: type by name, then every sub-packet as [id] value.</summary>
        public static string Describe(byte[] frame)
        {
            short type = TypeOf(frame);
            var sb = new StringBuilder();
            sb.AppendFormat("{0} {1} ({2} bytes)", type, Name(type), frame.Length);
            foreach (var sp in SubPackets(frame))
                sb.AppendFormat(" [{0}]={1}", PacketUtils.getWord(sp, 0), Value(sp));
            return sb.ToString();
        }

        /// <summary>
        /// Sub-packet ids mean different things in each packet type, so the value is shown by its
        /// size: 1, 2, 4, 8 bytes as numbers (8 also as a double, short ones also as text when they
        /// are printable), longer ones as text when they are valid UTF-8, else as hex.
        /// </summary>
        static string Value(byte[] sp)
        {
            int len = sp.Length - 4;
            var data = new byte[len];
            Buffer.BlockCopy(sp, 4, data, 0, len);
            string num = null;
            switch (len)
            {
                case 0: return "\"\"";
                case 1: num = data[0].ToString(); break;
                case 2: num = PacketUtils.getWord(sp, 4).ToString(); break;
                case 4: num = PacketUtils.getDWord(sp, 4).ToString(); break;
                case 8:
                    double d = PacketUtils.getDouble(sp, 4);
                    num = PacketUtils.getQWord(sp, 4).ToString();
                    if (!double.IsNaN(d) && !double.IsInfinity(d) && (d == 0 || (Math.Abs(d) > 1e-6 && Math.Abs(d) < 1e12)))
                        num += "/" + d.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }
            string text = Text(data);
            if (num != null)
                return text != null && data.All(b => b >= 0x20 && b < 0x7F) ? num + "(\"" + text + "\")" : num;
            if (text != null) return "\"" + text + "\"";
            string hex = BitConverter.ToString(data, 0, Math.Min(len, 48));
            return "hex:" + hex + (len > 48 ? "...(" + len + ")" : "");
        }

        static string Text(byte[] data)
        {
            try
            {
                string s = new UTF8Encoding(false, true).GetString(data);
                if (s.Any(c => char.IsControl(c) && c != '\n' && c != '\r' && c != '\t')) return null;
                return s.Replace("\n", "\\n").Replace("\r", "");
            }
            catch (ArgumentException) { return null; }
        }

        /// <summary>Names of 005 VelsaLix/Java/Packets/JavaPacketType.cs (c = from the terminal, s = from the server).</summary>
        static readonly Dictionary<int, string> names = new Dictionary<int, string>
        {
            {0,"cLogon"},{1,"sLogonResultSuccess"},{2,"sLogonResultDenied"},{3,"sTimeDelta"},{4,"sPromptConnect"},
            {5,"cConfirmConnect"},{6,"sMessage"},{7,"cSearchAreaByGps"},{8,"cGetBalance"},{9,"sYourBalance"},
            {10,"cTaxometerCalculateData"},{11,"cLogonID"},{12,"cOnLine"},{13,"sOrderPricingChanged"},{14,"cGetResource"},
            {15,"sResource"},{16,"cGetTableData"},{17,"sTableData"},{18,"cConfirmOperation"},{19,"sInputValues"},
            {20,"sGridView"},{21,"sInputAddress"},{22,"cAddress"},{23,"cStreetRequestByShortName"},{24,"sStreetsList"},
            {25,"sAlert"},{26,"cRawData"},{27,"cMMS"},{28,"sPhotoInspection"},{29,"cPhotoInspection"},
            {30,"sPhotoInspectionResult"},{31,"cClientOptions"},{32,"sSetState"},{33,"cMmsPart"},{34,"cSetStateConfirm"},
            {35,"cGetClientInfo"},{36,"sClientInfo"},{37,"cRequestSpecialList"},{38,"cRequestDriverInfo"},{39,"cLogMessage"},
            {40,"cLogonBackground"},{41,"sDriverInfo"},{42,"sDriverPhotoCheckResult"},{45,"sTaxometerReciveDataConfirm"},
            {46,"cGpsData_Coords"},{47,"cGpsData_Activity"},{48,"cConfirmReciveMessage"},{49,"cConfirmReadMessage"},
            {50,"cOrderJournalPartSerial"},{51,"cClientNotifiedToExit"},{55,"cCustomSelectResult"},{58,"cSelectedCommandCode"},
            {59,"cInputValues"},{60,"sUpdateCustomSelect"},{61,"cQueryStandartMessages"},{62,"sStandartMessagesList"},
            {63,"cMessageFromTerminal"},{64,"sCustomList"},{65,"cClientSelectListItem"},{66,"sSetCurrentInfo"},
            {67,"cCustomListRefreshQuery"},{69,"cOrderJournalPart"},{70,"sOrderJournalPartRecived"},{71,"cErrorMsg"},
            {72,"cOfferMsg"},{73,"sSetOnOrderSubState"},{74,"cSetOnOrderSubStateError"},{75,"sNeedUpdate"},
            {76,"sUpdateFileURL"},{77,"cManualRequestUpdate"},{78,"sUpdateFileData"},{79,"sUpdateFileDataPart"},
            {80,"sZCP"},{81,"cZCP"},{82,"cMessageToDev"},{83,"sAreasInfoUpdate"},{84,"cGetAreasInfo"},{4095,"Ping"},
        };

        public static string Name(int type) { string n; return names.TryGetValue(type, out n) ? n : "?"; }
    }
}
