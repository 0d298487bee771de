/*
 * Receiver writes a file of repeated NMEA RMC sentences under a port's name and points the
 * gps_comm_port option at that file, so the program's GPS code reads fixes from it. The GPS tests
 * then watch the log, the views and the controller's GPS state. In finally they clear the port and
 * stop GPS, so later tests read nothing. The signal test builds a silent WAV file and uses
 * MAX_SOUND_FILE to see whether a sound was played. The last two tests call GPSEnvironment
 * directly: one with an RMC sentence that has no fix, one with speed and direction from two fixes.
 */
using System;
using System.IO;
using System.Linq;
using GlobalTypesWM;
using GPSWM;
using GPSWM.Devices;
using Max.ViewRepresentersForStates.Views;
using TaxiGlobalTypes.DriverTerminals;
using Xunit;

namespace Tests
{
    /// <summary>GPS, signals and keep-awake through the running program.</summary>
    [Collection("Program")]
    public class GpsSignalsTests
    {
        readonly ProgramFixture max;

        public GpsSignalsTests(ProgramFixture max)
        {
            this.max = max;
        }

        static void Receiver(string port)
        {
            // The file name is the port plus a colon, which is the Windows CE form of a serial
            // device name. It holds 600 copies of one RMC sentence with status A.
            File.WriteAllText(port + ":", string.Concat(Enumerable.Repeat("$GPRMC,120001,A,5530.5000,N,03736.2500,E,0.0,0.0,141226,,*1A\r\n", 600)));
            Max.Program.taxiClientController.Options.SetValue("gps_comm_port", port, true);
        }

        [Fact]
        public void PositionsGoOnTheServersIntervalAndWithTheSearchOfTheArea()
        {
            Receiver("COM8");
            max.UseServer("--gps=1 --device-log");
            try
            {
                max.MarkLog();
                max.LogOn();
                Assert.True(max.WaitLog("cGpsData_Coords") && max.WaitLog("/55.30"));
                // The server shows a custom message with a "Район" button; tapping that button
                // opens the search-by-GPS view, and the search request is logged.
                max.Send("state CustomMessage \"Free\" \"Area\" -left=12 -text=12|Район");
                Assert.True(max.WaitTop<ViewCustomizingMessage>());
                max.Tap("Район");
                Assert.True(max.WaitTop<ViewSearchAreaByGPS>());
                Assert.True(max.WaitLog("cSearchAreaByGps (34 bytes) [255]=0 [254]="));
                max.Tap("Закрыть");
            }
            finally
            {
                // Clears the port, restores the default server and stops GPS, so no later test
                // keeps reading the file.
                max.Controller.Options.SetValue("gps_comm_port", "", true);
                max.UseServer("");
                max.Controller.StopGps();
            }
        }

        [Fact]
        public void GpsMonitorFromTheDisconnectedScreenTurnsGpsOnAndOff()
        {
            Receiver("COM7");
            try
            {
                max.LogOff();
                // Stopping GPS first lets the first toggle turn it on. The state must then leave
                // Unknown.
                max.Controller.StopGps();
                max.Tap("GPS");
                Assert.True(max.WaitTop<ViewGPSMonitor>());
                max.Tap("Вкл./Выкл.");
                Assert.True(max.WaitFor(() => max.Controller.GPSState != GPSDeviceState.Unknown));
                max.Tap("Вкл./Выкл.");
                // The second toggle turns GPS off, and the state is back at Unknown at once; this
                // is asserted without waiting.
                Assert.Equal(GPSDeviceState.Unknown, max.Controller.GPSState);
                max.Tap("Закрыть");
                Assert.True(max.WaitTop<ViewDisconnected>());
            }
            finally
            {
                max.Controller.Options.SetValue("gps_comm_port", "", true);
                max.Controller.StopGps();
            }
        }

