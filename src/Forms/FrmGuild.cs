/*
 * Shows a guild window titled with the guild name and its server's short name, with a Close item
 * that steps back in the UI history.
 */
using TorleLix.Common;
using TorleLix.TUI.Interactive.Utilities;
using NStack;
using System;
using Terminal.Gui;

namespace TorleLix.TUI.Forms;

public class FrmGuild : Window
{
    private MenuItem closeMenuItem;
    private MenuBarItem fileF9Menu;
    private MenuBar menuBar;

    public FrmGuild(Guild g)
    {
        InitializeComponent();

        Title = "Guild - " + g.Name + "@" + g.Server.ShortName;

        closeMenuItem.Action = UiHistoryHelper.Back;
    }

    private void InitializeComponent()
    {
        menuBar = new MenuBar();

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
