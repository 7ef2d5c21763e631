namespace TorleLix.TUI.Model;

/// <summary>
/// Colour scheme of the terminal UI, chosen with -t.
/// </summary>
public enum ConsoleThemeMode
{
    Default,
    Dark,
    Blue
}
