/*
 * Drives the running client through server-sent screens, pop-up lists and input forms, checking
 * what it shows and what it sends back. Each test logs on, pushes scripted server messages through
 * the shared fixture and waits for the expected top form or log line. Log checks follow a MarkLog
 * call, so they only match traffic produced after that point in the test. Form fields are changed
 * through Ui, and buttons are pressed through the retrying Tap helper.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClientTypesWM.BaseControls;
using Max.ViewRepresentersForStates.Views;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Server-driven screens, pop-up lists from tables and input values.
    /// </summary>
    [Collection("Program")]
    public class ScreensTests
    {
        /// <summary>
        /// Shared with the other tests in the "Program" collection, so each test leaves the client
        /// in a known state.
        /// </summary>
        readonly ProgramFixture max;

        public ScreensTests(ProgramFixture max)
        {
            this.max = max;
        }

        ViewCustomizingList List { get { return (ViewCustomizingList)max.Top; } }

        /// <summary>
        /// Taps until it takes: a screen ignores keys for a moment after a command
        /// (TerminalTimeUtils.COMMANDS_TIMEOUT_MILLISEC).
        /// </summary>
        bool Tap(string caption, System.Func<bool> done)
        {
            // Each round presses the button only while the goal is unmet, then checks the goal
            // again. An InvalidOperationException from Tap is swallowed so the wait keeps retrying
            // instead of failing the test on the first miss.
            return max.WaitFor(() => { if (!done()) try { max.Tap(caption); } catch (System.InvalidOperationException) { } return done(); }, 15, false);
        }

        /// <summary>
        /// Takes the most recently opened ViewInput, which is the one in front when forms are
        /// stacked.
        /// </summary>
        ViewInput Input { get { return Application.OpenForms.OfType<ViewInput>().Last(); } }

        [Fact]
        public void CustomSelectTakesUpdatesAndSendsTheChoice()
        {
            max.LogOn();
            max.Send("state CustomSelect \"Выбор района\" \"1|Центр\" \"2|Вокзал\" \"3|Аэропорт\" -left=10 -right=7 -text=10|Взять");
            Assert.True(max.WaitTop<ViewCustomizingList>());
            max.Send("update add|4|Порт");
            max.Send("info \"Смена 2\" -state=17");
            // Passes only once both the added fourth item and the new caption from the info
            // message have reached the list.
            Assert.True(max.WaitFor(() => List.List.Items.Count == 4 && List.GlobalCaption == "Смена 2"));
            max.MarkLog();
            max.Ui(() => List.List.SelectItem(List.List.Items.FindIndex(i => i.Text == "Вокзал")));
            Assert.True(Tap("Взять", () => !(max.Top is ViewCustomizingList)));
            // The chosen item's key "2" is sent as character code 50. [2]=10 matches the
            // -left/-text command code 10, and [1]=0 because no -list number was given.
            Assert.True(max.WaitLog("cClientSelectListItem (26 bytes) [255]=0 [0]=50(\"2\") [1]=0 [2]=10"));

            max.Send("state CustomMessage \"Внимание\" \"Проверка связи\" -left=6 -text=6|Да");
            Assert.True(max.WaitTop<ViewCustomizingMessage>());
            // A short log wait is the goal here, so the tap is repeated until the reply for
            // command 6 is seen.
            Assert.True(Tap("Да", () => max.WaitLog("cSelectedCommandCode (15 bytes) [255]=0 [0]=6", 1)));
            Assert.True(max.WaitLog("cSelectedCommandCode (15 bytes) [255]=0 [0]=6"));
            max.SendState("state Connected");
        }

        [Fact]
        public void IndicatorsScreenClosedByTheDriverLetsTheNextStateShow()
        {
            max.LogOn();
            max.Send("state Indicators \"Баланс\" \"Баланс, руб: |1250|\" -left=22 -right=7 -text=22|Обновить");
            Assert.True(max.WaitTop<ViewIndicators>());
            // The driver closes the screen with its own button, not the server-supplied "Обновить"
            // command.
            Assert.True(Tap("Закрыть", () => !(max.Top is ViewIndicators)));
            max.Send("info \"Смена 3\" -state=22");
            max.SendState("state Connected");
            Assert.True(max.WaitTop<ViewConnected>(30));
        }

        [Fact]
        public void PopUpListOfAMissingTableIsAskedForKeptAndChosen()
        {
            max.LogOn();
            max.SendState("state Connected");
            Assert.True(max.WaitTop<ViewConnected>(30));
            // The -nosend flag registers the table with the test server without pushing it, so the
            // client does not have it yet.
            max.Send("table 41 5 \"Районы\" \"1|Центр\" \"2|Север\" -nosend");
            max.MarkLog();
            max.Send("list \"Район\" -list=7 -table=41|5 -left=10 -text=10|Взять");
            // The list refers to table 41 version 5, which the client lacks, so it must request it
            // before showing the list.
            Assert.True(max.WaitLog("cGetTableData"), "asked");
            Assert.True(max.WaitFor(() => max.Top is ViewCustomizingList && List.List.Items.Count == 2));
            Assert.True(File.Exists(Path.Combine(ProgramFixture.Bin, "tables.dat")));
            max.Ui(() => List.List.SelectItem(1));
            Assert.True(Tap("Взять", () => !(max.Top is ViewCustomizingList)));
            // The list number 7 from -list=7 now shows up as [1]=7.
            Assert.True(max.WaitLog("cClientSelectListItem (26 bytes) [255]=0 [0]=50(\"2\") [1]=7 [2]=10"));
        }

        [Fact]
        public void InputValuesAreSentOnceRequiredFieldsAreFilled()
        {
            max.LogOn();
            max.SendState("state Connected");
            Assert.True(max.WaitTop<ViewConnected>(30));
            // The "*" in "Заметка*" marks the text field as required, so the first attempt to
            // finish must be refused.
            max.Send("input \"Заправка\" \"num|1|Литры\" \"str|2|Заметка*|50|\" -ok=Готово");
            Assert.True(max.WaitTop<ViewInput>());
            max.MarkLog();
            // With the required field empty, pressing "Готово" brings up a message instead of
            // sending.
            Assert.True(Tap("Готово", () => max.Top is ViewCustomizingMessage));
            Assert.True(Tap("Закрыть", () => max.Top is ViewInput));
            // Fills the required field (index 1) on the UI thread so the next "Готово" can
            // succeed.
            max.Ui(() => Input.InputValueInfos[1].DefaultValue = "Пробка");
            Assert.True(Tap("Готово", () => !(max.Top is ViewInput)));
            Assert.True(max.WaitLog("cInputValues"));
        }

        [Fact]
        public void InputFormUnderAPopUpListIsClosedWhenTheServerChangesTheState()
        {
            max.LogOn();
            max.Send("input \"Заправка\" \"num|1|Литры\" -ok=Готово");
            Assert.True(max.WaitTop<ViewInput>());
            ViewInput input = Input;
            max.Send("list \"Район\" -list=8 \"1|Центр\" -left=10 -text=10|Взять");
            Assert.True(max.WaitTop<ViewCustomizingList>());

            // One state change has to close both the list and the input form stacked beneath it.
            max.Send("state Connected");

            Assert.True(max.WaitTop<ViewConnected>());
            // The saved form reference is used because a disposed input form is no longer listed
            // in Application.OpenForms.
            Assert.True(max.WaitFor(() => input.IsDisposed));
        }

        [Fact]
        public void NumberFieldRefusesTextAndSendsNothing()
        {
            max.LogOn();
            max.SendState("state Connected");
            Assert.True(max.WaitTop<ViewConnected>(30));
            max.Send("input \"Заправка\" \"num|1|Литры\" -ok=Готово");
            Assert.True(max.WaitTop<ViewInput>());
            max.MarkLog();
            // "12a" is not a number, so "Готово" should open a complaint instead of sending
            // values.
            max.Ui(() => Input.InputValueInfos[0].DefaultValue = "12a");
            Assert.True(Tap("Готово", () => !(max.Top is ViewInput)));
            // Nothing may be sent while the number is invalid.
            Assert.False(max.WaitLog("cInputValues", 2));
            max.Ui(() => Input.InputValueInfos[0].DefaultValue = "12");
            // Dismissing the complaint returns to the still-open input form, now holding the valid
            // "12".
            Assert.True(Tap("ОК", () => max.Top is ViewInput));
            Assert.True(Tap("Готово", () => !(max.Top is ViewInput)));
            Assert.True(max.WaitLog("cInputValues"));
        }
    }
}
