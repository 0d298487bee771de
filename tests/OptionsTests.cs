/*
 * Every test starts on the Disconnected screen, because the constructor logs off and waits for
 * ViewDisconnected. Tests tap through the option pages, then check both the saved terminal.mto
 * file read by Mto and the live StyleProvider. Tests that change settings put back the colour
 * scheme, the servers or the login and password in finally, so later tests in the collection log
 * on as before. ServerAndPort calls the controller's private GetServerAndPort through reflection
 * and turns its out values into one string.
 */
using System;
using System.IO;
using System.Reflection;
using ClientTypesWM.BaseControls;
using ClientTypesWM.Forms;
using ClientTypesWM.UI.ColorSchemes;
using Max;
using GlobalTypesWM;
using Max.ViewRepresentersForStates.Views;
using Max.ViewRepresentersForStates.Views.Options;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Options pages and about from the Disconnected screen; exit is in StartTests.
    /// </summary>
    [Collection("Program")]
    public class OptionsTests
    {
        readonly ProgramFixture max;

        public OptionsTests(ProgramFixture max)
        {
            this.max = max;
            max.LogOff();
            Assert.True(max.WaitTop<ViewDisconnected>(), "On top: " + max.Top);
        }

        /// <summary>
        /// Reads the file each time it is used, so every check sees what the last apply wrote.
        /// </summary>
        string Mto { get { return File.ReadAllText(Path.Combine(ProgramFixture.Bin, "terminal.mto")); } }

        [Fact]
        public void InterfacePageSavesAndAppliesFontSizes()
        {
            max.Tap("Настройки");
            max.Tap("Интерфейс");
            Assert.True(max.WaitTop<OptionsInterface>());
            var page = (OptionsInterface)max.Top;
            // A tap on a list row repaints the page: the list hands its Invalidate on to the form.
            bool repainted = false;
            // Both the subscription and the call run on the UI thread. The handler sets the flag,
            // and the flag is checked afterwards.
            max.Ui(() => { page.Invalidated += (s, e) => repainted = true; page.List.OnInvalidate(); });
            Assert.True(repainted);
            // Sets the values on the page directly instead of through taps.
            max.Ui(() => { page.ButtonsFontSize = 12; page.TitleFontSize = 11; });
            max.Tap("Применить");
            // The button size is checked in the saved file, and the title size is checked as
            // already applied to StyleProvider.
            Assert.Contains("key=\"INTERFACE_BUTTON_FONT_SIZE\" value=\"12\"", Mto);
            Assert.Equal(11, StyleProvider.TitleFontSize);
            max.Tap("Назад");
        }

        [Fact]
        public void ThemePageAppliesTheSchemeTappedOn()
        {
            try
            {
                max.Tap("Настройки");
                max.Tap("Тема");
                Assert.True(max.WaitTop<OptionsColorScheme>());
                var page = (OptionsColorScheme)max.Top;
                max.Tap("Ночь");
                // Waits until the page's scheme id is Night and the row at index 1 is drawn
                // selected.
                Assert.True(max.WaitFor(() => page.CurrentColorSchemeId == (int)Style.Night && page.List.Items[1].ItemState == DrawItemState.Selected));
                max.Tap("Применить");
                Assert.True(max.WaitTop<Options>());
                Assert.Contains("key=\"COLOR_SCHEME\" value=\"1\"", Mto);
                // Compares the type of the active provider with that of the Night provider, not
                // the instance.
                Assert.IsType(TerminalColorSchemes.GetStyleProvider(Style.Night).GetType(), StyleProvider.Instance);
                max.Tap("Назад");
            }
            finally
            {
                // Puts back scheme 0 and the Default provider, whether or not the test passed.
                max.Controller.Options.SetValue("color_scheme", 0, true);
                StyleProvider.Instance = TerminalColorSchemes.GetStyleProvider(Style.Default);
            }
        }

        [Fact]
        public void ResetAsksThenClearsTheSettings()
        {
            // Saved before the reset clears the servers.
            string servers = (string)max.Controller.Options.GetValue("servers", "");
            try
            {
                max.Tap("Настройки");
                max.Tap("Сбросить настройки");
                Assert.True(max.WaitTop<MessageForm>());
                max.Tap("Да");
                // After Yes, the file holds an empty SERVERS value and the colour scheme reads 0.
                Assert.Contains("key=\"SERVERS\" value=\"\"", Mto);
                Assert.Equal(0, max.Controller.Options.GetValue_Int32("color_scheme", -1));
                max.Tap("Назад");
            }
            finally
            {
                // Restores the servers and the login and password that the logon tests expect.
                max.Controller.Options.SetValue("servers", servers, true);
                max.Controller.Options.SetValue("login", "driver7", true);
                max.Controller.Options.SetValue("password", "secret", true);
            }
        }

        [Fact]
        public void AboutShowsNameAndVersion()
        {
            max.Tap("О программе");
            Assert.True(max.WaitTop<ViewAbout>());
            var about = (ViewAbout)max.Top;
            Assert.Equal(VE.ProductName, about.ProductName);
            Assert.Equal(VE.ProductVersion, about.ProductVersion);
            max.Tap("ОК");
            Assert.True(max.WaitTop<ViewDisconnected>());
        }

        /// <summary>
        /// DTCC.GetServerAndPort on this servers value: "host:port", or "!" and the reason.
        /// </summary>
        string ServerAndPort(string servers)
        {
            max.Controller.Options.SetValue("servers", servers);
            // The three slots receive GetServerAndPort's out values, host, port and error text,
            // which Invoke copies back into the array.
            var args = new object[3];
            bool ok = (bool)typeof(Max.Client.DriverTerminalClientController).GetMethod("GetServerAndPort", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(max.Controller, args);
            return ok ? args[0] + ":" + args[1] : "!" + args[2];
        }

        [Fact]
        public void ServersListParsesIntoHostAndPortAndRotates()
        {
            string servers = (string)max.Controller.Options.GetValue("servers", "");
            try
            {
                // The first entry is trimmed and taken, and a host with no port gives port 0.
                // Blank input, a missing host or port, an extra colon or a non-numeric port each
                // give an error.
                Assert.Equal("hostA:7107", ServerAndPort(" hostA:7107 ,hostB:2"));
                Assert.Equal("hostA:0", ServerAndPort("hostA"));
                Assert.StartsWith("!В настройках не указан адрес сервера и порт", ServerAndPort(" "));
                Assert.StartsWith("!В настройках не указан адрес сервера и/или порт", ServerAndPort("hostA:"));
                Assert.StartsWith("!В настройках не указан адрес сервера и/или порт", ServerAndPort(":7107"));
                Assert.StartsWith("!В настройках не указан адрес сервера и/или порт", ServerAndPort("hostA:1:2"));
                Assert.StartsWith("!Порт, по которому требуется подключиться, указан неверно", ServerAndPort("hostA:x"));
                // RotateServers moves the last entry to the front: "a:1,b:2,c:3" becomes
                // "c:3,a:1,b:2".
                max.Controller.Options.SetValue("servers", "a:1,b:2,c:3");
                max.Controller.RotateServers();
                Assert.Equal("c:3,a:1,b:2", max.Controller.Options.GetValue("servers", ""));
            }
            finally
            {
                max.Controller.Options.SetValue("servers", servers, true);
            }
        }
    }
}
