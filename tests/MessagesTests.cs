/*
 * Checks two message flows on the Connected screen. A text typed by the driver must be logged as a
 * cMessageFromTerminal carrying that text, and the Connected view must return. A message from the
 * server, once the driver closes it, must leave its view with no command code logged.
 */
using Max.ViewRepresentersForStates.Views;
using Xunit;

namespace Tests
{
    [Collection("Program")]
    public class MessagesTests
    {
        readonly ProgramFixture max;

        public MessagesTests(ProgramFixture max)
        {
            this.max = max;
        }

        [Fact]
        public void TypedMessageIsSentToTheServer()
        {
            max.LogOn();
            // Resource 148 supplies the caption of the message button. Connected is then sent
            // again after the resource.
            max.Send("resource 1 148 1 Сообщение");
            max.Send("state Connected");
            // Keeps retrying the tap until the button exists: a Tap that throws counts as not yet.
            Assert.True(max.WaitFor(() => { try { max.Tap("Сообщение"); return true; } catch { return false; } }, 15, false));
            Assert.True(max.WaitTop<ViewSendStandartMessage>());
            max.MarkLog();
            max.Ui(() => ((ViewSendStandartMessage)max.Top).EditingText = "Пробка");
            max.Tap("Отправить");
            Assert.True(max.WaitLog("cMessageFromTerminal (26 bytes) [255]=0 [0]=\"Пробка\""));
            Assert.True(max.WaitTop<ViewConnected>());
        }

        [Fact]
        public void ServerMessageIsClosedByTheDriver()
        {
            max.LogOn();
            max.Send("message \"Подъезжайте к вокзалу\" -caption=Диспетчер");
            Assert.True(max.WaitTop<ViewCustomizingMessage>());
            max.MarkLog();
            max.Tap("Закрыть");
            Assert.True(max.WaitFor(() => !(max.Top is ViewCustomizingMessage)));
            // No command code may be logged within 2 after the message is closed.
            Assert.False(max.WaitLog("<- 58 cSelectedCommandCode", 2));
        }
    }
}
