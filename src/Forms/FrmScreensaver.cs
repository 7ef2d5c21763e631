using TorleLix.TUI.Interactive.Utilities;
using Terminal.Gui;

namespace TorleLix.TUI.Forms;

/// <summary>
/// Blank window that UiHistoryHelper pushes after the inactivity timeout. Any key pops it, so the
/// window below shows again.
/// </summary>
public class FrmScreensaver : Window
{
    private Label hintLabel;

    public FrmScreensaver()
    {
        InitializeComponent();

        KeyPress += OnKeyPress;
    }

    private void OnKeyPress(KeyEventEventArgs e)
    {
        // Handled keeps the key from the window below, which has the focus once this one is gone.
        e.Handled = true;
        UiHistoryHelper.Back();
    }

    private void InitializeComponent()
    {
        hintLabel = new Label();

        Width = Dim.Fill(0);
        Height = Dim.Fill(0);
        X = 0;
        Y = 0;
        Modal = false;
        Border.BorderStyle = BorderStyle.None;
        Border.DrawMarginFrame = false;
        TextAlignment = TextAlignment.Left;
        Title = "";

        hintLabel.Width = 13;
        hintLabel.Height = 1;
        hintLabel.X = 0;
        hintLabel.Y = 0;
        hintLabel.Data = "hintLabel";
        hintLabel.Text = "Press any key";
        hintLabel.TextAlignment = TextAlignment.Left;
        Add(hintLabel);
    }
}
