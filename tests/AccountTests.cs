/*
 * Checks these behaviours: reading Acc.ini into a Bot, a login followed by logging out every
 * account, a login refused for a wrong password, and writing changed settings back through Close.
 * Each test works inside an ExampleFolder that is disposed when the test ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorleLix.Common;
using Xunit;

namespace TorleLix.TUI.Tests;

public class AccountTests
{
    [Fact]
    public void Bot_TakesTheAccountsOfAccIni()
    {
        using var folder = new ExampleFolder();

        var accounts = new Bot().ThreadSafeAccounts;

        Assert.Equal(["Alice", "Bob", "Carol"], accounts.Select(a => a.Name));
        Assert.Equal("Bob@s2", accounts[1].Identifier);
        Assert.Equal("s2.example.net", accounts[1].Server.ToString());
        Assert.Equal([true, true, false], accounts.Select(a => a.Settings.Autologin));
    }

    [Fact]
    public void Login_TakesTheServersAnswer_AndLogoutAllStopsEveryAccount()
    {
        using var folder = new ExampleFolder();
        var bot = new Bot();
        var alice = bot.ThreadSafeAccounts[0];
        var changed = new List<string>();
        // With the default Invoker the events arrive synchronously, so changed is complete once
        // Login returns.
        alice.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        alice.Login();

        Assert.True(alice.IsStarted);
        Assert.Equal((312, 1250000L, "Mage", "87/100"), (alice.Level, alice.Gold, alice.ClassString, alice.ALUString));
        Assert.Equal("Night Owls", alice.GuildName);
        // Login builds the Guild with the account's own Server, so both refer to the same
        // instance.
        Assert.Same(alice.Server, alice.Guild.Server);
        Assert.Contains("Level", changed);
        Assert.Contains("GuildName", changed);

        // Because wait is set, this returns only after Alice's logout thread has ended.
        bot.logoutAllAccounts(null, true);

        Assert.False(alice.IsStarted);
        Assert.Equal("Logged out", alice.CurrentAction);
    }

    [Fact]
    public void Login_WithAWrongPassword_LogsTheServersExceptionAndLeavesTheAccountStopped()
    {
        using var folder = new ExampleFolder();
        var bob = new Bot().ThreadSafeAccounts[1];

        // Login catches the exception itself, so the test continues and finds the exception in the
        // account's log.
        bob.Login();

        Assert.False(bob.IsStarted);
        Assert.Equal("Login failed", bob.CurrentAction);
        var error = Assert.Single(bob.Log.GetEntries(), e => e.Weight == LogWeight.CriticalError);
        Assert.IsType<UnauthorizedAccessException>(error.Exception);
    }

    [Fact]
    public void Close_StoresChangedSettingsForTheNextStartAndKeepsTheOthers()
    {
        using var folder = new ExampleFolder();
        new Bot().ThreadSafeAccounts[0].Settings.Autologin = false;
        GlobalSettings.Settings.AutomaticConsoleUpdate = true;

        // The new IniFile rereads both files from disk, so the asserts see only what Close stored.
        IniFile.Instance.Close();
        IniFile.Instance = new IniFile(folder.Path);

        var accounts = new Bot().ThreadSafeAccounts;
        Assert.Equal([false, true, false], accounts.Select(a => a.Settings.Autologin));
        // Keys that this test did not set must survive the rewrite.
        Assert.Equal("secret1", accounts[0].Settings.Password);
        Assert.Equal("s1.example.net", accounts[0].Server.ToString());
        Assert.True(GlobalSettings.Settings.AutomaticConsoleUpdate);
    }
}
