using System;
using ProductUpdater.Model;

namespace ProductUpdater.Services
{
    public interface IUpdateChecker
    {
        bool IsNewVersionAvailable(IDravotoApplication dravotoApplication);
    }

    public interface IUpdateDownloader
    {
        /// <summary>
        /// The callers shown pass AppType.ToString() as localName.
        /// </summary>
        void Download(Uri onlineInstallerUrl, string updateType, string localName);
    }

    public interface IOnlineInstallerUrlProvider
    {
        Uri GetOnlineInstallerUrl(IDravotoApplication application);
    }

    public interface INotifier
    {
        void Notify();
        bool IsReady { get; }
        DateTime LastNotificationTime { get; }
        bool HasBeenDisplayed { get; }
        DateTime UpdaterNotificationTime { get; }
        bool NotificationShownAfterInstallation { get; }
        /// <summary>
        /// The dispatchers set this to true only when the notifier was picked as a fake one.
        /// </summary>
        bool ShouldSendStatistics { get; set; }
    }
}

namespace ProductUpdater.Services.NotificationDispatchers
{
    public interface INotifierProvider
    {
        /// <summary>
        /// Returns null when no notifier is due.
        /// </summary>
        INotifier GetNextNotifier();
        /// <summary>
        /// The regular delay is measured from this time, so callers must report each shown
        /// notification.
        /// </summary>
        void UpdateLastNotificationTime(DateTime lastNotificationTime);
    }

    public interface ICurrentTimeProvider
    {
        DateTime GetCurrentDateTime();
    }
}

namespace ProductUpdater.Services
{
    public interface IUrlOpener
    {
        void OpenUri();
    }
}
