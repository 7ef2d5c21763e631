/*
 * Edits the shared automatic console update setting. The checkbox is reloaded from
 * GlobalSettings.Settings on every visibility change and when Cancel is clicked. OK only writes
 * the checkbox back and leaves the window open.
 */
using TorleLix.Common;
using TorleLix.TUI.Interactive;
using TorleLix.TUI.Interactive.Utilities;
using NStack;
using System;
using Terminal.Gui;

namespace TorleLix.TUI.Forms;

public class FrmGlobalSettings : Window, IFormEventListener
{
    private CheckBox automaticUpdates;
    private Button cancelButton;
    private MenuItem closeMenuItem;
    private MenuBarItem fileF9Menu;
    private Label label;
    private MenuBar menuBar;
    private Button okButton;
    private View view;

    public FrmGlobalSettings()
    {
        InitializeComponent();

        Title = "Global Settings";

        closeMenuItem.Action = UiHistoryHelper.Back;

        // Cancel restores the stored value instead of closing, so unsaved edits are lost.
        cancelButton.Clicked += ShowData;
        okButton.Clicked += SaveData;
    }

    public void OnVisibleChanged(bool visible)
    {
        ShowData();
    }

    private void ShowData()
    {
        automaticUpdates.Checked = GlobalSettings.Settings.AutomaticConsoleUpdate;
    }

    private void SaveData()
    {
        GlobalSettings.Settings.AutomaticConsoleUpdate = automaticUpdates.Checked;
    }

    private void InitializeComponent()
    {
        menuBar = new MenuBar();
        cancelButton = new Button();
        okButton = new Button();
        automaticUpdates = new CheckBox();
        label = new Label();
        view = new View();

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

        view.Width = Dim.Fill(0);
        view.Height = Dim.Fill(0);
        view.X = 0;
        view.Y = 1;
        view.Data = "view";
        view.TextAlignment = TextAlignment.Left;
        Add(view);

        label.Width = 8;
        label.Height = 1;
        label.X = 21;
        label.Y = 1;
        label.Data = "label";
        label.Text = "General";
        label.TextAlignment = TextAlignment.Left;
        view.Add(label);

        automaticUpdates.Width = 5;
        automaticUpdates.Height = 1;
        automaticUpdates.X = 3;
        automaticUpdates.Y = 3;
        automaticUpdates.Data = "automaticUpdates";
        automaticUpdates.Text = "Automatic Updates";
        automaticUpdates.TextAlignment = TextAlignment.Left;
        automaticUpdates.Checked = false;
        view.Add(automaticUpdates);

        okButton.Width = 6;
        okButton.Height = 1;
        okButton.X = 46;
        okButton.Y = 27;
        okButton.Data = "okButton";
        okButton.Text = "OK";
        okButton.TextAlignment = TextAlignment.Centered;
        okButton.IsDefault = false;
        Add(okButton);

        cancelButton.Width = 10;
        cancelButton.Height = 1;
        cancelButton.X = 55;
        cancelButton.Y = 27;
        cancelButton.Data = "cancelButton";
        cancelButton.Text = "Cancel";
        cancelButton.TextAlignment = TextAlignment.Centered;
        cancelButton.IsDefault = false;
        Add(cancelButton);

        menuBar.Width = Dim.Fill(0);
        menuBar.Height = 1;
        menuBar.X = 0;
        menuBar.Y = 0;
        menuBar.Data = "menuBar";
        menuBar.TextAlignment = TextAlignment.Left;

        fileF9Menu = new MenuBarItem();
        fileF9Menu.Title = "_File";

        closeMenuItem = new MenuItem(Key.Null);
        closeMenuItem.Title = "Close";
        closeMenuItem.Data = "closeMenuItem";

        fileF9Menu.Children = new MenuItem[] { closeMenuItem };
        menuBar.Menus = new MenuBarItem[] { fileF9Menu };
        Add(menuBar);
    }
}
