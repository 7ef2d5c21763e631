namespace TorleLix.TUI.Interactive;

/// <summary>
/// Implemented by forms that UiHistoryHelper tells when they are pushed (true) or popped (false).
/// </summary>
public interface IFormEventListener
{
    void OnVisibleChanged(bool visible);
}
