using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TorleLix.Common
{
    public class Bot
    {
        private readonly Account[] _accounts;

        /// <summary>
        /// Takes one account for each section of Acc.ini.
        /// </summary>
        internal Bot()
        {
            _accounts = IniFile.Instance.GetSections(IniFile.AccountsFile).Select(name => new Account(name)).ToArray();
        }

        /// <summary>
        /// Set by BaseProgram.Start.
        /// </summary>
        public static Bot CurrentBot { get; internal set; }

        public Account[] ThreadSafeAccounts => (Account[])_accounts.Clone();

        /// <summary>
        /// Logs out every started account but except, each on its own thread. With wait it returns
        /// once all are logged out, letting the current program process its messages meanwhile.
        /// </summary>
        public void logoutAllAccounts(Account except, bool wait)
        {
            var threads = new List<Thread>();
            foreach (var account in _accounts.Where(a => a != except && a.IsStarted))
            {
                var thread = new Thread(account.Logout) { IsBackground = true };
                thread.Start();
                threads.Add(thread);
            }

            while (wait && threads.Any(t => t.IsAlive))
            {
                BaseProgram.Current?.ProcessMessageLoop();
                Thread.Sleep(50);
            }
        }
    }
}
