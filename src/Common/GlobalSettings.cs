namespace TorleLix.Common
{
    /// <summary>
    /// Section General of Settings.ini. Every value is read from and stored in IniFile.
    /// </summary>
    public class GlobalSettings
    {
        private const string Section = "General";

        public static GlobalSettings Settings { get; } = new();

        /// <summary>
        /// Culture name the program runs in.
        /// </summary>
        public string Language => IniFile.Instance.GetValue(IniFile.SettingsFile, Section, "Language", "en");

        public bool AutomaticConsoleUpdate
        {
            get => IniFile.Instance.GetBool(IniFile.SettingsFile, Section, nameof(AutomaticConsoleUpdate));
            set => IniFile.Instance.SetBool(IniFile.SettingsFile, Section, nameof(AutomaticConsoleUpdate), value);
        }
    }
}
