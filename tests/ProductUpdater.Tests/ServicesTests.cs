using System;
using System.IO;
using System.Threading;
using ProductUpdater.Services;
using ProductUpdater.Services.NotificationDispatchers;
using Xunit;

namespace ProductUpdater.Tests
{
    public class ServicesTests
    {
        [Fact]
        public void CircularQueueGoesRoundFromTheLastGivenAndGivesNullWhenNoneMatches()
        {
            var first = new TestNotifier();
            var second = new TestNotifier();
            var third = new TestNotifier();
            var queue = new NotifierCircularQueue(new[] { first, second, third });

            Assert.Same(first, queue.GetNextNotifier(n => true));
            // The search starts after first, and second is rejected.
            Assert.Same(third, queue.GetNextNotifier(n => n != second));
            // The search wraps around past the end.
            Assert.Same(first, queue.GetNextNotifier(n => true));
            // When only the last one given matches, it is found again as the final candidate.
            Assert.Same(first, queue.GetNextNotifier(n => n == first));
            // When nothing matches, the result is null.
            Assert.Null(queue.GetNextNotifier(n => false));
        }

        [Fact]
        public void SchedulerRunsTheActionRepeatedly()
        {
            var runs = 0;
            // Interlocked is used because the action runs on the scheduler thread, which is never
            // stopped.
            new Scheduler(TimeSpan.FromMilliseconds(10), () => Interlocked.Increment(ref runs));

            var deadline = DateTime.Now.AddSeconds(10);
            while (runs < 3 && DateTime.Now < deadline)
            {
                Thread.Sleep(10);
            }
            Assert.True(runs >= 3);
        }

        // Needs the stand-in update server (README)
        [Fact]
        public void UpdateDownloaderFetchesTheOnlineInstallerAndStartsItWithTheUpdateType()
        {
            // The stub installer writes its arguments to its own name with .args, so localName
            // ProductUpdaterTest gives this file in the temp folder.
            var record = Path.Combine(Path.GetTempPath(), "ProductUpdaterTest.args");
            // Deleting it first keeps a record from an earlier run from passing the test.
            File.Delete(record);

            new UpdateDownloader().Download(new Uri(OnlineInstallerUrlProvider.UpdateServerUrl, "OnlineInstaller.exe?product=DravotoMusicBox"),
                "tray_update", "ProductUpdaterTest");

            var deadline = DateTime.Now.AddSeconds(30);
            // The installer runs as a separate process, so the test waits for a non-empty record,
            // bounded at 30 s.
            while (!(File.Exists(record) && new FileInfo(record).Length > 0) && DateTime.Now < deadline)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("tray_update", File.ReadAllText(record));
        }
    }
}
