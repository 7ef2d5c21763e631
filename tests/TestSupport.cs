using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TorleLix.Common;
using Terminal.Gui;
using Xunit;

// Terminal.Gui's Application, the working directory and the bot's singletons are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorleLix.TUI.Tests;

/// <summary>
/// A new temporary folder, holding the README's example files unless told otherwise, made the
/// working directory and the folder that IniFile reads. The single-instance lock goes there too.
/// </summary>
internal sealed class ExampleFolder : IDisposable
{
    private readonly string _previousDirectory = Directory.GetCurrentDirectory();

    public ExampleFolder(bool copyExamples = true)
    {
        Path = Directory.CreateTempSubdirectory("torlelix-").FullName;
        if (copyExamples)
        {
            foreach (var file in Directory.GetFiles(System.IO.Path.Combine(AppContext.BaseDirectory, "example")))
            {
                File.Copy(file, System.IO.Path.Combine(Path, System.IO.Path.GetFileName(file)));
            }
        }

        // LocalApplicationData on Linux; child processes inherit it.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(System.IO.Path.Combine(Path, "data")).FullName);
        Directory.SetCurrentDirectory(Path);
        IniFile.Instance = new IniFile(Path);
    }

    public string Path { get; }

    /// <summary>
    /// Starts the built program in this folder with its output redirected.
    /// </summary>
    public Process Start(params string[] args)
    {
        var startInfo = new ProcessStartInfo("dotnet")
        {
            WorkingDirectory = Path,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        startInfo.ArgumentList.Add(System.IO.Path.Combine(AppContext.BaseDirectory, "TorleLix.TUI.dll"));
        foreach (var arg in args)
        {
            startInfo.ArgumentList.Add(arg);
        }

        return Process.Start(startInfo);
    }

    public (int ExitCode, string Output, string Error) Run(params string[] args)
    {
        using var process = Start(args);
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output, error.Result);
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(_previousDirectory);
        Directory.Delete(Path, true);
    }
}

internal sealed class TestProgram : BaseProgram
{
    public TestProgram() : base(AppType.CommandLine)
    {
    }
}

/// <summary>
/// Terminal.Gui with its FakeDriver, shut down on Dispose.
/// </summary>
internal sealed class FakeUi : IDisposable
{
    public FakeUi()
    {
        Application.Init(new FakeDriver());
    }

    public void Dispose()
    {
        Application.Shutdown();
    }

    /// <summary>
    /// The view below root that the form's InitializeComponent gave this Data.
    /// </summary>
    public static T Find<T>(View root, string data) where T : View
    {
        return root.Subviews.OfType<T>().FirstOrDefault(v => Equals(v.Data, data)) ??
               root.Subviews.Select(v => Find<T>(v, data)).FirstOrDefault(v => v != null);
    }

    public static void ClickMenu(View root, string data)
    {
        Find<MenuBar>(root, "menuBar").Menus.SelectMany(m => m.Children).Single(i => Equals(i.Data, data)).Action();
    }

    /// <summary>
    /// Hot keys, such as F9 for a menu, go to every view before the focused one gets the key.
    /// </summary>
    public static void PressHotKey(Key key)
    {
        Application.Top.ProcessHotKey(new KeyEvent(key, new KeyModifiers()));
    }

    public static void PressKey(Key key)
    {
        Application.Top.ProcessKey(new KeyEvent(key, new KeyModifiers()));
    }
}

internal static class Wait
{
    public static void Until(Func<bool> condition)
    {
        var deadline = DateTime.Now.AddSeconds(15);
        while (!condition())
        {
            Assert.True(DateTime.Now < deadline, "Timed out waiting");
            Thread.Sleep(50);
        }
    }
}
