/*
 * Runs the program in log-only mode. The constructor sends every new log entry to a colored
 * console writer and turns Ctrl+C into a stop request. Run then idles until that request and logs
 * all accounts out.
 */
using TorleLix.Common;
using TorleLix.TUI.Properties;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace TorleLix.TUI
{
    internal class BackgroundConsole : Program
    {
        private readonly bool _hasGoneThroughStartup;

        private bool _keepRunning = true;

        public BackgroundConsole()
        {
            if (!_hasGoneThroughStartup)
            {
                Log.OnAnyNewEntry += BackgroundLogHandler;
                // Setting Cancel keeps the process alive after Ctrl+C, so the loop in Run ends
                // normally and the logout below still runs.
                Console.CancelKeyPress += delegate (object sender, ConsoleCancelEventArgs e)
                {
                    e.Cancel = true;
                    _keepRunning = false;
                };
            }

            Console.WriteLine(string.Format(Resources.consoleStarted, BaseProgram.VersionIdentifier));
            Console.WriteLine(string.Format(Resources.identifiedRuntime, RuntimeInformation.FrameworkDescription));
            Console.WriteLine(string.Empty);
            Console.WriteLine(Resources.mitStopBeenden);
            _hasGoneThroughStartup = true;
        }

        protected override void Run()
        {
            // With no accounts loaded, it prints the full path where Acc.ini was looked for,
            // resolved against the current directory, and exits with code -1.
            if (Bot.CurrentBot.ThreadSafeAccounts.Length == 0)
            {
                Console.WriteLine(Resources.keineAccounts);
                Console.WriteLine(string.Format(Resources.accIniSearchedIn, System.IO.Path.GetFullPath("Acc.ini")));
                Environment.Exit(-1);
            }

            // Polled once a second, so a stop request is noticed within about a second.
            while (_keepRunning)
            {
                Thread.Sleep(1000);
            }

            Log.GeneralLog.writeLog(Resources.exiting, LogWeight.Info);
            Bot.CurrentBot.logoutAllAccounts(null, true);
            Log.GeneralLog.writeLog(Resources.consoleStopped, LogWeight.Info);
        }

        private void BackgroundLogHandler(object sender, GenericEventArgs<LogEntry> e)
        {
            var color = ConsoleColor.White;
            // An entry with an exception becomes three lines: the header, then the exception
            // message and the stack trace, each prefixed with '!##'. Other entries become one line
            // of time, weight, name and text.
            var text = e.Value.Exception != null
                ? e.Value.Time.ToString() + " " + e.Value.Weight + " " + e.Value.Source + " " + e.Value.Name + Environment.NewLine +
                  "   !##" + e.Value.Exception.Message + Environment.NewLine + "   !##" + e.Value.Exception.StackTrace
                : $"{e.Value.Time} {e.Value.WeightString} {e.Value.Name} {e.Value.Entry}";

            // Any weight not listed here keeps the white default.
            switch (e.Value.Weight)
            {
                case LogWeight.Critical:
                case LogWeight.CriticalError:
                    color = ConsoleColor.Red;
                    break;
                case LogWeight.Warning:
                    color = ConsoleColor.Yellow;
                    break;
                case LogWeight.Info:
                    color = ConsoleColor.Green;
                    break;
                case LogWeight.Verbose:
                case LogWeight.Debug:
                case LogWeight.VeryVerbose:
                    color = ConsoleColor.Gray;
                    break;
            }

            // The lock keeps the color change, write and reset of one entry together, so entries
            // logged from other threads don't take each other's color.
            lock (Console.Out)
            {
                Console.ForegroundColor = color;
                Console.WriteLine(text);
                Console.ResetColor();
            }
        }
    }
}
