/*
 * Checks theme parsing, help output, log mode with no accounts, log mode logging in and out around
 * SIGINT, the single-instance lock in Start, and writeLog. The process tests run the program
 * inside an ExampleFolder and read its exit code and output. The Ctrl+C test sends SIGINT through
 * libc kill, so it needs a Unix-like system.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using CommandLine;
using TorleLix.Common;
using TorleLix.TUI.Model;
using Xunit;

namespace TorleLix.TUI.Tests;

public class ProgramTests
{
    /// <summary>
    /// The standard POSIX number of SIGINT, the signal that Ctrl+C sends.
    /// </summary>
    private const int SIGINT = 2;

    [DllImport("libc", SetLastError = true)]
    private static extern int kill(int pid, int signal);

    [Fact]
    public void ThemeOption_IgnoresCaseAndRefusesUnknownThemes()
    {
        // The settings of Main's parser.
        var parser = new Parser(with =>
        {
            with.CaseInsensitiveEnumValues = true;
            with.AutoHelp = true;
            with.AutoVersion = true;
            with.EnableDashDash = true;
            with.HelpWriter = TextWriter.Null;
        });

        Assert.Equal(ConsoleThemeMode.Dark, parser.ParseArguments<CommandLineOptions>(["--theme", "dark"]).Value.ThemeMode);
        Assert.Equal(ConsoleThemeMode.Default, parser.ParseArguments<CommandLineOptions>([]).Value.ThemeMode);
        // An unknown theme makes parsing fail, so Value is null.
        Assert.Null(parser.ParseArguments<CommandLineOptions>(["-t", "purple"]).Value);
    }

    [Fact]
    public void Help_PrintsTheOptionsAndExitsWithZero()
    {
        using var folder = new ExampleFolder(copyExamples: false);

        var run = folder.Run("--help");

        Assert.Equal(0, run.ExitCode);
        // The option list is expected on standard error, not standard output.
        Assert.Contains("--log-mode", run.Error);
    }

    [Fact]
    public void LogMode_WithoutAccounts_NamesTheAccIniPathAndExitsWithMinusOne()
    {
        using var folder = new ExampleFolder(copyExamples: false);

        var run = folder.Run("--log-mode");

        // The program exits with -1; on Unix only the low eight bits of the exit status are kept,
        // which gives 255.
        Assert.Equal(255, run.ExitCode);
        Assert.Contains("Keine Accounts.", run.Output);
        Assert.Contains(Path.Combine(folder.Path, "Acc.ini"), run.Output);
    }

    [Fact]
    public void LogMode_LogsTheAccountsInAndOutAgainOnCtrlC()
    {
        using var folder = new ExampleFolder();
        using var process = folder.Start("-l");
        var output = new StringBuilder();
        process.OutputDataReceived += (_, e) =>
        {
            lock (output)
            {
                output.AppendLine(e.Data);
            }
        };
        // Output is read asynchronously and appended under a lock, because the handler runs on a
        // different thread from the asserts.
        process.BeginOutputReadLine();
        string Output()
        {
            lock (output)
            {
                return output.ToString();
            }
        }

        // Waits until the auto login has succeeded for Alice and failed for Bob before
        // interrupting.
        Wait.Until(() => Output().Contains("Alice@s1 Logged in") && Output().Contains("Wrong password"));
        Assert.Equal(0, kill(process.Id, SIGINT));
        Assert.True(process.WaitForExit(15000));
        // The parameterless WaitForExit also waits until the redirected output is drained, so
        // Output() is complete after it.
        process.WaitForExit();

        Assert.Equal(0, process.ExitCode);
        var lines = Output().Split(Environment.NewLine);
        Assert.Contains(lines, l => l.StartsWith("Runtime: "));
        Assert.Contains(lines, l => l.Contains("CriticalError Login Bob@s2"));
        Assert.Contains(lines, l => l.StartsWith("   !##Wrong password for Bob"));
        Assert.Contains(lines, l => l.EndsWith("Info Alice@s1 Logging out"));
        Assert.True(Array.FindIndex(lines, l => l.EndsWith("Exiting...")) < Array.FindIndex(lines, l => l.Contains("Console stopped")));
    }

    [Fact]
    public void Start_RefusesASecondInstanceUntilTheFirstHasReturned()
    {
        using var folder = new ExampleFolder(copyExamples: false);
        var second = new TestProgram();
        var firstRan = false;
        var secondRan = false;

        new TestProgram().Start(() =>
        {
            firstRan = true;
            // The first Start still holds its lock file here, so the second Start must be refused.
            Assert.Throws<InvalidOperationException>(() => second.Start(() => { }));
        });
        // The first run has returned and released the lock file, so the same program can now
        // start.
        second.Start(() => secondRan = true);

        Assert.True(firstRan);
        Assert.True(secondRan);
    }

    [Fact]
    public void WriteLog_KeepsTheEntryAndRaisesIt()
    {
        var raised = new System.Collections.Generic.List<LogEntry>();
        EventHandler<GenericEventArgs<LogEntry>> handler = (_, e) => raised.Add(e.Value);
        Log.OnAnyNewEntry += handler;
        try
        {
            // CallerMemberName fills Source with this test's name.
            Log.GeneralLog.writeLog("disk full", LogWeight.Warning, new IOException("no space"));
        }
        finally
        {
            // Removing the handler stops the static event from collecting entries in later tests.
            Log.OnAnyNewEntry -= handler;
        }

        var entry = Assert.Single(raised, e => e.Entry == "disk full");
        Assert.Contains(entry, Log.GeneralLog.GetEntries());
        Assert.Equal("General", entry.Name);
        Assert.Equal(LogWeight.Warning, entry.Weight);
        Assert.Equal(nameof(WriteLog_KeepsTheEntryAndRaisesIt), entry.Source);
        Assert.Equal("no space", entry.Exception.Message);
    }
}
