using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TorleLix.Common
{
    /// <summary>
    /// Most important first; the numbers 0 to 6 are the log levels.
    /// </summary>
    public enum LogWeight
    {
        Critical,
        CriticalError,
        Warning,
        Info,
        Verbose,
        Debug,
        VeryVerbose
    }

    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public class LogEntry
    {
        public DateTime Time { get; init; }

        public LogWeight Weight { get; init; }

        public string WeightString => Weight.ToString();

        /// <summary>
        /// Name of the log the entry belongs to: "General" or an account's Identifier.
        /// </summary>
        public string Name { get; init; }

        public string Entry { get; init; }

        /// <summary>
        /// Member that wrote the entry.
        /// </summary>
        public string Source { get; init; }

        public Exception Exception { get; init; }
    }

    public interface ILogger
    {
        /// <summary>
        /// A copy, safe to enumerate while other threads write.
        /// </summary>
        LogEntry[] GetEntries();

        void writeLog(string entry, LogWeight weight, Exception exception = null,
            [CallerMemberName] string source = "");
    }

    /// <summary>
    /// Keeps every entry written to it and raises each on Log.OnAnyNewEntry.
    /// </summary>
    public class Logger : ILogger
    {
        private readonly List<LogEntry> _entries = [];
        private readonly string _name;

        public Logger(string name)
        {
            _name = name;
        }

        public LogEntry[] GetEntries()
        {
            lock (_entries)
            {
                return _entries.ToArray();
            }
        }

        public void writeLog(string entry, LogWeight weight, Exception exception = null,
            [CallerMemberName] string source = "")
        {
            var logEntry = new LogEntry
            {
                Time = DateTime.Now,
                Weight = weight,
                Name = _name,
                Entry = entry,
                Source = source,
                Exception = exception
            };
            lock (_entries)
            {
                _entries.Add(logEntry);
            }

            Log.RaiseNewEntry(logEntry);
        }
    }

    public static class Log
    {
        public static ILogger GeneralLog { get; } = new Logger("General");

        /// <summary>
        /// Raised through BaseProgram.Invoker, so handlers run on the UI's thread.
        /// </summary>
        public static event EventHandler<GenericEventArgs<LogEntry>> OnAnyNewEntry;

        internal static void RaiseNewEntry(LogEntry entry)
        {
            BaseProgram.Invoker(() => OnAnyNewEntry?.Invoke(null, new GenericEventArgs<LogEntry>(entry)));
        }
    }
}
