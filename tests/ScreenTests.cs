/*
 * Drives the TUI forms headlessly. Each test makes an ExampleFolder first, so the working
 * directory and IniFile point at a fresh temporary folder, and then a FakeUi, which starts
 * Terminal.Gui on its FakeDriver. Forms are opened and closed only through UiHistoryHelper.Show
 * and Back. Their controls are found by their Data string through FakeUi.Find, and menu actions,
 * button clicks and keys are invoked directly. The using declarations dispose in reverse order, so
 * the UI shuts down before the folder is deleted.
 */
using System.Data;
using System.Linq;
using TorleLix.Common;
using TorleLix.TUI.Forms;
using TorleLix.TUI.Interactive.Utilities;
using Terminal.Gui;
using Xunit;

namespace TorleLix.TUI.Tests;

public class ScreenTests
{
    [Fact]
    public void FrmMain_ShowsTheAccountsLive_OpensTheGuild_AndExitLogsEveryAccountOut()
    {
        using var folder = new ExampleFolder();
        new TestProgram().Start(() =>
        {
            using var ui = new FakeUi();
            var main = new FrmMain();
            UiHistoryHelper.Show(main);
            var accounts = FakeUi.Find<TableView>(main, "accounts");
            // Alice's row is captured before login and read again at the later assertion, so the
            // table must update this same DataRow in place rather than replace it.
            var alice = accounts.Table.Rows[0];
            Assert.Equal(["Alice", "Bob", "Carol"], accounts.Table.Rows.Cast<DataRow>().Select(r => r["Account"]));
            Assert.Equal(0, alice["Level"]);

            var bob = Bot.CurrentBot.ThreadSafeAccounts[1];
            // Wait.Until polls every 50 ms and fails the test after 15 seconds. It waits until
            // Alice has started and Bob, the second account, reports a failed login.
            Wait.Until(() => Bot.CurrentBot.ThreadSafeAccounts[0].IsStarted && bob.CurrentAction == "Login failed");

            // Server cells are compared through ToString, so only the server's text must match.
            Assert.Equal(["Alice", "s1.example.net", "Night Owls", 312, "Logged in", true, "Mage", 1250000L, "87/100"],
                alice.ItemArray.Select(v => v is Server ? v.ToString() : v));
            Assert.Equal("Login failed", accounts.Table.Rows[1]["Action"]);

            FakeUi.ClickMenu(main, "guildMenuItem");
            // The guild window must be the topmost subview of Application.Top.
            var guild = Assert.IsType<FrmGuild>(Application.Top.Subviews.Last());
            Assert.Equal("Guild - Night Owls@s1", guild.Title.ToString());
            // The hidden main window must not take the menu key.
            FakeUi.PressHotKey(Key.F9);
            Assert.True(FakeUi.Find<MenuBar>(guild, "menuBar").IsMenuOpen);
            Assert.False(FakeUi.Find<MenuBar>(main, "menuBar").IsMenuOpen);
            FakeUi.PressHotKey(Key.F9);
            FakeUi.ClickMenu(guild, "closeMenuItem");

            // Row 1 is Bob, whose login failed, so the guild menu must open no window and main
            // stays on top.
            accounts.SelectedRow = 1;
            FakeUi.ClickMenu(main, "guildMenuItem");
            Assert.Same(main, Application.Top.Subviews.Last());

            FakeUi.ClickMenu(main, "exitMenuItem");
            Assert.DoesNotContain(Bot.CurrentBot.ThreadSafeAccounts, a => a.IsStarted);
            Assert.Empty(Application.Top.Subviews);
        });
    }

    [Fact]
    public void FrmMain_GoingBack_ReleasesOnlyItsOwnRows_SoAnotherMainWindowCanGoBackToo()
    {
        using var folder = new ExampleFolder();
        // This test sets Bot.CurrentBot itself because it does not run inside TestProgram.Start.
        Bot.CurrentBot = new Bot();
        using var ui = new FakeUi();
        UiHistoryHelper.Show(new FrmMain());
        UiHistoryHelper.Show(new FrmMain());

        // If the first Back released the other main window's rows too, the second Back could not
        // leave Top empty.
        UiHistoryHelper.Back();
        UiHistoryHelper.Back();

        Assert.Empty(Application.Top.Subviews);
    }

