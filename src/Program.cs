/*
 * Entry point that parses the command line and makes sure the per-user data folders exist. It then
 * loads the ini file and global settings and sets the culture from the language setting. Finally
 * it runs either the log-only or the interactive console and exits when that returns.
 * StartupOptions stays readable by the other classes for the whole run.
 */
using CommandLine;
using TorleLix.Common;
using TorleLix.TUI.Model;
using TorleLix.TUI.Properties;
using System;
using System.IO;

namespace TorleLix.TUI
{
    public abstract class Program : BaseProgram
    {
        internal static CommandLineOptions StartupOptions { get; private set; } = new();

        protected Program() : base(AppType.CommandLine)
        {
        }

        public static bool IsRunningInForeground => !Console.IsOutputRedirected;

        private static void Main(string[] args)
        {
            StartupOptions = new Parser(with =>
            {
                with.CaseInsensitiveEnumValues = true;
                with.AutoHelp = true;
                with.AutoVersion = true;
                with.EnableDashDash = true;
                with.HelpWriter = Console.Error;
            }).ParseArguments<CommandLineOptions>(args).Value;
            // Value is null when parsing failed or when help or version text was shown, which the
            // parser writes to stderr. Either way the program exits with 0.
            if (StartupOptions == null)
            {
                Environment.Exit(0);
            }

            // Both folders are created before the ini file and settings are first read below.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.Create));
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData,
                Environment.SpecialFolderOption.Create));

            // The discards force both to load now, before the language setting is read.
            _ = IniFile.Instance;
            _ = GlobalSettings.Settings;

            var culture = new System.Globalization.CultureInfo(GlobalSettings.Settings.Language);
            // These defaults apply to threads that have not set their own culture, so later
            // threads format and look up resources in the configured language.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
            try
            {
                Program program;
                // Redirected output or the -l switch selects the log-only console.
                if (!IsRunningInForeground || StartupOptions.DisableTUI)
                {
                    program = new BackgroundConsole();
                }
                else
                {
                    program = new Interactive.InteractiveConsole();
                }

                // Start receives Run as a delegate. When it returns, the ini file is closed and
                // the process exits with 0.
                program.Start(program.Run);
                IniFile.Instance.Close();
                Environment.Exit(0);
            }
            // Only the lock file held by another instance; any other error ends the program with
            // its own message.
            catch (InvalidOperationException e) when (e.InnerException is IOException)
            {
                Console.WriteLine(Resources.laeuftBereits);
                Environment.Exit(0);
            }
        }

        protected abstract void Run();
    }
}
