using System;
using System.Windows.Threading;
using ProductUpdater.Model;
using ProductUpdater.Services;
using ProductUpdater.Services.NotificationDispatchers;
using Xunit;

namespace ProductUpdater.Tests
{
    public class NotifierProviderTests
    {
        private readonly TestClock _clock = new TestClock(); // a Thursday, noon

        /// <summary>
        /// The keys are spelled as Settings reads them, and fakeExtra is spliced inside
        /// Fake_Update_Tray. Defaults: first show after 0.5 days, a 7-day fake cycle, and a 1-hour
        /// real cycle.
        /// </summary>
        private static Settings Settings(bool fake, bool real, string fakeExtra = "", bool showRepeatedly = false)
        {
            return new Settings(@"{""Real_Update_Tray"": {""Enabled"": " + real.ToString().ToLower() + @", ""ShowRepeatedly"": " +
                showRepeatedly.ToString().ToLower() + @", ""CycleIntervalInHours"": 1},
                ""Fake_Update_Tray"": {""Enabled"": " + fake.ToString().ToLower() +
                @", ""FakeUpdateFistShowInDays"": 0.5, ""CycleIntervalInDays"": 7, ""IntervalBetweenProductsInMinutes"": 60" + fakeExtra + "}}");
        }

        private INotifier Next(Settings settings, TestNotifier notifier)
        {
            // A new provider is built for each call, so no state carries over between calls.
            return new NotifierProvider(settings, new[] { notifier }, TimeSpan.FromHours(1), _clock).GetNextNotifier();
        }

        /// <summary>
        /// byUpdater false means only the installer's time exists, so the first-show wait applies
        /// instead of the cycle.
        /// </summary>
        private TestNotifier Shown(double daysAgo, bool byUpdater = true)
        {
            return new TestNotifier
            {
                LastNotificationTime = _clock.Now.AddDays(-daysAgo),
                NotificationShownAfterInstallation = byUpdater
            };
        }

        [Fact]
        public void NoFakeNotificationWhenDisabled()
        {
            // The real notifier is not ready, so even a 30-day-old pop-up gives nothing when fake
            // is off.
            Assert.Null(Next(Settings(false, true), Shown(30)));
        }

        [Fact]
        public void FakeNotificationFirstAfterFirstShowDaysThenEveryCycleNeverTwiceADay()
        {
            var settings = Settings(true, false);

            // 0.55 days is past the 0.5-day first show, so the pop-up is due and marked to send
            // statistics.
            var afterInstallation = Shown(0.55, false);
            Assert.Same(afterInstallation, Next(settings, afterInstallation));
            Assert.True(afterInstallation.ShouldSendStatistics);
            Assert.Null(Next(settings, Shown(0.45, false)));
            // After the updater has shown it, the 7-day cycle applies: 6 days is too early and 8
            // days is due.
            Assert.Null(Next(settings, Shown(6)));
            Assert.NotNull(Next(settings, Shown(8)));

            settings.FakeUpdateTray.FakeUpdateFirstShowInDays = 0;
            // Even with no first-show wait, a pop-up 0.1 days ago is expected to block another.
            Assert.Null(Next(settings, Shown(0.1, false)));
        }

        [Fact]
        public void FakeNotificationOnlyOnUpdateDayOfWeek()
        {
            var settings = Settings(true, false, @", ""UpdateDayOfWeek"": 11"); // Thursday

            // On the update day, one day since the last pop-up is expected to be enough, despite
            // the 7-day cycle.
            Assert.NotNull(Next(settings, Shown(1)));
            Assert.Null(Next(settings, Shown(0)));
            _clock.Now = _clock.Now.AddDays(1);
            // The next day is not the update day, so even 8 days gives nothing.
            Assert.Null(Next(settings, Shown(8)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RealNotificationsWhenReadyAfterTheDelayRoundRobinOnceEachUnlessRepeated(bool showRepeatedly)
        {
            var first = new TestNotifier { IsReady = true };
            var notReady = new TestNotifier();
            var third = new TestNotifier { IsReady = true };
            var provider = new NotifierProvider(Settings(false, true, "", showRepeatedly), new[] { first, notReady, third },
                TimeSpan.FromHours(1), _clock);
            Func<INotifier> showNext = () =>
            {
                var notifier = provider.GetNextNotifier();
                if (notifier != null)
                {
                    notifier.Notify();
                    provider.UpdateLastNotificationTime(_clock.Now);
                }
                return notifier;
            };

            Assert.Same(first, showNext());
            // Real notifications never send statistics.
            Assert.False(first.ShouldSendStatistics);
            // Less than the one-hour delay has passed since the last pop-up.
            Assert.Null(showNext());
            _clock.Now = _clock.Now.AddHours(2);
            // The not-ready notifier is skipped.
            Assert.Same(third, showNext());
            _clock.Now = _clock.Now.AddHours(2);
            // Once every ready notifier has been shown, only ShowRepeatedly brings the first back.
            Assert.Equal(showRepeatedly ? first : null, showNext());
        }

        [Fact]
        public void OldDispatcherNotifiesTheFirstDueNotifierAtOnce()
        {
            var notReady = new TestNotifier();
            var ready = new TestNotifier { IsReady = true };

            // The test expects the first ready notifier to be notified before Dispatch returns.
            new OldNotificationDispatcher(Dispatcher.CurrentDispatcher, new[] { notReady, ready }, TimeSpan.Zero,
                Settings(false, true), TimeSpan.FromHours(1)).Dispatch();

            Assert.Equal(1, ready.Notifications);
            Assert.Equal(0, notReady.Notifications);
        }
    }
}
