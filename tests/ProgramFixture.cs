using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ClientTypesWM.BaseControls;
using ClientTypesWM.BaseControls.List;
using Max;
using Max.Client;
using VelsaLix.Terminals;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Max.exe as its user runs it: Program.Main on its own thread, with terminal.mto in the
    /// program's folder pointing at the dispatch server's stand-in (stubs/server) on a free
    /// loopback port. Program.Main runs once a process, so every test of the running program
    /// shares it (collection "Program") and brings it to the state it needs.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string Root = Path.GetFullPath(Path.Combine(Bin, "..", "..", "..", ".."));

        Thread main;
        readonly List<string> log = new List<string>();
        int mark;
        public Exception MainError;
        public Process Server;
        public int Port;

        public ProgramFixture()
        {
            Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", Path.Combine(Root, "stubs", "native", "asoundrc"));
            foreach (string file in new[] { "resources.dat", "tables.dat", "OrderJournalStore.dat" })
                File.Delete(Path.Combine(Bin, file));
            Server = StartServer(out Port);
            File.WriteAllText(Path.Combine(Bin, "terminal.mto"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                "<add key=\"servers\" value=\"127.0.0.1:" + Port + "\" /><add key=\"login\" value=\"driver7\" />" +
                "<add key=\"password\" value=\"secret\" /></appSettings></configuration>");

            Environment.SetEnvironmentVariable("COREDLL_STUB_LOG", CoredllLog);
            Start();
        }

        public static readonly string CoredllLog = Path.Combine(Bin, "coredll.log");
        static readonly string resourcesFile = Max.Resources.ResourceStorage.FILE_NAME, tablesFile = Max.Resources.TablesStorage.FILE_NAME;

        /// <summary>
        /// Starts Program.Main, as the program's start does (Main puts the program's folder in
        /// front of the data files' names).
        /// </summary>
        public void Start()
        {
            Max.Resources.ResourceStorage.FILE_NAME = resourcesFile;
            Max.Resources.TablesStorage.FILE_NAME = tablesFile;
            Program.mainForm = null;
            main = new Thread(() => { try { typeof(MainForm).Assembly.EntryPoint.Invoke(null, null); } catch (Exception e) { MainError = e; } });
            main.Start();
            Assert.True(WaitFor(() => Program.mainForm != null && Program.mainForm.IsHandleCreated, 30, false), "The main form was not made. " + MainError);
        }

        public bool Ended(int seconds)
        {
            return main.Join(seconds * 1000);
        }

        /// <summary>
        /// The stand-in server, started with the given options; its log is kept for WaitLog.
        /// </summary>
        public Process StartServer(out int port, string options = "")
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "DispatchServer.exe") + "\" " + port + " " + options)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            });
            server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (log) log.Add(e.Data); };
            server.BeginOutputReadLine();
            int listening = port;
            Assert.True(WaitFor(() => { lock (log) return log.Any(l => l.Contains("listening on 127.0.0.1:" + listening)); }, 30, false));
            return server;
        }

        public DriverTerminalClientController Controller { get { return Program.taxiClientController; } }

        public TerminalState State { get { return Program.statesController.CurrentState; } }

        public T Ui<T>(Func<T> func)
        {
            return (T)Program.mainForm.Invoke(func);
        }

        /// <summary>
        /// Runs the action on the program's thread; a program that does not get to it within a
        /// minute fails the test instead of blocking the run.
        /// </summary>
        public void Ui(Action action)
        {
            IAsyncResult call = Program.mainForm.BeginInvoke(action);
            Assert.True(call.AsyncWaitHandle.WaitOne(60000), "The program does not answer");
            Program.mainForm.EndInvoke(call);
        }

        /// <summary>
        /// The form on top: the last visible screen opened over the main form.
        /// </summary>
        public UIForm Top
        {
            get { return Ui(() => TopForm); }
        }

        static UIForm TopForm
        {
            get { return Application.OpenForms.OfType<UIForm>().LastOrDefault(f => f.Visible && !(f is MainForm)) ?? Program.mainForm; }
        }

        static IEnumerable<UIElement> Elements(IEnumerable<UIElement> elements)
        {
            foreach (UIElement element in elements)
            {
                yield return element;
                if (element is Canvas)
                    foreach (UIElement child in Elements(((Canvas)element).Children))
                        yield return child;
            }
        }

        static void Call(Control control, string method, object args)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new[] { args });
        }

        /// <summary>
        /// Taps the button with this caption on the form on top, as a finger would: a soft key
        /// of the menu bar by its key, a button or a row of a list at its middle.
        /// </summary>
        public void Tap(string caption)
        {
            // The terminal drops a command within a second of the last one, on a form or in the controller.
            DateTime last = new[] { Max.Controls.CustomizingForm.lastProcessCommandTimestamp, DriverTerminalClientController.lastProcessCommandTimestamp }.Max();
            TimeSpan wait = last.AddMilliseconds(GlobalTypesWM.TerminalTimeUtils.COMMANDS_TIMEOUT_MILLISEC + 100) - GlobalTypesWM.TerminalTimeUtils.GetCurrentTime();
            if (wait > TimeSpan.Zero)
                Thread.Sleep(wait);
            Ui(() =>
            {
                UIForm form = TopForm;
                var seen = new List<string>();
                foreach (UIElement element in Elements(form.Canvas.Children))
                {
                    var bar = element as MenuBar;
                    if (bar != null && bar.Height > 0)
                    {
                        for (int i = 0; i < bar.MenuItemsOnScreen; i++)
                        {
                            seen.Add(bar.Items[i].Text);
                            if (bar.Items[i].Text == caption && (i == 0 || i == bar.MenuItemsOnScreen - 1))
                            {
                                Call(form, "OnKeyDown", new KeyEventArgs(i == 0 ? Keys.F1 : Keys.F2));
                                return;
                            }
                        }
                    }
                    var rows = element as OwnerDrawList;
                    if (rows != null && rows.Visible)
                    {
                        foreach (OwnerDrawListItem item in rows.Items)
                        {
                            seen.Add(item.Text);
                            if (item.Text == caption)
                            {
                                Press(form, item.Rect.Left + item.Rect.Width / 2, item.Rect.Top + item.Rect.Height / 2);
                                return;
                            }
                        }
                    }
                    var list = element as ButtonsList;
                    if (list != null && list.Visible)
                    {
                        foreach (ButtonsListItem item in list.MenuItems)
                        {
                            seen.Add(item.Text);
                            if (item.Text == caption)
                            {
                                Press(form, item.Left + item.Width / 2, item.Top + item.Height / 2);
                                Call(form, "OnClick", EventArgs.Empty);
                                return;
                            }
                        }
                    }
                }
                throw new InvalidOperationException(string.Format("No \"{0}\" on {1}: {2}", caption, form.GetType().Name, string.Join(", ", seen)));
            });
        }

        static void Press(UIForm form, int x, int y)
        {
            var at = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            Call(form, "OnMouseDown", at);
            Call(form, "OnMouseUp", at);
        }

        public void Key(Keys key)
        {
            Ui(() => Call(TopForm, "OnKeyDown", new KeyEventArgs(key)));
        }

        /// <summary>
        /// A command line for the stand-in server (its `help` lists them).
        /// </summary>
        public void Send(string line)
        {
            Server.StandardInput.WriteLine(line);
            Server.StandardInput.Flush();
        }

        /// <summary>
        /// A state line for the stand-in server, waited for until the program has shown the state:
        /// a packet that comes while it shows one (ShowView pumps events) is taken in the middle of
        /// the change.
        /// </summary>
        public void SendState(string line)
        {
            int changes = 0;
            OnChangedStateDelegate changed = (oldState, info) => changes++;
            Controller.OnChangeState += changed;
            try
            {
                Send(line);
                Assert.True(WaitFor(() => changes > 0, 30, false), "No state change: " + line);
            }
            finally
            {
                Controller.OnChangeState -= changed;
            }
        }

        /// <summary>
        /// Only log lines after this call count for WaitLog.
        /// </summary>
        public void MarkLog()
        {
            lock (log) mark = log.Count;
        }

        public bool WaitLog(string text, int seconds = 15)
        {
            return WaitFor(() => { lock (log) return log.Skip(mark).Any(l => l.Contains(text)); }, seconds, false);
        }

        public bool WaitFor(Func<bool> condition, int seconds = 15, bool onUi = true)
        {
            for (var until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; Thread.Sleep(100))
                if (onUi ? Ui(condition) : condition())
                    return true;
            return false;
        }

        public bool WaitTop<T>(int seconds = 15) where T : UIForm
        {
            return WaitFor(() => TopForm is T, seconds);
        }

        /// <summary>
        /// Logs on from the Disconnected screen, as the driver does, and waits for the state the
        /// server sets.
        /// </summary>
        public void LogOn(TerminalState state = TerminalState.Connected)
        {
            if (State != TerminalState.Disconnected && State != TerminalState.Unknown)
                return;
            Assert.True(WaitTop<Max.ViewRepresentersForStates.Views.ViewDisconnected>());
            Tap("Подключиться");
            Assert.True(WaitFor(() => State == state, 40), "Not logged on: " + State);
        }

        /// <summary>
        /// Back to the Disconnected screen, by the server's Disconnected state.
        /// </summary>
        public void LogOff()
        {
            if (State == TerminalState.Disconnected)
                return;
            Send("state Disconnected");
            Assert.True(WaitFor(() => State == TerminalState.Disconnected, 20), "Not logged off: " + State);
        }

        /// <summary>
        /// Logged off, the terminal is pointed at a new stand-in server started with these options.
        /// </summary>
        public void UseServer(string options)
        {
            LogOff();
            if (!Server.HasExited)
                Server.Kill();
            Server = StartServer(out Port, options);
            Controller.Options.SetValue("servers", "127.0.0.1:" + Port, true);
        }

        public void Dispose()
        {
            if (Program.mainForm != null)
                Ui(() => Program.mainForm.CloseInternal());
            main.Join(20000);
            if (!Server.HasExited)
                Server.Kill();
        }
    }

    [CollectionDefinition("Program", DisableParallelization = true)]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
