/*
 * Runs the program with the Terminal.Gui interface. Run starts the library, applies the chosen
 * color theme, routes Invoker through the main loop, shows the main form through UiHistoryHelper
 * and blocks in Application.Run until it is stopped. ShowMessage and ProcessMessageLoop hand modal
 * messages and pending events to the same library.
 */
using System;
using TorleLix.Common;
using TorleLix.TUI.Forms;
using TorleLix.TUI.Interactive.Utilities;
using TorleLix.TUI.Model;
using NStack;
using Terminal.Gui;
using Attribute = Terminal.Gui.Attribute;

namespace TorleLix.TUI.Interactive
{
    internal class InteractiveConsole : Program
    {
        public override void ShowMessage(string message, string title, bool error)
        {
            MessageBox.Query(title, message, "OK");
        }

        public override void ProcessMessageLoop()
        {
            Application.DoEvents();
        }

        protected override void Run()
        {
            Application.UseSystemConsole = false;
            Application.Init();
            InitializeTheme();

            // Invoker becomes the main loop's Invoke, which queues an action to run on the UI
            // loop.
            Invoker = Application.MainLoop.Invoke;

            try
            {
                UiHistoryHelper.Show(new FrmMain());
                // Blocks until a RequestStop, such as the one UiHistoryHelper.Back issues when the
                // last window closes. The finally block then shuts the library down even if a form
                // throws.
                Application.Run();
            }
            finally
            {
                Application.Shutdown();
            }
        }

        private static void InitializeTheme()
        {
            // Needs Application.Init to have run, since the attributes come from
            // Application.Driver. Disabled and Focus are copied from the current Base scheme, so
            // only the other three colors change.
            var defaultTheme = new ColorScheme
            {
                Normal = Application.Driver.MakeAttribute(Color.Black, Color.Gray),
                HotNormal = Application.Driver.MakeAttribute(Color.White, Color.DarkGray),
                HotFocus = Application.Driver.MakeAttribute(Color.BrightCyan, Color.DarkGray),
                Disabled = Colors.ColorSchemes["Base"].Disabled,
                Focus = Colors.ColorSchemes["Base"].Focus
            };
            var darkTheme = new ColorScheme
            {
                Normal = Application.Driver.MakeAttribute(Color.Gray, Color.Black),
                HotNormal = Application.Driver.MakeAttribute(Color.Gray, Color.DarkGray),
                HotFocus = Application.Driver.MakeAttribute(Color.Gray, Color.DarkGray),
                Disabled = Colors.ColorSchemes["Base"].Disabled,
                Focus = Colors.ColorSchemes["Base"].Focus
            };

            // Any other theme mode leaves the library's Base scheme as it is.
            switch (StartupOptions.ThemeMode)
            {
                case ConsoleThemeMode.Default:
                    Colors.ColorSchemes["Base"] = defaultTheme;
                    break;
                case ConsoleThemeMode.Dark:
                    Colors.ColorSchemes["Base"] = darkTheme;
                    break;
            }
        }
    }
}