    [Fact]
    public void FrmLogs_MergesTheLogsByTime_AddsNewEntries_AndStopsAfterBack()
    {
        using var folder = new ExampleFolder();
        Bot.CurrentBot = new Bot();
        var accounts = Bot.CurrentBot.ThreadSafeAccounts;
        // The three entries are written in this order across two account logs and the general log
        // before the form opens.
        accounts[1].Log.writeLog("bob first", LogWeight.Info);
        Log.GeneralLog.writeLog("general second", LogWeight.Info);
        accounts[0].Log.writeLog("alice third", LogWeight.Warning);
        using var ui = new FakeUi();
        var form = new FrmLogs();

        UiHistoryHelper.Show(form);

        var logs = FakeUi.Find<ListView>(form, "logs");
        var shown = logs.Source.ToList().Cast<LogEntry>().ToList();
        // The filter ignores any other entries, so only the relative order of these three is
        // checked.
        Assert.Equal(["bob first", "general second", "alice third"],
            shown.Select(e => e.Entry).Where(e => e is "bob first" or "general second" or "alice third"));
        Assert.Equal(shown.OrderBy(e => e.Time), shown);

        accounts[2].Log.writeLog("carol live", LogWeight.Info);
        Assert.Equal("carol live", logs.Source.ToList().Cast<LogEntry>().Last().Entry);
        // Selection follows the newest entry: with three entries shown, the live one lands at
        // index 3 and SelectedItem is 3.
        Assert.Equal(shown.Count, logs.SelectedItem);

        UiHistoryHelper.Back();
        accounts[2].Log.writeLog("after back", LogWeight.Info);
        // After Back the list is emptied and gets no further entries.
        Assert.Equal(0, logs.Source.Count);
    }

    [Fact]
    public void FrmGlobalSettings_OkStoresTheCheckbox_AndCancelPutsTheStoredValueBack()
    {
        using var folder = new ExampleFolder();
        using var ui = new FakeUi();
        var form = new FrmGlobalSettings();
        UiHistoryHelper.Show(form);
        var automaticUpdates = FakeUi.Find<CheckBox>(form, "automaticUpdates");

        automaticUpdates.Checked = true;
        FakeUi.Find<Button>(form, "okButton").OnClicked();
        Assert.True(GlobalSettings.Settings.AutomaticConsoleUpdate);

        automaticUpdates.Checked = false;
        // Cancel restores the checkbox from the stored true, not from its unsaved false.
        FakeUi.Find<Button>(form, "cancelButton").OnClicked();
        Assert.True(automaticUpdates.Checked);
        UiHistoryHelper.Back();
    }

    [Fact]
    public void FrmAccountSettings_SaveStores_ResetPutsTheStoredValueBack_AndSaveAndCloseGoesBack()
    {
        using var folder = new ExampleFolder();
        // A local Bot is enough here, because the form is given the account directly; its example
        // settings start with autologin on.
        var alice = new Bot().ThreadSafeAccounts[0];
        using var ui = new FakeUi();
        var form = new FrmAccountSettings(alice);
        UiHistoryHelper.Show(form);
        var autoLogin = FakeUi.Find<CheckBox>(form, "autoLogin");
        Assert.True(autoLogin.Checked);

        autoLogin.Checked = false;
        FakeUi.Find<Button>(form, "btn_save").OnClicked();
        Assert.False(alice.Settings.Autologin);

        autoLogin.Checked = true;
        FakeUi.Find<Button>(form, "btn_reset").OnClicked();
        // Reset reads back the false stored by Save.
        Assert.False(autoLogin.Checked);

        autoLogin.Checked = true;
        FakeUi.Find<Button>(form, "btn_saveAndClose").OnClicked();
        Assert.True(alice.Settings.Autologin);
        Assert.DoesNotContain(form, Application.Top.Subviews);
    }

    [Fact]
    public void FrmScreensaver_GoesBackToTheWindowBelowOnAKey_WhichThatWindowDoesNotGet()
    {
        // The screensaver and the settings window below it need no example files.
        using var folder = new ExampleFolder(copyExamples: false);
        using var ui = new FakeUi();
        var below = new FrmGlobalSettings();
        UiHistoryHelper.Show(below);
        var screensaver = new FrmScreensaver();
        UiHistoryHelper.Show(screensaver);
        // Showing the screensaver hides the window below it.
        Assert.False(below.Visible);

        // Space would toggle the focused checkbox of the window below.
        FakeUi.PressKey(Key.Space);

        Assert.Equal([below], Application.Top.Subviews);
        Assert.True(below.Visible);
        Assert.False(FakeUi.Find<CheckBox>(below, "automaticUpdates").Checked);
        UiHistoryHelper.Back();
    }
}
