/*
 * Edits one account's auto-login flag. The checkbox is loaded from the account's settings whenever
 * the window's visibility changes and when Reset is clicked. Save copies the checkbox back into
 * those settings. Save & Close does the same and then steps back in the UI history.
 */
using TorleLix.Common;
using TorleLix.TUI.Interactive;
using TorleLix.TUI.Interactive.Utilities;
using NStack;
using System;
using Terminal.Gui;

namespace TorleLix.TUI.Forms;

public class FrmAccountSettings : Window, IFormEventListener
{

    /// <summary>
    /// The account whose Settings are read and written; it is fixed at construction.
    /// </summary>
    private readonly Account _account;

    private CheckBox autoLogin;
    private Button btn_reset;
    private Button btn_save;
    private Button btn_saveAndClose;
    private MenuItem closeMenuItem;
    private MenuBarItem fileMenu;
    private Label label;
    private MenuBar menuBar;
    private View view;

    public FrmAccountSettings(Account a)
    {
        InitializeComponent();

        Title = "Settings - " + a.Identifier;
        _account = a;

        closeMenuItem.Action = UiHistoryHelper.Back;

        // Reset reloads the stored value, which discards any unsaved checkbox change.
        btn_reset.Clicked += ShowData;
        btn_save.Clicked += SaveData;
        btn_saveAndClose.Clicked += SaveDataAndClose;
    }

    public void OnVisibleChanged(bool visible)
    {
        ShowData();
    }

    private void SaveDataAndClose()
    {
        SaveData();
        UiHistoryHelper.Back();
    }

    private void ShowData()
    {
        autoLogin.Checked = _account.Settings.Autologin;
    }

    private void SaveData()
    {
        _account.Settings.Autologin = autoLogin.Checked;
    }

    private void InitializeComponent()
    {
        menuBar = new MenuBar();
        btn_reset = new Button();
        btn_saveAndClose = new Button();
        btn_save = new Button();
        autoLogin = new CheckBox();
        label = new Label();
        view = new View();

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

        view.Width = Dim.Fill(0);
        view.Height = Dim.Fill(0);
        view.X = 0;
        view.Y = 1;
        view.Visible = true;
        view.Data = "view";
        view.TextAlignment = TextAlignment.Left;
        Add(view);

        label.Width = 4;
        label.Height = 1;
        label.X = 19;
        label.Y = 1;
        label.Visible = true;
        label.Data = "label";
        label.Text = "General";
        label.TextAlignment = TextAlignment.Left;
        view.Add(label);

        autoLogin.Width = 6;
        autoLogin.Height = 1;
        autoLogin.X = 2;
        autoLogin.Y = 2;
        autoLogin.Visible = true;
        autoLogin.Data = "autoLogin";
        autoLogin.Text = "Auto Login";
        autoLogin.TextAlignment = TextAlignment.Left;
        autoLogin.Checked = false;
        view.Add(autoLogin);

        btn_save.Width = 8;
        btn_save.Height = 1;
        btn_save.X = 40;
        btn_save.Y = 25;
        btn_save.Visible = true;
        btn_save.Data = "btn_save";
        btn_save.Text = "Save";
        btn_save.TextAlignment = TextAlignment.Centered;
        btn_save.IsDefault = false;
        view.Add(btn_save);

        btn_saveAndClose.Width = 14;
        btn_saveAndClose.Height = 1;
        btn_saveAndClose.X = 49;
        btn_saveAndClose.Y = 25;
        btn_saveAndClose.Visible = true;
        btn_saveAndClose.Data = "btn_saveAndClose";
        btn_saveAndClose.Text = "Save&_Close";
        btn_saveAndClose.TextAlignment = TextAlignment.Centered;
        btn_saveAndClose.IsDefault = false;
        view.Add(btn_saveAndClose);

        btn_reset.Width = 10;
        btn_reset.Height = 1;
        btn_reset.X = 64;
        btn_reset.Y = 25;
        btn_reset.Visible = true;
        btn_reset.Data = "btn_reset";
        btn_reset.Text = "Reset";
        btn_reset.TextAlignment = TextAlignment.Centered;
        btn_reset.IsDefault = false;
        view.Add(btn_reset);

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
        menuBar.Menus = new MenuBarItem[] { fileMenu };
        Add(menuBar);
    }
}
