using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using ProductUpdater.Model;
using ProductUpdater.Services;
using ProductUpdater.Services.NotificationDispatchers;

namespace ProductUpdater
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // The settings file is read from beside the executable, not the working directory, and
            // a missing file throws here.
            var settings = new Settings(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.json")));
            var notifiers = new InstalledApplicationProvider().InstalledApplications
                .Select(a => new Notifier(a, settings.FakeUpdateTray.FakeUpdateTrayTimeShownInSec)).ToArray();
            // With no installed products, exit before the per-product delay below divides by zero.
            if (notifiers.Length == 0)
            {
                return;
            }

            // As OldNotificationDispatcher: the cycle is shared among the products, the check follows each pop-up
            var fullDelay = TimeSpan.FromHours(settings.RealUpdateTray.CycleIntervalInHours).Add(TimeSpan.FromTicks(1));
            // With a 24-hour cycle and 4 products, each product gets a 6-hour share, because the
            // added tick is lost in the division.
            var notifierProvider = new NotifierProvider(settings, notifiers, TimeSpan.FromTicks(fullDelay.Ticks / notifiers.Length),
                new CurrentTimeProvider());
            // A pop-up shown for 30 s with a 60-minute gap between products gives a check every
            // 60.5 minutes.
            var checkInterval = TimeSpan.FromSeconds(settings.FakeUpdateTray.FakeUpdateTrayTimeShownInSec) +
                TimeSpan.FromMinutes(settings.FakeUpdateTray.IntervalBetweenProductsInMinutes);

            var dispatcher = Dispatcher.CurrentDispatcher;
            Action showNext = () =>
            {
                var notifier = notifierProvider.GetNextNotifier();
                if (notifier != null)
                {
                    notifier.Notify();
                    notifierProvider.UpdateLastNotificationTime(DateTime.Now);
                }
            };
            // The scheduler thread posts showNext to this dispatcher, so the window is always
            // created on the UI thread.
            new Scheduler(checkInterval, () => dispatcher.BeginInvoke(showNext));
            // The first check runs at once instead of waiting one interval.
            showNext();
            // This runs the message loop until the dispatcher shuts down, and the process lives as
            // long as this loop does.
            Dispatcher.Run();
        }
    }
}
