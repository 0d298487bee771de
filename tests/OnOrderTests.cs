using System;
using GlobalTypesWM;
using Max.Client;
using Max.ViewRepresentersForStates.Views;
using RepositoryApp.RoundRules;
using TaxiExchangeTypes.Pricing;
using TaxiExchangeTypes.Terminals;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs 13, 14, 17 and 18 against the stand-in: the server's forced sub-states, the taxometer's
    /// fare rule, the journal's acknowledgement and the alert.
    /// </summary>
    [Collection("Program")]
    public class OnOrderTests : IDisposable
    {
        const string Server = "--cmd=13 --cmd=16 --cmd=17 --cmd=18 --cmd=31 --margin=1|0|50|Багаж --taxometer-no-gps --round-type=1 --round=10";
        const string Order = " -desc=\"Ленина 1\" -cost=250 -min=150 -drivercost=200";
        static System.Diagnostics.Process server;
        readonly ProgramFixture max;

        public OnOrderTests(ProgramFixture max)
        {
            this.max = max;
            if (server != max.Server)
            {
                max.UseServer(Server);
                server = max.Server;
            }
            max.LogOn();
        }

        public void Dispose()
        {
            max.LogOff();
        }

        OnOrderSubState SubState { get { return max.Controller.CurrentOnOrderSubState; } }

        void TakeOrder(string id, int sub, string extra = "")
        {
            max.MarkLog();
            max.Send("state OnOrder -id=" + id + " -sub=" + sub + Order + extra);
            Assert.True(max.WaitFor(() => max.State == TerminalState.OnOrder && SubState == (OnOrderSubState)sub));
        }

        [Fact]
        public void ServerForcesTheSubStateOfItsOrderOnlyAndRefusesAnother()
        {
            TakeOrder("o:2", 1);

            max.Send("substate o:9 3");
            Assert.True(max.WaitLog("cSetOnOrderSubStateError"));
            max.Send("substate o:2 2");

            Assert.True(max.WaitFor(() => SubState == OnOrderSubState.HasLeft));
            Assert.True(max.WaitTop<ViewIndicators>());
        }

        [Fact]
        public void JournalStepsAreSentAndOnceTheServerAcknowledgesThemNoneIsLeftUnsent()
        {
            TakeOrder("o:17", 1);
            Assert.True(max.WaitLog("sOrderJournalPartRecived"));
            Assert.True(max.WaitFor(() => OrderJournal.GetUnsendData() == null, onUi: false));
        }

        [Fact]
        public void AlertIsSentAndTheServersAnswerSetsTheTitleBarState()
        {
            max.MarkLog();
            max.Ui(() => max.Controller.RaiseAlert());
            // The stand-in confirms the alert at once (sAlert on).
            Assert.True(max.WaitLog("cSelectedCommandCode"));
            Assert.True(max.WaitLog("[0]=21 [1]=1"));
            Assert.True(max.WaitFor(() => max.Controller.TerminalAlertingState == DriverTerminalClientController.TerminalAlertingStateEnum.Signal));
            max.Send("alert off");
            Assert.True(max.WaitFor(() => max.Controller.TerminalAlertingState == DriverTerminalClientController.TerminalAlertingStateEnum.Normal));
        }

        [Fact]
        public void FareAddsWholeMinutesKilometresAndIdleMinutesRoundedByTheTariff()
        {
            // 5 per minute, 20 per km, 3 per idle minute; km rounded to tenths.
            var tariff = new TaxometerOptionsOnTerminal(0, 0, TaxometerCalculateMode.Mixed, 0, 20, 1, 0, 5, 1, 0, 0, 0, 0, 0, 3, 1, 0,
                RuleType.Up, 1, RuleType.Math, 0.1, RuleType.Math, 1, TaxometerCalcType.ConsiderLastPeriod, "Город");
            tariff.Init();
            tariff.Time = 4.5;
            tariff.Distance = 2.46;
            tariff.Idle = 2.2;

            tariff.Recalc();

            // Only whole periods count, before the minutes are rounded: 4 min (20) + 2 km of the
            // 2.5 rounded to tenths (40) + 2 idle min (6).
            Assert.Equal(66, tariff.TotalCost);
        }
    }
}
