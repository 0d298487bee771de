/*
 * Tests of separate pieces of the terminal: the options file, the program's folder, the terminal
 * clock, packet framing, reading GPS from a serial port, and the external updater. The file-based
 * tests each work in a fresh temporary folder from NewFolder. The GPS and updater tests poll with
 * Thread.Sleep, for up to five and thirty seconds, before asserting. The clock test writes
 * TerminalTimeUtils' private static fields through reflection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Communications.Sockets.Packets;
using GlobalTypes;
using GlobalTypesWM;
using GlobalTypesWM.Options;
using GPSWM;
using GPSWM.Devices.Serial;
using Xunit;

namespace Tests
{
    public class PartsTests
    {
        static string NewFolder()
        {
            // The "N" format gives the GUID as 32 hex digits without hyphens, so each call gets
            // its own folder. The folders are not removed afterwards.
            string dir = Path.Combine(Path.GetTempPath(), "max-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void TerminalOptionsAreSavedAndReadBackCaseInsensitively()
        {
            string dir = NewFolder();
            var options = new TerminalOptions(dir, "terminal.mto");
            options.SetValue("servers", "127.0.0.1:5000", true);
            options.SetValue("Melody_Volume", 3, true);

            // A second instance over the same file sees both values, so SetValue has written them
            // to the file by the time it returns.
            var read = new TerminalOptions(dir, "terminal.mto");
            // The lookup ignores case: "SERVERS" finds the value stored under "servers".
            Assert.Equal("127.0.0.1:5000", read.GetValue_String("SERVERS", null));
            Assert.Equal(3, read.GetValue_Int32("melody_volume", 0));
            // A key that was never stored gives back the default passed in.
            Assert.Equal(7, read.GetValue_Int32("missing", 7));
        }

        [Fact]
        public void AppPathIsTheAssemblysFolder()
        {
            string path = PlatformUtils.GetAppPath();
            Assert.True(Path.IsPathRooted(path));
            // GlobalTypes.dll being there ties the returned path to the folder that holds the
            // program's assemblies.
            Assert.True(File.Exists(Path.Combine(path, "GlobalTypes.dll")));
        }

        [Fact]
        public void TerminalTimeKeepsPaceAcrossCallsMoreThanFiveMinutesApart()
        {
            // The previous reading as if taken ten minutes ago, with the local clock left alone.
            DateTime before = TerminalTimeUtils.GetCurrentTime();
            // GetField returns null for an unknown name, so a renamed field fails here with a
            // NullReferenceException.
            Action<string, object> set = (name, value) => typeof(TerminalTimeUtils).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
            // Cleared first, so a call from the running program in between sees no previous reading.
            set("lastCurrentTime", DateTime.MinValue);
            set("lastCurrentTicks", Environment.TickCount - 600000);
            set("lastCurrentTime", DateTime.Now.AddMinutes(-10));

            // 600000 ms is the same ten minutes as AddMinutes(-10), so the stored time and tick
            // count agree, and the new reading must stay within a minute of the first.
            Assert.InRange((TerminalTimeUtils.GetCurrentTime() - before).TotalSeconds, 0, 60);
        }

        class TestPacket : Packet
        {
            public string Text;
            public TestPacket() { }
            public TestPacket(byte[] bytes) : base(bytes) { }
            public override short Type { get { return 7; } set { } }
            protected override void AppendExtraBytes(ref System.Collections.Generic.List<byte[]> bytes)
            {
                // The packet's only sub-packet, with id 1, carrying the text.
                bytes.Add(PacketUtils.CreateSubPacketStr(1, Text));
            }
            protected override void DoParseSubPacket(byte[] subPacketData)
            {
                // The string is read from the string-data offset for as many bytes as the
                // sub-packet's length field says.
                Text = PacketUtils.getString(subPacketData, PacketContent.OFFSET_SUBPACKET_STRINGDATA, PacketUtils.getWord(subPacketData, PacketContent.OFFSET_SUBPACKET_LENGTH));
            }
        }

        /// <summary>
        /// The marker interface alone switches the packet to the 0x2B frame with an Int32 length.
        /// </summary>
        class LongTestPacket : TestPacket, IPacketLength_Int32
        {
        }

        [Fact]
        public void PacketFramesItsSubPacketsAndReadsThemBack()
        {
            byte[] bytes = new TestPacket { Text = "Привет" }.GetBytes();
            Assert.Equal(PacketContent.JAVA_DRIVER_PACKET, bytes[0]);
            Assert.Equal(bytes.Length, PacketUtils.getWord(bytes, PacketContent.OFFSET_PACKET_LENGTH));
            Assert.Equal("Привет", new TestPacket(bytes).Text);

            // 40000 characters cannot fit under the Int16 limit of 32767, so this frame needs the
            // Int32 length, and its type word moves to the later offset checked below.
            byte[] longBytes = new LongTestPacket { Text = new string('x', 40000) }.GetBytes();
            Assert.Equal(PacketContent.JAVA_DRIVER_PACKET_EX, longBytes[0]);
            Assert.Equal(longBytes.Length, PacketUtils.getDWord(longBytes, PacketContent.OFFSET_PACKET_LENGTH));
            Assert.Equal(7, PacketUtils.getWord(longBytes, PacketContent.OFFSET_PACKET_TYPE_EX));
        }

        [Fact]
        public void NmeaFromTheSerialPortReachesGPSEnvironment()
        {
            string dir = NewFolder();
            // The port name is a path in the temporary folder, so the serial device reads the two
            // NMEA lines from that file.
            string port = Path.Combine(dir, "COM1:");
            File.WriteAllLines(port, new[]
            {
                "$GPGGA,120000,5530.0000,N,03736.0000,E,1,08,0.9,150.0,M,,,,*47",
                "$GPRMC,120001,A,5530.5000,N,03736.2500,E,0.0,0.0,141226,,*1A",
            });
            using (var manager = new DeviceManager(new GPSPacketsFactoryNMEA()))
            {
                manager.StartDevice(new SerialDevice(port, 4800));
                // Up to 50 checks 100 ms apart, five seconds in all, for the reader to mark GPS as
                // active.
                for (int i = 0; i < 50 && !GPSEnvironment.IsActiveGPS; i++)
                    Thread.Sleep(100);
                Assert.True(GPSEnvironment.IsActiveGPS);
                // The expected coordinates follow the second sentence, $GPRMC, not the first.
                Assert.Equal(55.305, GPSEnvironment.CurrentLocation.Lat, 6);
                Assert.Equal(37.3625, GPSEnvironment.CurrentLocation.Lon, 6);
                manager.StopCurrentDevice();
            }
        }

        [Fact]
        public void UpdaterReplacesTheProgramsFilesAndKeepsTheSettings()
        {
            string dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "Max.exe"), "old");
            File.WriteAllText(Path.Combine(dir, "terminal.mto"), "settings");
            File.WriteAllText(Path.Combine(dir, "old.dll"), "old");
            Directory.CreateDirectory(Path.Combine(dir, "Updates"));
            File.WriteAllText(Path.Combine(dir, "Updates", "Max.exe"), "new");

            // Run from its own build folder, beside the assemblies it was built with.
            string updater = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "006_Updater", "bin", "Debug", "net48", "Updater.exe");
            // The updater is run under mono with the folder and the program's file name.
            using (var process = Process.Start(new ProcessStartInfo("mono", "\"" + updater + "\" \"" + dir + "\" Max.exe") { UseShellExecute = false }))
            {
                try
                {
                    // The Updater waits five seconds, replaces the files, then says it is done.
                    for (int i = 0; i < 300 && (File.Exists(Path.Combine(dir, "old.dll_")) || File.Exists(Path.Combine(dir, "old.dll"))); i++)
                        Thread.Sleep(100);
                    Thread.Sleep(500);
                    Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "Max.exe")));
                    Assert.Equal("settings", File.ReadAllText(Path.Combine(dir, "terminal.mto")));
                    Assert.False(File.Exists(Path.Combine(dir, "old.dll")));
                    Assert.False(File.Exists(Path.Combine(dir, "old.dll_")));
                }
                finally
                {
                    // A hung updater is killed so that it does not outlive the test.
                    if (!process.HasExited)
                        process.Kill();
                }
            }
        }
    }
}
