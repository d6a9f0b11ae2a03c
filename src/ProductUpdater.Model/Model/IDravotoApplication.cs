using System;
using System.Windows.Media.Imaging;
using FmUpdater;

namespace ProductUpdater.Model
{
    public interface IDravotoApplication
    {
        bool IsInstalled { get; }
        bool IsNewVersionAvailable { get; }
        AppType AppType { get; }
        Version CurrentVersion { get; }
        System.Globalization.CultureInfo CultureInfo { get; }
        BitmapImage Icon { get; }
        /// <summary>
        /// The setter writes to HKCU, but the getter may return a later HKLM value.
        /// </summary>
        DateTime LastNotificationTime { get; set; }
        DateTime UpdaterNotificationTime { get; }

        string ToString();

        void Update();
        void DownloadUpdate(string updateType);
    }
}
