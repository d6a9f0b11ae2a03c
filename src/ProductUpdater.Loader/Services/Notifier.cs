using System;
using ProductUpdater.Model;
using ProductUpdater.Services.NotificationDispatchers;
using ProductUpdater.Views;

namespace ProductUpdater.Services
{
    /// <summary>
    /// Wraps an installed product as an INotifier, and all of its times are read from the product.
    /// </summary>
    public class Notifier : INotifier
    {
        private readonly IDravotoApplication _application;
        private readonly int _timeShownInSec;

        public Notifier(IDravotoApplication application, int timeShownInSec)
        {
            _application = application;
            _timeShownInSec = timeShownInSec;
        }

        public bool IsReady
        {
            get { return _application.IsNewVersionAvailable; }
        }

        public DateTime LastNotificationTime
        {
            get { return _application.LastNotificationTime; }
        }

        public DateTime UpdaterNotificationTime
        {
            get { return _application.UpdaterNotificationTime; }
        }

        // This updater has shown the product's pop-up before, not only the installer has left its time
        public bool NotificationShownAfterInstallation
        {
            get { return UpdaterNotificationTime != DateTime.MinValue; }
        }

        public bool HasBeenDisplayed { get; private set; }

        // Set for the one fake pop-up about to be shown
        public bool ShouldSendStatistics { get; set; }

        public void Notify()
        {
            _application.LastNotificationTime = DateTime.Now;
            HasBeenDisplayed = true;
            new UpdateWindow(_application, _timeShownInSec, ShouldSendStatistics).Show();
            // The flag was passed to the window above, so clearing it here keeps later pop-ups
            // from sending statistics.
            ShouldSendStatistics = false;
        }
    }

    /// <summary>
    /// The production clock for NotifierProvider. Tests use a fixed one instead.
    /// </summary>
    public class CurrentTimeProvider : ICurrentTimeProvider
    {
        public DateTime GetCurrentDateTime()
        {
            // This is local time, the same kind Notify stamps.
            return DateTime.Now;
        }
    }
}
