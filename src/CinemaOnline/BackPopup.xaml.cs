/*
 * Shows a square floating window near the bottom-right of the work area whose button moves the
 * given MainWindow's web view back one page when it has history, and the popup closes itself when
 * that MainWindow closes.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace CinemaOnline
{
    public partial class BackPopup : Window
    {
        private MainWindow main;

        public BackPopup(MainWindow m)
        {
            InitializeComponent();
            main = m;
            this.Loaded += BackPopup_Loaded;

            // Subscribing to the main window's Closed event keeps this popup from staying open
            // after it.
            main.Closed += Main_Closed;
        }

        private void BackPopup_Loaded(object sender, RoutedEventArgs e)
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            // The side is 15% of the primary screen width; for example, a 1920 px wide screen
            // gives 288 px for both the window and the button.
            double size = screenWidth * 0.15;

            this.Width = size;
            this.Height = size;
            BackBtn.Width = size;
            BackBtn.Height = size;

            Left = SystemParameters.WorkArea.Right - this.Width - 10;
            Top = SystemParameters.WorkArea.Bottom - this.Height + 100;
        }

        private void Main_Closed(object sender, EventArgs e)
        {
            Close();
        }

        private void BackBtn_Click(object sender, MouseButtonEventArgs e)
        {
            if (main.web.CanGoBack)
            {
                main.web.GoBack();
            }
        }
    }
}
