/*
 * Checks logon both ways through the running program. A successful logon must log the configured
 * login and password and show the Connected view. When the server is started to deny, the message
 * shown must name the reason and the state must stay Disconnected. The deny case restarts the
 * default server in finally.
 */
using System.Diagnostics;
using Max.ViewRepresentersForStates.Views;
using VelsaLix.Terminals;
using Xunit;

namespace Tests
{
    [Collection("Program")]
    public class LogonTests
    {
        readonly ProgramFixture max;

        public LogonTests(ProgramFixture max)
        {
            this.max = max;
        }

        [Fact]
        public void LogonSuccessBringsTheStateTheServerSets()
        {
            max.MarkLog();
            max.LogOn();
            Assert.True(max.WaitLog("logon of \"driver7\" password \"secret\""));
            Assert.True(max.WaitTop<ViewConnected>());
        }

        [Fact]
        public void LogonDeniedShowsTheReason()
        {
            max.UseServer("--deny=BadPassword");
            try
            {
                max.Tap("Подключиться");
                Assert.True(max.WaitFor(() => max.Top is ClientTypesWM.Forms.MessageForm && ((ClientTypesWM.Forms.MessageForm)max.Top).Message.Contains("Неверный пароль"), 30));
                Assert.Equal(TerminalState.Disconnected, max.State);
                max.Key(System.Windows.Forms.Keys.F1);
            }
            finally
            {
                max.UseServer("");
            }
        }
    }
}
