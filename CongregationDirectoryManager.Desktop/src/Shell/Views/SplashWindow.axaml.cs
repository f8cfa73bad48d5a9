/*
 * Splash window code-behind that loads its XAML and fixes its theme once opened.
 */
using System;
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Shell.Views
{
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);

            // Copies the resolved theme into the requested one, so later application theme changes
            // stop flowing into this window.
            RequestedThemeVariant = ActualThemeVariant;
        }
    }
}
