using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Max;
using Max.ViewRepresentersForStates.Views;
using Xunit;

namespace Tests
{
    [CollectionDefinition("Start", DisableParallelization = true)]
    public class StartCollection { }

    [Collection("Start")]
    public class StartTests
    {
        [Fact]
        public void ProgramStartsOnTheDisconnectedScreen()
        {
            // The ALSA stand-in, so that a signal played while starting returns at once.
            Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", Path.GetFullPath(Path.Combine(
                Path.GetDirectoryName(typeof(StartTests).Assembly.Location), "../../../../stubs/native/asoundrc")));
            Assembly max = typeof(MainForm).Assembly;
            Type program = max.GetType("Max.Program");
            Exception err = null;
            var run = new Thread(() => { try { max.EntryPoint.Invoke(null, null); } catch (Exception e) { err = e; } });
            run.Start();

            MainForm mainForm = null;
            string shown = null;
            for (int i = 0; i < 300 && shown == null && err == null; i++)
            {
                Thread.Sleep(100);
                mainForm = (MainForm)program.GetField("mainForm").GetValue(null);
                if (mainForm == null || !mainForm.IsHandleCreated)
                    continue;
                shown = (string)mainForm.Invoke(new Func<string>(() =>
                {
                    ViewDisconnected view = Application.OpenForms.OfType<ViewDisconnected>().FirstOrDefault(f => f.Visible);
                    var states = (Max.Client.StatesController)program.GetField("statesController").GetValue(null);
                    return view == null ? null : string.Format("{0} {1} {2}",
                        states.CurrentState, mainForm.Visible, view.Bounds == Screen.PrimaryScreen.Bounds);
                }));
            }
            if (mainForm != null)
                mainForm.Invoke(new Action(mainForm.CloseInternal));

            Assert.True(shown != null, "No Disconnected screen shown. " + err);
            Assert.Equal("Disconnected True True", shown);
            Assert.True(run.Join(20000), "Program.Main did not return after the main form closed");
        }
    }
}
