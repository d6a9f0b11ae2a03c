using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using ProductUpdater.Model;

namespace ProductUpdater.Services.NotificationDispatchers
{
    /// <summary>
    /// Unlike NotifierProvider, this class keeps its own timing and records the last notification
    /// itself after Notify.
    /// </summary>
    public class OldNotificationDispatcher
    {
        private readonly Dispatcher _notificationThreadDispatcher;
        private readonly TimeSpan _firstNotificationDelay;
        private readonly Settings _settings;
        private readonly TimeSpan _delayBetweenNotifications;
        private TimeSpan _fakeNotificationDelay;
        private readonly bool _showNotificationsRepeatedly;
        private readonly TimeSpan _checkInterval;
        private DateTime _lastNotification;
        private readonly NotifierCircularQueue _notifiersQueue;

        public OldNotificationDispatcher(Dispatcher notificationThreadDispatcher, IEnumerable<INotifier> notifiers, TimeSpan firstNotificationDelay, Settings settings,
            TimeSpan checkInterval)
        {
            var fullDelay = TimeSpan.FromHours(settings.RealUpdateTray.CycleIntervalInHours).Add(TimeSpan.FromTicks(1)); // compensation of the avoiding of zero value
            var notifiersArray = notifiers.ToArray();
            // The cycle is split across the notifiers, so 24 hours over 4 notifiers gives a little
            // over 6 hours each. An empty list throws DivideByZeroException.
            _delayBetweenNotifications = TimeSpan.FromTicks(fullDelay.Ticks / notifiersArray.Length);
            _notificationThreadDispatcher = notificationThreadDispatcher;
            _firstNotificationDelay = firstNotificationDelay;
            _settings = settings;
            _fakeNotificationDelay = TimeSpan.FromDays(settings.FakeUpdateTray.CycleIntervalInDays);
            _showNotificationsRepeatedly = settings.RealUpdateTray.ShowRepeatedly;
            // The check interval is the time a fake notification stays shown plus the gap between
            // products, for example 10 s + 5 min = 5 min 10 s.
            _checkInterval = TimeSpan.FromSeconds(_settings.FakeUpdateTray.FakeUpdateTrayTimeShownInSec) + TimeSpan.FromMinutes(_settings.FakeUpdateTray.IntervalBetweenProductsInMinutes);
            _notifiersQueue = new NotifierCircularQueue(notifiersArray);
        }

        public void Dispatch()
        {
            // This blocks the calling thread for the whole first delay.
            Thread.Sleep(_firstNotificationDelay);
            // The time is backdated by one full delay, so the first regular check already sees the
            // delay as exceeded.
            _lastNotification = DateTime.Now - _delayBetweenNotifications;

            // Timer ticks go through Sync and run on the notification dispatcher. The immediate
            // DoWork call below runs on the calling thread.
            new Scheduler(_checkInterval, Sync(DoWork));

            // Do not wait for first timer tick --> show first notification asap
            DoWork();
        }

        private Action Sync(Action action)
        {
            return () =>
            {
                // BeginInvoke queues the work and returns without waiting for it to finish.
                _notificationThreadDispatcher.BeginInvoke(action);
            };
        }

        private void DoWork()
        {
            var notifier = GetNextNotifier();
            if (notifier != null)
            {
                notifier.Notify();
                // The time is recorded only when a notifier was actually shown.
                _lastNotification = DateTime.Now;
            }
        }

        private INotifier GetNextNotifier()
        {
            var currentTime = DateTime.Now;
            var fakeNotifier = GetFakeNotifier(currentTime);

            if (fakeNotifier != null)
            {
                fakeNotifier.ShouldSendStatistics = true;
            }

            return fakeNotifier ?? GetRegularNotifier(currentTime);
        }

        private INotifier GetFakeNotifier(DateTime time)
        {
            if (!_settings.FakeUpdateTray.IsEnabled)
            {
                return null;
            }

            return _notifiersQueue.GetNextNotifier(n =>
            {
                // After a notification has been shown post-install, the cycle is measured from the
                // HKCU-only time. Before that, it is measured from the later of HKLM and HKCU.
                if (n.NotificationShownAfterInstallation)
                {
                    _fakeNotificationDelay = TimeSpan.FromDays(_settings.FakeUpdateTray.CycleIntervalInDays);
                    return time - n.UpdaterNotificationTime > _fakeNotificationDelay;
                }

                _fakeNotificationDelay = TimeSpan.FromDays(_settings.FakeUpdateTray.FakeUpdateFirstShowInDays);
                return time - n.LastNotificationTime > _fakeNotificationDelay;
            });
        }

        private INotifier GetRegularNotifier(DateTime time)
        {
            if (!_settings.RealUpdateTray.IsEnabled)
            {
                return null;
            }

            // The comparison is strict, so exactly the delay is not yet enough.
            var delayIsOver = time - _lastNotification > _delayBetweenNotifications;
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
