/*
 * Drives the shared running program through ProgramFixture: log on, mark the log, act through the
 * server or the screen, then wait for log lines and terminal state. Losing the link, whether
 * through silence or through a close sent by the server, must end in a background logon and a
 * return to Connected. Work menu buttons must send their command codes, and exit must disconnect.
 */
using Max.ViewRepresentersForStates.Views;
using VelsaLix.Terminals;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every class in the "Program" collection shares one ProgramFixture, and xUnit runs the tests
    /// of a collection one at a time, so they drive the same program in turn.
    /// </summary>
    [Collection("Program")]
    public class ConnectedTests
    {
        readonly ProgramFixture max;

        public ConnectedTests(ProgramFixture max)
        {
            this.max = max;
        }

        [Fact]
        public void SilentLinkLogsOnInTheBackground()
        {
            // No ping from the server for longer than its ping check interval: the link is lost.
            max.UseServer("--ping-check=2");
            // The finally block restarts the server with no arguments, so later tests see the
            // default behaviour.
            try
            {
                max.LogOn();
                max.MarkLog();
                Assert.True(max.WaitLog("cLogonBackground", 30));
                Assert.Equal(TerminalState.Connected, max.State);
            }
            finally
            {
                max.UseServer("");
            }
        }

        [Fact]
        public void LinkClosedByTheServerLogsOnInTheBackground()
        {
            max.LogOn();
            max.MarkLog();
            max.Send("close");
            Assert.True(max.WaitLog("cLogonBackground", 30));
            Assert.Equal(TerminalState.Connected, max.State);
        }

        [Fact]
        public void WorkMenuButtonsSendTheirCodesAndExitDisconnects()
        {
            // The buttons' captions are the server's resources, read when the menu is made.
            max.LogOn();
            // The server sends a resource string, and the test then waits until ResourceStorage
            // returns it for the balance command.
            max.Send("resource 1 144 1 \"Баланс\"");
            Assert.True(max.WaitFor(() => Max.Resources.ResourceStorage.GetString(TaxiGlobalTypes.DriverTerminals.TerminalResourceItemIds.TX_ID_STR_COMMAND_BALANCE) == "Баланс", 15, false));
            // A new logon builds the Connected view again, and it now carries the new caption.
            max.LogOff();
            max.LogOn();
            Assert.True(max.WaitTop<ViewConnected>());
            max.MarkLog();
            max.Tap("Баланс");
            // The final number in the expected log line is CMD_ASK_BALANCE as an int.
            Assert.True(max.WaitLog("cSelectedCommandCode (15 bytes) [255]=0 [0]=" + (int)TaxiGlobalTypes.Terminals.TerminalCommandCodes.CMD_ASK_BALANCE));
            max.Tap("Выйти");
            Assert.True(max.WaitLog("terminal disconnected"));
            Assert.True(max.WaitFor(() => max.State == TerminalState.Disconnected));
        }
    }
}
