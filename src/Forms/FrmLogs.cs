/*
 * Lists, by time, the log entries of every account of the current bot plus the general log. Each
 * time the window becomes visible, the list is rebuilt and a handler subscribes to new entries.
 * Hiding the window empties the view and unsubscribes, so entries that arrive while it is hidden
 * appear only on the next rebuild. Resizes move the page-up and page-down buttons beside the list.
 */
using TorleLix.Common;
using TorleLix.TUI.Interactive;
using TorleLix.TUI.Interactive.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Terminal.Gui;

namespace TorleLix.TUI.Forms;

public class FrmLogs : Window, IFormEventListener
{
    /// <summary>
    /// Backing store shared by the rebuild and the new-entry handler. Live entries are appended at
    /// the end, not sorted in.
    /// </summary>
    private readonly List<LogEntry> _listViewLogEntries = [];
    private bool _initiallyShown;

    private MenuItem closeMenuItem;
    private Button downButton;
    private MenuBarItem fileMenu;
    private ListView logs;
    private MenuBar menuBar;
    private MenuItem scrollAutomaticallyMenuItem;
    private Button upButton;
    private MenuBarItem viewMenu;

    public FrmLogs()
    {
        InitializeComponent();

        Title = "Logs";

        closeMenuItem.Action = UiHistoryHelper.Back;

        upButton.Clicked += () => logs.MovePageUp();
        downButton.Clicked += () => logs.MovePageDown();

        // The menu item toggles its own check mark, and Log_OnAnyNewEntry reads that mark to
        // decide whether to scroll.
        scrollAutomaticallyMenuItem.Action = () => scrollAutomaticallyMenuItem.Checked = !scrollAutomaticallyMenuItem.Checked;
        scrollAutomaticallyMenuItem.Checked = true;

        Resized += OnResize;
        // Layout runs many times, so the flag limits this to the first pass. That pass sizes the
        // controls to the initial frame before any resize event has fired.
        LayoutComplete += (a) =>
        {
            if (!_initiallyShown)
            {
                OnResize(Frame.Size);
                _initiallyShown = true;
            }
        };
    }

    public void OnVisibleChanged(bool visible)
    {
        if (visible)
        {
            _listViewLogEntries.Clear();
            _listViewLogEntries.AddRange(
                from a
                in Bot.CurrentBot.ThreadSafeAccounts
                let logs = GetLogs(a.Log)
                from l in logs
                select l);

            _listViewLogEntries.AddRange(GetLogs(Log.GeneralLog));
            _listViewLogEntries.Sort((entryA, entryB) => entryA.Time.CompareTo(entryB.Time));

            Log.OnAnyNewEntry += Log_OnAnyNewEntry;

            logs.Source = new LogEntryDataSource(_listViewLogEntries);
        }
        else
        {
            logs.SetSource(new List<LogEntry>());

            Log.OnAnyNewEntry -= Log_OnAnyNewEntry;
        }
    }

    private void OnResize(Size size)
    {
        if (size.Width > 0)
        {
            // For a 120x30 frame, both buttons sit at X 112, up at Y 12 and down at Y 17, and the
            // list is 111 wide by 29 tall.
            upButton.X = size.Width - 8;
            upButton.Y = (size.Height / 2) - 3;

            downButton.X = size.Width - 8;
            downButton.Y = (size.Height / 2) + 2;

            logs.Width = size.Width - 9;
            logs.Height = size.Height - 1; // Minus header height
        }
    }

    private List<LogEntry> GetLogs(ILogger logger)
    {
        List<LogEntry> entries = [];

        foreach (LogEntry entry in logger.GetEntries())
        {
            entries.Add(entry);
        }

        return entries;
    }

    private void Log_OnAnyNewEntry(object sender, GenericEventArgs<LogEntry> e)
    {
        _listViewLogEntries.Add(e.Value);
        logs.Source = new LogEntryDataSource(_listViewLogEntries);

        // Selecting the last index and making it visible keeps the newest entry on screen.
        if (scrollAutomaticallyMenuItem.Checked)
        {
            logs.SelectedItem = _listViewLogEntries.Count - 1;
            logs.EnsureSelectedItemVisible();
        }
    }

    private void InitializeComponent()
    {
        menuBar = new MenuBar();
        downButton = new Button();
        upButton = new Button();
        logs = new ListView();

        Width = Dim.Fill(0);
        Height = Dim.Fill(0);
        X = 0;
        Y = 0;
        Visible = true;
        Modal = false;
        IsMdiContainer = false;
        Border.BorderStyle = BorderStyle.Single;
        Border.BorderBrush = Color.Black;
        Border.Effect3D = false;
        Border.Effect3DBrush = null;
        Border.DrawMarginFrame = true;
        TextAlignment = TextAlignment.Left;
        Title = "";

        logs.Width = Dim.Fill(5);
        logs.Height = Dim.Fill(1);
        logs.X = 0;
        logs.Y = 1;
        logs.Visible = true;
        logs.Data = "logs";
        logs.TextAlignment = TextAlignment.Left;
        logs.Source = new ListWrapper(new string[] { "Item1", "Item2", "Item3" });
        logs.AllowsMarking = false;
        logs.AllowsMultipleSelection = true;
        Add(logs);

        upButton.Width = 5;
        upButton.Height = 1;
        upButton.X = 113;
        upButton.Y = 12;
        upButton.Visible = true;
        upButton.Data = "upButton";
        upButton.Text = "^";
        upButton.TextAlignment = TextAlignment.Centered;
        upButton.IsDefault = false;
        Add(upButton);

        downButton.Width = 5;
        downButton.Height = 1;
        downButton.X = 113;
        downButton.Y = 16;
        downButton.Visible = true;
        downButton.Data = "downButton";
        downButton.Text = "v";
        downButton.TextAlignment = TextAlignment.Centered;
        downButton.IsDefault = false;
        Add(downButton);

        menuBar.Width = Dim.Fill(0);
        menuBar.Height = 1;
        menuBar.X = 0;
        menuBar.Y = 0;
        menuBar.Visible = true;
        menuBar.Data = "menuBar";
        menuBar.TextAlignment = TextAlignment.Left;

        fileMenu = new MenuBarItem();
        fileMenu.Title = "_File";

        closeMenuItem = new MenuItem(Key.Null);
        closeMenuItem.Title = "Close";
        closeMenuItem.Data = "closeMenuItem";

        fileMenu.Children = new MenuItem[] { closeMenuItem };

        viewMenu = new MenuBarItem();
        viewMenu.Title = "_View";

        scrollAutomaticallyMenuItem = new MenuItem(Key.Null);
        scrollAutomaticallyMenuItem.Title = "_Scroll automatically";
        scrollAutomaticallyMenuItem.Data = "scrollAutomaticallyMenuItem";
        scrollAutomaticallyMenuItem.CheckType = MenuItemCheckStyle.Checked;

        viewMenu.Children = new MenuItem[] { scrollAutomaticallyMenuItem };
        menuBar.Menus = new MenuBarItem[] { fileMenu, viewMenu };
        Add(menuBar);
    }
}