        [Fact]
        public void SignalPlaysItsFileUnlessSwitchedOffAndNotAgainWithinFiveSeconds()
        {
            string played = Path.Combine(ProgramFixture.Bin, "played.wav");
            Environment.SetEnvironmentVariable("MAX_SOUND_FILE", played);
            // Writes a 44-byte RIFF/WAVE header: a 16-byte fmt chunk for PCM, mono, 8000 Hz, 16000
            // bytes per second, 2-byte blocks and 16 bits. It is followed by 32000 zero bytes,
            // which is one second of silence.
            using (var wav = new BinaryWriter(File.Create(Path.Combine(ProgramFixture.Bin, "signal.wav"))))
            {
                wav.Write("RIFF".ToCharArray()); wav.Write(36 + 32000); wav.Write("WAVEfmt ".ToCharArray());
                wav.Write(16); wav.Write((short)1); wav.Write((short)1); wav.Write(8000); wav.Write(16000); wav.Write((short)2); wav.Write((short)16);
                wav.Write("data".ToCharArray()); wav.Write(32000); wav.Write(new byte[32000]);
            }
            var options = max.Controller.Options;
            // Both signals get signal.wav as their melody, and then MESSAGE has its sound switched
            // off.
            options.SetValue("play_melody_for_new_order", true);
            foreach (var signal in new[] { SignalForTerminal.NewOrder, SignalForTerminal.MESSAGE })
                options.SetValue("MELODY_" + (byte)signal, "signal.wav");
            options.SetValue("PLAY_SOUND_FOR_" + (byte)SignalForTerminal.MESSAGE, false);

            // Deleted first, so only the signals raised next can create the file.
            File.Delete(played);
            max.Ui(() => max.Controller.RaiseSignal(SignalForTerminal.MESSAGE));
            // PLAY_SOUND_FOR for MESSAGE is false, so no sound file appears.
            Assert.False(File.Exists(played));
            max.Ui(() => max.Controller.RaiseSignal(SignalForTerminal.NewOrder));
            Assert.True(File.Exists(played));
            File.Delete(played);
            // A second NewOrder straight after the first falls within the five-second window, so
            // nothing is played.
            max.Ui(() => max.Controller.RaiseSignal(SignalForTerminal.NewOrder));
            Assert.False(File.Exists(played));
        }

        [Fact]
        public void IdleTimerIsResetThroughCoredll()
        {
            string log = Path.Combine(ProgramFixture.Bin, "coredll.log");
            File.Delete(log);
            Environment.SetEnvironmentVariable("COREDLL_STUB_LOG", log);
            // The coredll stub writes its calls to the file named by COREDLL_STUB_LOG. The test
            // waits up to 30 for a SystemIdleTimerReset() entry.
            Assert.True(max.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("SystemIdleTimerReset()"), 30, false));
        }

        [Fact]
        public void RmcWithoutAFixLeavesGpsInactive()
        {
            GPSEnvironment.Reset();
            // Status V with empty fields is an RMC sentence with no valid fix, so updating with
            // its position must leave GPS inactive.
            var packet = (IGPSInfoLocation)new GPSPacketsFactoryNMEA().GetGPSPacket("$GPRMC,120001,V,,,,,,,141226,,*1A");
            GPSEnvironment.UpdateLocation(new Location(packet.Lat, packet.Lon));
            Assert.False(GPSEnvironment.IsActiveGPS);
        }

        [Fact]
        public void AverageSpeedAndDirectionComeFromFixesFiveSecondsApart()
        {
            GPSEnvironment.Reset();
            try
            {
                GPSEnvironment.UpdateLocation(new Location(55.30, 37.30));
                // Sleeps exactly the averaging interval, so the second fix lands on it.
                System.Threading.Thread.Sleep(GPSEnvironment.AVG_SPEED_CALC_INTERVAL_SEC * 1000);
                // 0.1' of latitude north is 185.2 m: in 5 s that is 133.3 km/h.
                GPSEnvironment.UpdateLocation(new Location(55.3010, 37.30));
                Assert.InRange(GPSEnvironment.AvgSpeed, 128, 134);
                // Only the latitude rises between the fixes, so the direction is expected to be 0.
                Assert.Equal(0, GPSEnvironment.Direction);
            }
            finally
            {
                GPSEnvironment.Reset();
            }
        }
    }
}
