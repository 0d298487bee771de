using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Max.Resources;
using TaxiGlobalTypes.DriverTerminals;
using VelsaLix.Terminals;
using Xunit;

namespace Tests
{
    [Collection("Program")]
    public class ResourcesTests
    {
        readonly ProgramFixture max;

        public ResourcesTests(ProgramFixture max)
        {
            this.max = max;
        }

        [Fact]
        public void ServerResourcesAreKeptShownAndMissingImagesAskedFor()
        {
            string images = Path.Combine(ProgramFixture.Bin, "Images");
            // Earlier runs' copies of icon 22005 are removed so that the program finds it missing
            // and asks the server for it.
            if (Directory.Exists(images))
                foreach (string old in Directory.GetFiles(images, "22005.*.png"))
                    File.Delete(old);
            string png = Path.Combine(Path.GetTempPath(), "max-22005.png");
            using (var bitmap = new Bitmap(8, 8))
                bitmap.Save(png, ImageFormat.Png);
            max.LogOn();

            // An Exchange item's icon (22005) is missing: asked for, then kept in Images/.
            max.MarkLog();
            max.Send("state CustomSelect \"Заказы\" \"1|Биржа|2\"");
            Assert.True(max.WaitLog("cGetResource (17 bytes) [255]=0 [0]=hex:03-55-F5"));
            max.Send("resource 3 22005 6 @" + png);
            // The third number of the resource line shows up in the kept file's name, 22005.6.png.
            Assert.True(max.WaitFor(() => File.Exists(Path.Combine(images, "22005.6.png")), 15, false));

            // A text is kept in resources.dat, read back by its line, and is the work menu's caption.
            max.Send("resource 1 139 7 \"Конец смены\"");
            Assert.True(max.WaitFor(() => ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_COMMAND_EXIT) == "Конец смены", 15, false));
            // resources.dat holds one item per line with its id before a semicolon, and Last picks
            // the newest line for id 139 if older ones remain.
            string line = File.ReadAllLines(ResourceStorage.FILE_NAME).Last(l => l.StartsWith("139;"));
            Assert.Equal("Конец смены", new ResourceItemHandler(line).GetValue_String());
            max.LogOff();
            // After a fresh logon the server sends id 139 again with 0 and another text, and the
            // test still expects the caption kept earlier to be tappable.
            max.LogOn();
            max.Send("resource 1 139 0 \"Выйти\"");
            max.Tap("Конец смены");
            Assert.True(max.WaitFor(() => max.State == TerminalState.Disconnected));
        }

        [Fact]
        public void StringsHashResourceReconnectsWithTheHashInTheLogon()
        {
            string hash = Path.Combine(Path.GetTempPath(), "max-hash.bin");
            File.WriteAllBytes(hash, new byte[] { 0, 0, 0x12, 0x34 });
            max.LogOn();
            max.MarkLog();
            max.Send("resource 1 20007 1 @" + hash);
            // The hash resource makes the program reconnect, and the server's log of the new logon
            // must show a value taken from these bytes.
            Assert.True(max.WaitLog("[9]=4660"));
            // The new connection stays: the server's ping is answered.
            max.MarkLog();
            max.Send("ping");
            Assert.True(max.WaitLog("<- 4095 Ping", 5));
            Assert.Equal(TerminalState.Connected, max.State);
        }
    }
}
