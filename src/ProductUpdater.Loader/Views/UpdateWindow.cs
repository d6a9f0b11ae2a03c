using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Common.Tools;
using ProductUpdater.Model;

namespace ProductUpdater.Views
{
    // The update pop-up at the bottom right of the work area; it closes itself after timeShownInSec
    public class UpdateWindow : Window
    {
        public UpdateWindow(IDravotoApplication application, int timeShownInSec, bool sendStatistics)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            Topmost = true;
            ShowInTaskbar = false;

            var updateButton = new Button { Content = "Update", Margin = new Thickness(8), Padding = new Thickness(8, 2, 8, 2) };
            updateButton.Click += (sender, args) =>
            {
                Send(sendStatistics, AnalyticsEventType.ClickFakeInMainWindow);
                application.Update();
                Close();
            };
            var closeButton = new Button { Content = "Close", Margin = new Thickness(8), Padding = new Thickness(8, 2, 8, 2) };
            closeButton.Click += (sender, args) =>
            {
                Send(sendStatistics, AnalyticsEventType.CloseFakeInMainWindow);
                Close();
            };

            var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(8) };
            panel.Children.Add(new Image { Source = application.Icon, Width = 48, Height = 48 });
            panel.Children.Add(new TextBlock
            {
                Text = "A new version of " + application.AppType + " is available",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8)
            });
            panel.Children.Add(updateButton);
            panel.Children.Add(closeButton);
            Content = panel;

            // ActualWidth and ActualHeight are only known after layout, so the window is placed on
            // Loaded, not in the constructor.
            Loaded += (sender, args) =>
            {
                // For example, a work area right edge of 1920 and a width of 400 give Left 1520,
                // flush with the corner above the taskbar.
                Left = SystemParameters.WorkArea.Right - ActualWidth;
                Top = SystemParameters.WorkArea.Bottom - ActualHeight;
            };

            // The timer starts in the constructor, so the time shown counts from here, not from
            // Show.
            var closeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(timeShownInSec) };
            closeTimer.Tick += (sender, args) => Close();
            // Stops the timer when the window closes first, so it does not tick after the window
            // is gone.
            Closed += (sender, args) => closeTimer.Stop();
            closeTimer.Start();

            // The show event is sent before the window actually appears.
            Send(sendStatistics, AnalyticsEventType.ShowFakeInMainWindow);
        }

        /// <summary>
        /// All three events follow the one flag fixed at construction.
        /// </summary>
        private static void Send(bool sendStatistics, AnalyticsEventType eventType)
        {
            if (sendStatistics)
            {
                Analytics.SendEvent(eventType);
            }
        }
    }
}
