using System;
using ProductUpdater.Services;
using ProductUpdater.Services.NotificationDispatchers;

namespace ProductUpdater.Tests
{
    /// <summary>
    /// Every flag is settable. Notify counts calls and marks the notifier displayed, as Notifier
    /// does.
    /// </summary>
    public class TestNotifier : INotifier
    {
        public int Notifications;

        public bool IsReady { get; set; }
        public DateTime LastNotificationTime { get; set; }
        public bool HasBeenDisplayed { get; set; }
        public DateTime UpdaterNotificationTime { get; set; }
        /// <summary>
        /// Set on its own here, while in Notifier it follows UpdaterNotificationTime.
        /// </summary>
        public bool NotificationShownAfterInstallation { get; set; }
        public bool ShouldSendStatistics { get; set; }

        public void Notify()
        {
            Notifications++;
            HasBeenDisplayed = true;
        }
    }

    public class TestClock : ICurrentTimeProvider
    {
        /// <summary>
        /// The day-of-week test relies on this being a Thursday.
        /// </summary>
        public DateTime Now = new DateTime(2026, 12, 10, 12, 0, 0);

        public DateTime GetCurrentDateTime()
        {
            return Now;
        }
    }
}
