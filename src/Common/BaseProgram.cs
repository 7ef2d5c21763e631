using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace TorleLix.Common
{
    public enum AppType
    {
        CommandLine
    }

    /// <summary>
    /// Base of every front end: the single-instance lock, the bot and the auto logins.
    /// </summary>
    public abstract class BaseProgram
    {
        private const int LoginDelaySeconds = 1;

        private readonly AppType _appType;

        protected BaseProgram(AppType appType)
        {
            _appType = appType;
        }

        /// <summary>
        /// The program whose Start runs; the core shows its messages through it.
        /// </summary>
        internal static BaseProgram Current { get; private set; }

        public static string VersionIdentifier => typeof(BaseProgram).Assembly.GetName().Version.ToString();

        /// <summary>
        /// Runs an action on the UI's thread. Until a UI sets it, the action runs at once on the
        /// calling thread.
        /// </summary>
        public static Action<Action> Invoker { get; protected set; } = action => action();

        public virtual void ShowMessage(string message, string title, bool error)
        {
            Console.WriteLine(title + ": " + message);
        }

        /// <summary>
        /// Called while the core waits on the UI's thread.
        /// </summary>
        public virtual void ProcessMessageLoop()
        {
        }

        /// <summary>
        /// Throws InvalidOperationException while another instance of this app type runs. The lock
        /// file is held until run returns; the auto logins start on a background thread after
        /// LoginDelaySeconds, so run can set up its UI first.
        /// </summary>
        public void Start(Action run)
        {
            var lockPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "TorleLix." + _appType + ".lock");
            FileStream lockFile;
            try
            {
                lockFile = new FileStream(lockPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException e)
            {
                throw new InvalidOperationException("Another instance holds " + lockPath, e);
            }

            using (lockFile)
            {
                Current = this;
                Bot.CurrentBot = new Bot();

                var autoLoginAccounts = Bot.CurrentBot.ThreadSafeAccounts.Where(a => a.Settings.Autologin).ToArray();
                foreach (var account in autoLoginAccounts)
                {
                    account.Log.writeLog($"should start after {LoginDelaySeconds} seconds...", LogWeight.Info);
                }

                new Thread(() =>
                {
                    Thread.Sleep(LoginDelaySeconds * 1000);
                    foreach (var account in autoLoginAccounts)
                    {
                        account.Login();
                    }
                }) { IsBackground = true }.Start();

                run();
            }
        }
    }
}
