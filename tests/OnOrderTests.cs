/*
 * Each test starts logged on against a server run with the Server arguments, and Dispose logs off
 * after each test. The static server field holds the process this class started. The constructor
 * restarts the server only when the fixture's process differs, as it does after another class has
 * called UseServer. TakeOrder has the server put the terminal on order in a given sub-state and
 * waits until the controller shows both. Modal and Menu open views that block until closed on a
 * background task, and act on them once they are on top.
 */
using System;
using ClientTypesWM.BaseControls;
using ClientTypesWM.Forms;
using GlobalTypesWM;
using Max.Controls;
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
    /// On order, against the stand-in: sub-states by the driver's buttons and forced by the
    /// server, paid waiting, the taxometer's idle toggle and fare rule, a pricing change, extras and the manual
    /// cost floor, the journal's acknowledgement and the alert.
    /// </summary>
    [Collection("Program")]
    public class OnOrderTests : IDisposable
    {
        /// <summary>
        /// The --margin value carries the 50 that the extra test expects to be added to the fare.
        /// </summary>
        const string Server = "--cmd=13 --cmd=16 --cmd=17 --cmd=18 --cmd=31 --margin=1|0|50|Багаж --taxometer-no-gps --round-type=1 --round=10";
        /// <summary>
        /// -drivercost=200 is the figure the refusal message in the manual cost test names.
        /// </summary>
        const string Order = " -desc=\"Ленина 1\" -cost=250 -min=150 -drivercost=200";
        static System.Diagnostics.Process server;
        readonly ProgramFixture max;

        public OnOrderTests(ProgramFixture max)
        {
            this.max = max;
            // Compares Process references, so the restart happens only when the fixture now runs a
            // different server process.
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
            // Waits until the state is OnOrder and the sub-state equals sub cast to
            // OnOrderSubState.
            Assert.True(max.WaitFor(() => max.State == TerminalState.OnOrder && SubState == (OnOrderSubState)sub));
        }

        [Fact]
        public void ServerForcesTheSubStateOfItsOrderOnlyAndRefusesAnother()
        {
            TakeOrder("o:2", 1);

            // o:9 is not the current order, so the program answers with an error. The same command
            // for o:2 is then accepted and gives HasLeft.
            max.Send("substate o:9 3");
            Assert.True(max.WaitLog("cSetOnOrderSubStateError"));
            max.Send("substate o:2 2");

            Assert.True(max.WaitFor(() => SubState == OnOrderSubState.HasLeft));
            Assert.True(max.WaitTop<ViewIndicators>());
        }

        [Fact]
        public void DriverTakesTheOrderThroughItsSubStatesAndEachCommandGoesToTheServer()
        {
            TakeOrder("o:13", 1);
            // Each step holds a caption, the command code expected in the log and the sub-state
            // that should follow.
            foreach (var step in new[] { ("Выехал", 13, OnOrderSubState.HasLeft), ("Подъехал", 16, OnOrderSubState.Waiting),
                ("С клиентом", 17, OnOrderSubState.WithClient), ("Заказ завершен", 18, OnOrderSubState.Complited) })
            {
                Press(step.Item1);
                Assert.True(max.WaitFor(() => SubState == step.Item3), step.Item1);
                // The space after the code keeps, for example, 13 from matching a longer number
                // that starts with it.
                Assert.True(max.WaitLog("cSelectedCommandCode (23 bytes) [255]=0 [0]=" + step.Item2 + " "), step.Item1);
            }
        }

        [Fact]
        public void ArrivalLateByMoreThanTheFreeWaitIsChargedAsPaidWaitingWhenTheClientIsIn()
        {
            // Notified 4.5 minutes after the arrival time, with no free minutes: 5 paid minutes at 10.
            TakeOrder("o:19", 3, " -arrive=-4.5 -wait=10|1|0|0");
            max.Send("notified");
            // Waits, off the UI thread, until ArriveDelta shows the driver more than four minutes
            // late before pressing.
            Assert.True(max.WaitFor(() => max.Controller.ArriveDelta.TotalMinutes < -4, onUi: false));

            Press("С клиентом");

            Assert.True(max.WaitTop<ViewOnOrder_WaitCost>());
            Assert.Equal(50, OrderJournal.WaitCost);
        }

        [Fact]
        public void StopPutsTheTaxometerIntoIdleAndContinueBringsItBack()
        {
            TakeOrder("o:14", 4, Tariff);
            Assert.True(max.WaitTop<ViewTaxometer>());
            // Remembers the interval type before the stop, so the test can check that continuing
            // restores it.
            var mode = max.Controller.Taxometer.CurrentIntervalType;

            Menu<ViewTaxometer>("Остановка");
            Assert.True(max.WaitFor(() => max.Controller.Taxometer.CurrentIntervalType == TaxometerIntervalType.Idle));
            Press("Продолжить");

            Assert.True(max.WaitFor(() => max.Controller.Taxometer.CurrentIntervalType == mode));
        }

        [Fact]
        public void PricingChangeIsAnnouncedAndItsMinimalFareApplied()
        {
            TakeOrder("o:15", 4, Tariff);
            Assert.True(max.WaitTop<ViewTaxometer>());

            // Sends new pricing for the same order and sub-state, with a minimum of 400 and the
            // same tariff. TotalCost must rise to 400, and a message must announce the change.
            max.Send("pricing -id=o:15 -sub=4 -min=400" + Tariff);

            Assert.True(max.WaitFor(() => max.Controller.TotalCost == 400));
            Assert.True(max.WaitFor(() => ShownText.Contains("Оператором изменена стоимость заказа")));
            max.Tap("Закрыть");
            Press("Заказ завершен");
            Assert.True(max.WaitTop<ViewCompliteOrderInfo>());
        }

        [Fact]
        public void ExtraRaisesTheFareAndAManualCostBelowTheMinimumIsRefused()
        {
            TakeOrder("o:16", 4, " -fix");
            Press("Заказ завершен");
            Assert.True(max.WaitTop<ViewCompliteOrderInfo>());
            // Records the cost before the extra, so the test can check a rise of exactly 50.
            double cost = max.Controller.TotalCost;

            // In the selector, Down moves one entry before "Выбрать" is tapped.
            Menu<ViewSelector>("Добавить наценку", () => { max.Key(System.Windows.Forms.Keys.Down); max.Tap("Выбрать"); });
            Assert.True(max.WaitFor(() => max.Controller.TotalCost == cost + 50));
            // Enters a manual cost of 100, below 200. It must be refused and leave the cost at
            // cost+50.
            Menu<ViewQueryInput>("Задать стоимость вручную", () => { max.Ui(() => ((ViewQueryInput)max.Top).EditingText = "100"); max.Tap("OK"); });

            Assert.True(max.WaitFor(() => ShownText.Contains("не может быть меньше 200")));
            Assert.Equal(cost + 50, max.Controller.TotalCost);
            max.Tap("Закрыть");
        }

        [Fact]
        public void JournalStepsAreSentAndOnceTheServerAcknowledgesThemNoneIsLeftUnsent()
        {
            TakeOrder("o:17", 1);
            Assert.True(max.WaitLog("sOrderJournalPartRecived"));
            // GetUnsendData returning null means the journal holds nothing left to send; this is
            // polled off the UI thread.
            Assert.True(max.WaitFor(() => OrderJournal.GetUnsendData() == null, onUi: false));
        }

        void Press(string caption)
        {
            max.MarkLog();
            max.Tap(caption);
        }

        const string Tariff = " -tax.min=5 -tax.permin=1 -tax.km=20 -tax.perkm=1 -tax.idle=3 -tax.peridle=1 -tax.roundmin=1 -tax.roundkm=0.1 -tax.roundprice=1";

        /// <summary>
        /// Runs open, which waits on a modal view of type T, and while T is on top runs onView on it.
        /// </summary>
        void Modal<T>(Action open, Action onView)
        {
            // open runs on a pool task because it waits until the modal view closes. Meanwhile the
            // test thread waits for T to come on top.
            var opened = System.Threading.Tasks.Task.Run(open);
            Assert.True(max.WaitFor(() => max.Top is T), typeof(T).Name);
            System.Threading.Thread.Sleep(500); // laid out
            onView();
            // Allows 15000 ms for open to return, which means for the view to have closed.
            Assert.True(opened.Wait(15000), typeof(T).Name + " still open");
        }

        /// <summary>
        /// Opens the "Дополнительно" menu. Without onView it just taps the item. With onView the
        /// item opens a modal T, and onView runs on it while the menu's own modal call is still
        /// waiting.
        /// </summary>
        void Menu<T>(string item, Action onView = null)
        {
            Modal<ButtonsMenuForm>(() => Press("Дополнительно"), () =>
            {
                if (onView == null) max.Tap(item);
                else Modal<T>(() => max.Tap(item), onView);
            });
        }

        /// <summary>
        /// Reads, on the UI thread, the text of the first list row of a CustomizingFormMessage on
        /// top. It gives an empty string when any other view is on top.
        /// </summary>
        string ShownText { get { return max.Ui(() => max.Top is CustomizingFormMessage ? ((OwnerDrawList)((CustomizingFormMessage)max.Top).ContainerElement).Items[0].Text : ""); } }

        [Fact]
        public void AlertIsSentAndTheServersAnswerSetsTheTitleBarState()
        {
            max.MarkLog();
            max.Ui(() => max.Controller.RaiseAlert());
            // The stand-in confirms the alert at once (sAlert on).
            Assert.True(max.WaitLog("cSelectedCommandCode"));
            Assert.True(max.WaitLog("[0]=21 [1]=1"));
            // Once the server has confirmed the alert, the title bar state turns to Signal; "alert
            // off" returns it to Normal.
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
