/*
 * Keeps a stack of full-screen windows where only the top one is visible and enabled. Show pushes
 * and reveals a window; Back closes the top one, reveals the one below, and stops the application
 * when none are left. With the screensaver option, a timer pushes a screensaver window after five
 * idle minutes. Any key press, mouse click or resize of a shown window restarts that timer.
 */
using System.Collections.Generic;
using System.Timers;
using TorleLix.TUI.Forms;
using Terminal.Gui;

namespace TorleLix.TUI.Interactive.Utilities;

internal static class UiHistoryHelper
{
    private static readonly Stack<Toplevel> _history;
    private static readonly Timer _inactivityTimer;
    private static readonly double inactivityMs;

    static UiHistoryHelper()
    {
        inactivityMs = 300 * 1000; // 300 s == 5 minutes
        _history = new Stack<Toplevel>();
        _inactivityTimer = new Timer(inactivityMs);
        // Without the option, the timer is created but never started or hooked up.
        if (Program.StartupOptions.EnableScreensaver)
        {
            _inactivityTimer.Elapsed += OnInactivityDetected;
            _inactivityTimer.Start();
        }
    }


    public static void Show(Toplevel window)
    {
        if (_history.Count > 0)
        {
            // Disabled too, as a hidden window still takes hot keys such as F9 for its menu.
            _history.Peek().Visible = false;
            _history.Peek().Enabled = false;
        }

        _history.Push(window);
        PrepareShow(window);
        Application.Top.Add(window);
        window.FocusFirst();
    }

    private static void OnInactivityDetected(object sender, ElapsedEventArgs e)
    {
        // AutoReset stays on and fires every 5 minutes without input; a screensaver already on
        // top stays the only one, so one key brings the UI back.
        Application.MainLoop.Invoke(() =>
        {
            if (_history.Peek() is not FrmScreensaver)
            {
                Show(new FrmScreensaver());
            }
        });
    }

    /// <summary>
    /// Generic so one method can be attached to the key, mouse and resize events despite their
    /// different argument types. Setting Interval restarts the timer's countdown.
    /// </summary>
    private static void ResetInactivityTimer<T>(T args)
    {
        _inactivityTimer.Interval = inactivityMs;
    }

    private static void PrepareHide(Toplevel window)
    {
        window.KeyPress -= ResetInactivityTimer;
        window.MouseClick -= ResetInactivityTimer;
        window.Resized -= ResetInactivityTimer;
        (window as IFormEventListener)?.OnVisibleChanged(false);
    }

    private static void PrepareShow(Toplevel window)
    {
        window.KeyPress += ResetInactivityTimer;
        window.MouseClick += ResetInactivityTimer;
        window.Resized += ResetInactivityTimer;
        (window as IFormEventListener)?.OnVisibleChanged(true);
    }

    public static void Back()
    {
        if (_history.Count == 0)
        {
            return;
        }

        // The closed window is unhooked, removed and disposed, so it must not be shown again.
        var lastWindow = _history.Pop();
        PrepareHide(lastWindow);
        Application.Top.Remove(lastWindow);
        lastWindow.Dispose();

        if (_history.Count > 0)
        {
            var top = _history.Peek();
            top.Visible = true;
            top.Enabled = true;
            top.FocusFirst();
        }
        else
        {
            // With no window left, RequestStop makes Application.Run in InteractiveConsole return.
            Application.RequestStop();
        }
    }
}
