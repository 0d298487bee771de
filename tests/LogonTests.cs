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
    }
}
