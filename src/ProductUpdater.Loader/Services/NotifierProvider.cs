using System;
using System.Collections.Generic;
using ProductUpdater.Annotations;
using ProductUpdater.Model;

namespace ProductUpdater.Services.NotificationDispatchers
{
    /// <summary>
    /// Fake notifiers take priority over regular ones. The last notification time is not updated
    /// here and must come from UpdateLastNotificationTime.
    /// </summary>
    public class NotifierProvider : INotifierProvider
    {
        private readonly Settings _settings;
        private readonly ICurrentTimeProvider _currentTimeProvider;
        private readonly NotifierCircularQueue _notifiersQueue;
        private TimeSpan _fakeNotificationDelay;
        private readonly bool _showNotificationsRepeatedly;
        private readonly TimeSpan _delayBetweenNotifications;
        /// <summary>
        /// This starts at DateTime.MinValue, so the first regular check already finds the delay
        /// over.
        /// </summary>
        private DateTime _lastNotification;

        public NotifierProvider(Settings settings, IEnumerable<INotifier> notifiers, TimeSpan delayBetweenNotifications, ICurrentTimeProvider currentTimeProvider)
        {
            _settings = settings;
            _currentTimeProvider = currentTimeProvider;
            _fakeNotificationDelay = TimeSpan.FromDays(settings.FakeUpdateTray.CycleIntervalInDays);
            _showNotificationsRepeatedly = settings.RealUpdateTray.ShowRepeatedly;
            _delayBetweenNotifications = delayBetweenNotifications;
            _notifiersQueue = new NotifierCircularQueue(notifiers);
        }
        
        public INotifier GetNextNotifier()
        {
            var currentTime = _currentTimeProvider.GetCurrentDateTime();
            var fakeNotifier = GetFakeNotifier(currentTime);

            if (fakeNotifier != null)
            {
                fakeNotifier.ShouldSendStatistics = true;
            }

            return fakeNotifier ?? GetRegularNotifier(currentTime);
        }

        public void UpdateLastNotificationTime(DateTime lastNotificationTime)
        {
            _lastNotification = lastNotificationTime;
        }

        private INotifier GetFakeNotifier(DateTime time)
        {
            if (!_settings.FakeUpdateTray.IsEnabled)
            {
                return null;
            }
            // -1 means no fixed weekday. An explicit null fails every weekday comparison below, so
            // no fake notifier is returned.
            if (_settings.FakeUpdateTray.UpdateDayOfWeek == -1)
            {
                return _notifiersQueue.GetNextNotifier(n =>
                {
                    // A notifier is shown at most one fake notification per calendar day.
                    if (n.LastNotificationTime.Date == time.Date)
                        return false;
                    // The first interval applies until a notification has been shown after
                    // installation, and then the cycle interval applies.
                    _fakeNotificationDelay = TimeSpan.FromDays(n.NotificationShownAfterInstallation
                        ? _settings.FakeUpdateTray.CycleIntervalInDays
                        : _settings.FakeUpdateTray.FakeUpdateFirstShowInDays);
                    return time - n.LastNotificationTime > _fakeNotificationDelay;
                });
            }
            var currentDayOfWeek = time.DayOfWeek;
            // Sunday is 0 in DayOfWeek, so 7 maps to Sunday and 8 to Monday. Other negative values
            // never match.
            var allowedDayOfWeek = _settings.FakeUpdateTray.UpdateDayOfWeek % 7;
            if ((int)currentDayOfWeek != allowedDayOfWeek)
            {
                return null;
            }
            // On the fixed weekday no interval is checked, only the once-per-day rule.
            return _notifiersQueue.GetNextNotifier(n => n.LastNotificationTime.Date != time.Date);
        }

        private INotifier GetRegularNotifier(DateTime time)
        {
            if (!_settings.RealUpdateTray.IsEnabled)
            {
                return null;
            }
            var delayIsOver = time - _lastNotification > _delayBetweenNotifications;
            // Both modes need the delay to be over. Repeated mode also allows notifiers that have
            // already been displayed.
            if (_showNotificationsRepeatedly)
            {
                if (delayIsOver == false)
                {
                    return null;
                }
                return _notifiersQueue.GetNextNotifier(n => n.IsReady);
            }
            if (delayIsOver == false)
            {
                return null;
            }
            return _notifiersQueue.GetNextNotifier(n => n.IsReady && n.HasBeenDisplayed == false);
        }
    }
}
