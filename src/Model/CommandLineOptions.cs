/*
 * Declares the command-line switches that Program.Main parses into StartupOptions. The parser
 * there matches theme names regardless of case.
 */
using CommandLine;

namespace TorleLix.TUI.Model;

internal class CommandLineOptions
{
    [Option('s', "enable-screensaver",
        HelpText =
            "Enables a screensaver after 5 minutes without user interaction.\nThis option can be used to reduce the CPU usage that the interactive UI might use.")]
    public bool EnableScreensaver { get; set; }

    /// <summary>
    /// When set, Program.Main picks the log-only BackgroundConsole even if output goes to a
    /// terminal.
    /// </summary>
    [Option('l', "log-mode",
        HelpText =
            "Disables the terminal user interface and only shows log output.\nThis mode is analogous to the mode used by earlier versions, but without the interactive commands.")]
    public bool DisableTUI { get; set; }

    [Option('t', "theme",
        HelpText =
            "Color scheme / theme that is used for the TUI mode.\nMust be one of the following: " +
            "Default, Dark, Blue" + "\n",
        Default = ConsoleThemeMode.Default)]
    public ConsoleThemeMode ThemeMode { get; set; }
}
