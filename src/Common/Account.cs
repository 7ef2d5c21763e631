/*
 * Holds one character's state from Acc.ini and from the game server's login answer, and announces
 * each change for binding. The constructor reads the host from Acc.ini and builds the settings,
 * server and logger. Login fills the character values from GameServer.Login and then sets
 * IsStarted, while Logout only clears it. Every setter goes through SetField, which raises
 * PropertyChanged through BaseProgram.Invoker only when the value differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorleLix.Stubs;

namespace TorleLix.Common
{
    /// <summary>
    /// One character of Acc.ini. The values after Level are what the game's server answers at login.
    /// PropertyChanged is raised through BaseProgram.Invoker.
    /// </summary>
    public class Account : INotifyPropertyChanged
    {
        private string _aluString = string.Empty;
        private string _classString = string.Empty;
        private string _currentAction = string.Empty;
        private long _gold;
        private Guild _guild;
        private bool _isStarted;
        private int _level;

        internal Account(string name)
        {
            Name = name;
            Settings = new AccountSettings(name);
            Server = new Server(IniFile.Instance.GetValue(IniFile.AccountsFile, name, "Server", string.Empty));
            // Log must be created after Server, because Identifier reads Server.ShortName; with no
            // Server key the host is empty and the identifier ends in "@".
            Log = new Logger(Identifier);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; }

        public Server Server { get; }

        /// <summary>
        /// Bob on s2.example.net gives "Bob@s2".
        /// </summary>
        public string Identifier => Name + "@" + Server.ShortName;

        public AccountSettings Settings { get; }

        public ILogger Log { get; }

        public int Level
        {
            get => _level;
            private set => SetField(ref _level, value);
        }

        public long Gold
        {
            get => _gold;
            private set => SetField(ref _gold, value);
        }

        public string ClassString
        {
            get => _classString;
            private set => SetField(ref _classString, value);
        }

        public string ALUString
        {
            get => _aluString;
            private set => SetField(ref _aluString, value);
        }

        /// <summary>
        /// Null without a guild.
        /// </summary>
        public Guild Guild
        {
            get => _guild;
            private set
            {
                // Guild has no Equals of its own, so the comparison is by reference: each login
                // with a guild builds a new Guild and raises Guild and GuildName, even when the
                // name is unchanged.
                if (SetField(ref _guild, value))
                {
                    OnPropertyChanged(nameof(GuildName));
                }
            }
        }

        public string GuildName => Guild?.Name ?? string.Empty;

        /// <summary>
        /// True while logged in.
        /// </summary>
        public bool IsStarted
        {
            get => _isStarted;
            private set => SetField(ref _isStarted, value);
        }

        public string CurrentAction
        {
            get => _currentAction;
            private set => SetField(ref _currentAction, value);
        }

        /// <summary>
        /// A failed login is logged with the server's exception and shown as a message; the account
        /// stays not started.
        /// </summary>
        internal void Login()
        {
            CurrentAction = "Logging in";
            Log.writeLog("Logging in at " + Server, LogWeight.Info);
            try
            {
                // Throws for an unknown character or a wrong password; the password is read from
                // Acc.ini on every call.
                var character = GameServer.Login(Name, Server.ToString(), Settings.Password);
                // Each value raises its own PropertyChanged; if a later step throws, the values
                // already set keep their new state and IsStarted is not set.
                Level = character.Level;
                Gold = character.Gold;
                ClassString = character.Class;
                ALUString = character.Alu;
                // A null or empty guild from the server clears Guild, which also makes GuildName
                // empty.
                Guild = string.IsNullOrEmpty(character.Guild) ? null : new Guild(character.Guild, Server);
                IsStarted = true;
                CurrentAction = "Logged in";
                Log.writeLog("Logged in", LogWeight.Info);
            }
            catch (Exception e)
            {
                CurrentAction = "Login failed";
                Log.writeLog("Login failed", LogWeight.CriticalError, e);
                // The message goes through Invoker to the UI thread; without a Current program
                // only the log entry remains.
                BaseProgram.Invoker(() => BaseProgram.Current?.ShowMessage(e.Message, Identifier, true));
            }
        }

        internal void Logout()
        {
            // Only local state changes and nothing is sent to the server; logoutAllAccounts runs
            // this on its own thread.
            CurrentAction = "Logging out";
            Log.writeLog("Logging out", LogWeight.Info);
            IsStarted = false;
            CurrentAction = "Logged out";
        }

        /// <summary>
        /// Returns whether the field changed, so Guild can raise GuildName as well. Setting Level
        /// from 0 to 312 raises "Level"; setting 312 again raises nothing.
        /// </summary>
        private bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private void OnPropertyChanged(string propertyName)
        {
            BaseProgram.Invoker(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
        }
    }

    /// <summary>
    /// The account's section of Acc.ini.
    /// </summary>
    public class AccountSettings
    {
        private readonly string _section;

        internal AccountSettings(string section)
        {
            _section = section;
        }

        /// <summary>
        /// Each get reads IniFile; a set only marks Acc.ini as changed, and it reaches disk when
        /// IniFile.Close runs.
        /// </summary>
        public bool Autologin
        {
            get => IniFile.Instance.GetBool(IniFile.AccountsFile, _section, nameof(Autologin));
            set => IniFile.Instance.SetBool(IniFile.AccountsFile, _section, nameof(Autologin), value);
        }

        internal string Password => IniFile.Instance.GetValue(IniFile.AccountsFile, _section, nameof(Password), string.Empty);
    }

    /// <summary>
    /// A game server, printed as its host name.
    /// </summary>
    public class Server
    {
        private readonly string _hostName;

        public Server(string hostName)
        {
            _hostName = hostName;
        }

        /// <summary>
        /// The host's first label: "s1" for s1.example.net.
        /// </summary>
        public string ShortName => _hostName.Split('.')[0];

        public override string ToString()
        {
            return _hostName;
        }
    }

    /// <summary>
    /// Login passes the account's own Server, so the account and its guild share one instance.
    /// </summary>
    public class Guild
    {
        public Guild(string name, Server server)
        {
            Name = name;
            Server = server;
        }

        public string Name { get; }

        public Server Server { get; }
    }
}
