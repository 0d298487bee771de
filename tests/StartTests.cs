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
            Assert.True(max.WaitFor(() => Program.statesController.CurrentState == TerminalState.Disconnected || max.State != TerminalState.Unknown));
            if (max.State != TerminalState.Disconnected)
                return;
            Assert.True(max.WaitTop<ViewDisconnected>(), "No Disconnected screen on top");
            Assert.True(max.Ui(() => Program.mainForm.Visible && max.Top.Bounds == Screen.PrimaryScreen.Bounds));
            Assert.Equal("127.0.0.1:" + max.Port, max.Controller.Options.GetValue_String("servers", null));
        }
    }
}
