/*
 * Checks the program's start and exit on the shared running program: its first screen, its
 * full-screen form and its server option. It also checks that Exit ends Program.Main, after which
 * the program is started again for later tests.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Max;
using Max.ViewRepresentersForStates.Views;
using VelsaLix.Terminals;
using Xunit;

namespace Tests
{
    [Collection("Program")]
    public class StartTests
    {
        readonly ProgramFixture max;

        public StartTests(ProgramFixture max)
        {
            this.max = max;
        }

        [Fact]
        public void ProgramStartsOnTheDisconnectedScreenWithItsOptions()
        {
            Assert.True(max.WaitFor(() => max.State != TerminalState.Unknown));
            max.LogOff();
            Assert.True(max.WaitTop<ViewDisconnected>(), "No Disconnected screen on top");
            Assert.True(max.Ui(() => Program.mainForm.Visible && max.Top.Bounds == Screen.PrimaryScreen.Bounds));
            Assert.Equal("127.0.0.1:" + max.Port, max.Controller.Options.GetValue_String("servers", null));
        }

        [Fact]
        public void ExitEndsTheProgramAndReleasesTheBacklight()
        {
            max.LogOff();
            Assert.True(max.WaitTop<ViewDisconnected>());
            // Only coredll log text written after this length is searched, so backlight calls from
            // earlier runs cannot satisfy the check.
            long before = new FileInfo(ProgramFixture.CoredllLog).Length;
            max.Tap("Выйти");
            Assert.True(max.Ended(20), "Program.Main did not return");
            Assert.Contains("SetDevicePower(\"BKL1:\", 0x1, PwrDeviceUnspecified", File.ReadAllText(ProgramFixture.CoredllLog).Substring((int)before));
            // Program.Main has returned, so it is started again for the other tests in the
            // collection.
            max.Start();
        }
    }
}
