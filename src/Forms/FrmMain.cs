/*
 * Shows one table row per account and the menus to the logs, settings and guild screens. Each time
 * the window becomes visible it takes a fresh copy of the bot's accounts and binds each one to a
 * row. The selected row indexes _accounts, so the row order must match that array. Exit logs out
 * every account before popping the window.
 */
using TorleLix.Common;
using TorleLix.TUI.Interactive;
using TorleLix.TUI.Interactive.Utilities;
using System.Data;
using Terminal.Gui;

namespace TorleLix.TUI.Forms;

/// <summary>
/// First window: one row per account, kept up to date by AccountExtensions, and the menus to the
/// other screens. Popping it through Exit ends the program.
/// </summary>
public class FrmMain : Window, IFormEventListener
{
    /// <summary>
    /// The accounts in the order of the table's rows.
    /// </summary>
    private Account[] _accounts = [];

    private TableView accounts;
    private MenuBarItem accountMenu;
    private MenuItem accountSettingsMenuItem;
    private MenuItem exitMenuItem;
    private MenuBarItem fileMenu;
    private MenuItem globalSettingsMenuItem;
    private MenuItem guildMenuItem;
    private MenuItem logsMenuItem;
    private MenuBar menuBar;

    public FrmMain()
    {
        InitializeComponent();

        Title = "TorleLix";

        logsMenuItem.Action = () => UiHistoryHelper.Show(new FrmLogs());
        globalSettingsMenuItem.Action = () => UiHistoryHelper.Show(new FrmGlobalSettings());
        exitMenuItem.Action = Exit;
        accountSettingsMenuItem.Action = ShowAccountSettings;
        guildMenuItem.Action = ShowGuild;
    }

    public void OnVisibleChanged(bool visible)
    {
        if (visible)
        {
            // The rows are rebuilt from this same copy, so row indexes match it.
            _accounts = Bot.CurrentBot.ThreadSafeAccounts;
            foreach (var account in _accounts)
            {
                account.ToDataRow(accounts);
            }
        }
        else
        {
            accounts.Table.Cleanup();
        }
    }

    /// <summary>
    /// Null when there are no accounts.
    /// </summary>
    private Account SelectedAccount =>
        accounts.SelectedRow >= 0 && accounts.SelectedRow < _accounts.Length ? _accounts[accounts.SelectedRow] : null;

    private void ShowAccountSettings()
    {
        if (SelectedAccount != null)
        {
            UiHistoryHelper.Show(new FrmAccountSettings(SelectedAccount));
        }
    }

    private void ShowGuild()
    {
        // Does nothing for an account without a guild, which includes one that has never logged
        // in.
        if (SelectedAccount?.Guild != null)
        {
            UiHistoryHelper.Show(new FrmGuild(SelectedAccount.Guild));
        }
    }

    private void Exit()
    {
        // Blocks until every started account is logged out, then pops this window, which ends the
        // program.
        Bot.CurrentBot.logoutAllAccounts(null, true);
        UiHistoryHelper.Back();
    }

    private void InitializeComponent()
    {
        menuBar = new MenuBar();
        accounts = new TableView();

        Width = Dim.Fill(0);
        Height = Dim.Fill(0);
        X = 0;
        Y = 0;
        Modal = false;
        Border.BorderStyle = BorderStyle.Single;
        Border.BorderBrush = Color.Black;
        Border.Effect3D = false;
        Border.Effect3DBrush = null;
        Border.DrawMarginFrame = true;
        TextAlignment = TextAlignment.Left;
        Title = "";

        var table = new DataTable();
        table.Columns.Add("Account", typeof(string));
        // Takes the Server object, which prints as its host name.
        table.Columns.Add("Server", typeof(object));
        table.Columns.Add("Guild", typeof(string));
        table.Columns.Add("Level", typeof(int));
        table.Columns.Add("Action", typeof(string));
        table.Columns.Add("IsStarted", typeof(bool));
        table.Columns.Add("Class", typeof(string));
        table.Columns.Add("Gold", typeof(long));
        table.Columns.Add("ALU", typeof(string));

        accounts.Width = Dim.Fill(0);
        accounts.Height = Dim.Fill(0);
        accounts.X = 0;
        accounts.Y = 1;
        accounts.Data = "accounts";
        accounts.FullRowSelect = true;
        accounts.Table = table;
        Add(accounts);

        menuBar.Width = Dim.Fill(0);
        menuBar.Height = 1;
        menuBar.X = 0;
        menuBar.Y = 0;
        menuBar.Data = "menuBar";
        menuBar.TextAlignment = TextAlignment.Left;

        fileMenu = new MenuBarItem();
        fileMenu.Title = "_File";

        logsMenuItem = new MenuItem(Key.Null);
        logsMenuItem.Title = "_Logs";
        logsMenuItem.Data = "logsMenuItem";

        globalSettingsMenuItem = new MenuItem(Key.Null);
        globalSettingsMenuItem.Title = "_Global Settings";
        globalSettingsMenuItem.Data = "globalSettingsMenuItem";

        exitMenuItem = new MenuItem(Key.Null);
        exitMenuItem.Title = "E_xit";
        exitMenuItem.Data = "exitMenuItem";

        fileMenu.Children = new MenuItem[] { logsMenuItem, globalSettingsMenuItem, exitMenuItem };

        accountMenu = new MenuBarItem();
        accountMenu.Title = "_Account";

        accountSettingsMenuItem = new MenuItem(Key.Null);
        accountSettingsMenuItem.Title = "_Settings";
        accountSettingsMenuItem.Data = "accountSettingsMenuItem";

        guildMenuItem = new MenuItem(Key.Null);
        guildMenuItem.Title = "_Guild";
        guildMenuItem.Data = "guildMenuItem";

        accountMenu.Children = new MenuItem[] { accountSettingsMenuItem, guildMenuItem };
        menuBar.Menus = new MenuBarItem[] { fileMenu, accountMenu };
        Add(menuBar);
    }
}
