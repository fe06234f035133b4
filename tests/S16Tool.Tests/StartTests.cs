/*
 * Tests the main form's start page and mode switching, language switching, the string lookup
 * fallback, help path resolution and log file writing. GUI tests open the form with Gui.Start and
 * make their clicks and checks inside Gui.Run. Strings.Culture is static and shared between tests,
 * so the test that changes it sets English back before it ends.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using S16Tool;
using Xunit;

namespace S16Tool.Tests
{
    /// <summary>
    /// Tests in the shared "gui" collection run one after another, not in parallel with each other.
    /// </summary>
    [Collection("gui")]
    public class StartTests
    {
        [Fact]
        public void StartPageShowsTilesAndATileSwitchesTheModeAndBack()
        {
            MainForm form = Gui.Start();
            Gui.Run(() =>
            {
                Assert.IsType<StartMode>(form.itsAppMode);
                Assert.Equal(new System.Drawing.Size(638, 420), form.Size);
                Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
                Assert.False(form.startpage_container.FullUserRights);
            });
            Gui.ClickTile(form, "Off-line mode");
            Gui.Run(() =>
            {
                Assert.IsType<OfflineMode>(form.itsAppMode);
                Assert.Same(form.itsConnectionPage, form.itsCurrentPage);
                Assert.True(form.connection_container.Visible);
                Assert.True(form.pictureBack.Visible);
            });
            // The back picture returns the form to start mode; the result is checked in a separate
            // Gui.Run call after the click.
            Gui.Run(() => Gui.Click(form.pictureBack));
            Gui.Run(() =>
            {
                Assert.IsType<StartMode>(form.itsAppMode);
                Assert.Same(form.itsStartPage, form.itsCurrentPage);
                Assert.True(form.startpage_container.Visible);
                Assert.False(form.connection_container.Visible);
            });
        }

        [Fact]
        public void LanguageFlagSetsTheCultureAndReappliesTheTexts()
        {
            MainForm form = Gui.Start();
            try
            {
                Gui.Run(() => Gui.Click(form.Controls.Find("flag_hu", true).First()));
                Assert.Equal("hu", Strings.Culture.Name);
                Assert.Contains(form.startpage_container.Controls.OfType<S16Tool.Resources.ModeButton>(), x => x.Title == "USB kapcsolat");
                Gui.Run(() => Gui.Click(form.Controls.Find("flag_en", true).First()));
                Assert.Contains(form.startpage_container.Controls.OfType<S16Tool.Resources.ModeButton>(), x => x.Title == "USB connection");
            }
            finally
            {
                // English is restored even when an assertion fails, because later tests expect
                // English titles such as "USB connection".
                Strings.Culture = new CultureInfo("en");
            }
        }

        [Fact]
        public void UnknownCultureAndMissingEntryGiveTheTextItself()
        {
            // A null culture falls back to "en", and a text with no translation entry comes back
            // unchanged, with any arguments filled into its placeholders.
            Strings.Culture = null;
            Assert.Equal("en", Strings.Culture.Name);
            Assert.Equal("No {0} here", Strings.T("No {0} here"));
            Assert.Equal("No 5 here", Strings.T("No {0} here", 5));
        }

        [Fact]
        public void HelpResolvesToTheShippedFile()
        {
            Assert.EndsWith("/Help/en/S16Help.html", Utility.GetCurrentHelpPath());
            string shipped = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Help", "en", "S16Help.html");
            Assert.True(File.Exists(shipped), shipped);
        }

        [Fact]
        public void ClosingWritesTheLogFilesAndACrashMakesAnErrorLog()
        {
            MainForm form = Gui.Start();
            Log.General("log file test");
            Gui.Run(() => form.Close());
            // The general log is read only after the form has closed, which is when this test
            // expects the file to hold the logged line.
            string log = Path.Combine(FilePaths.BASE_DIRECTORY, "~s16_generalLog.log");
            Assert.Contains("log file test", File.ReadAllText(log));
            // The returned path names the error log, which should contain the exception's message.
            string errorLog = Log.StopOnCriticalErrorAndCreateErrorLog(new System.InvalidOperationException("crash test"));
            Assert.Contains("crash test", File.ReadAllText(errorLog));
        }
    }
}
