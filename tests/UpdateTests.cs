using System;
using System.IO;
using ClientTypesWM.Forms;
using VelsaLix.Terminals;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The server's update offer (75), answered while connecting. Accepting a good update closes
    /// the program and starts the Updater, so only the refused zip is accepted here.
    /// </summary>
    [Collection("Program")]
    public class UpdateTests
    {
        readonly ProgramFixture max;

        public UpdateTests(ProgramFixture max)
        {
            this.max = max;
        }

        bool WaitMessage(string text)
        {
            // Polls on the program's thread, for up to 20 seconds, for a message form on top whose
            // text contains the given words.
            return max.WaitFor(() => max.Top is MessageForm && ((MessageForm)max.Top).Message.Contains(text), 20);
        }

        void Offer(string options)
        {
            max.UseServer("--state=none " + options);
            max.MarkLog();
            max.Tap("Подключиться");
            Assert.True(max.WaitLog("cConfirmConnect"));
            max.Send("needupdate");
            Assert.True(WaitMessage("Необходимо обновить терминал"));
        }

        [Fact]
        public void DecliningTheUpdateOfferDisconnects()
        {
            try
            {
                Offer("");
                max.Tap("Нет");
                Assert.True(max.WaitLog("terminal disconnected"));
                // The short wait only checks that no update request reached the server after the
                // refusal.
                Assert.False(max.WaitLog("cManualRequestUpdate", 1));
                Assert.Equal(TerminalState.Disconnected, max.State);
            }
            finally
            {
                max.UseServer("");
            }
        }

        [Fact]
        public void AcceptedUpdateIsReceivedInPartsAndAnEntryOutsideUpdatesIsRefused()
        {
            string zip = Path.Combine(Path.GetTempPath(), "max-bad-update.zip");
            string received = Path.Combine(ProgramFixture.Bin, "max-bad-update.zip");
            string updates = Path.Combine(ProgramFixture.Bin, "Updates");
            using (var archive = new Ionic.Zip.ZipFile())
            {
                // Random bytes from a fixed seed barely compress, so the archive stays large
                // enough to travel in several parts, and every run builds the same file.
                var big = new byte[40000];
                new Random(1).NextBytes(big);
                archive.AddEntry("Updater.exe", big);
                // A name with .. would land outside Updates if extracted, and the program is
                // expected to refuse it with the message checked below.
                archive.AddEntry("../evil.txt", "evil");
                archive.Save(zip);
            }
            try
            {
                Offer("--update=" + zip);
                max.Tap("Да");
                Assert.True(WaitMessage("недопустимый путь: ../evil.txt"));
                Assert.True(max.WaitLog("[1]=2 [2]=3"));
                Assert.Equal(File.ReadAllBytes(zip), File.ReadAllBytes(received));
                // Nothing from the refused archive is left in Updates, not even the valid
                // Updater.exe.
                Assert.Empty(Directory.GetFileSystemEntries(updates));
                Assert.False(File.Exists(Path.Combine(ProgramFixture.Bin, "evil.txt")));
                max.Tap("ОК");
                Assert.True(WaitMessage("Выполняется загрузка обновления"));
            }
            finally
            {
                var notice = max.Top as MessageForm; // the updating notice stays after a failed update
                if (notice != null)
                    max.Ui(notice.CloseInternal);
                max.UseServer("");
                File.Delete(received);
                if (Directory.Exists(updates))
                    Directory.Delete(updates, true);
            }
        }
    }
}
