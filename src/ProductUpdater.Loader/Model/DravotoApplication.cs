using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.AccessControl;
using System.Windows.Media.Imaging;
using FmUpdater;
using Microsoft.Win32;
using ProductUpdater.Services;
using ProductUpdater.Tools;

namespace ProductUpdater.Model
{
    public partial class DravotoApplication : IDravotoApplication
    {
        private const string DefaultVersion = "0.0.0.0";
        private const string DefaultCulture = "en-US";

        /// <summary>
        /// The constructor is private, so only these four instances exist, and they are reached
        /// through the static properties below.
        /// </summary>
        private static readonly Tools.Lazy<DravotoApplication> _videoConverter =
            new Tools.Lazy<DravotoApplication>(
                () => new DravotoApplication(AppType.VideoConverter, "Software\\Dravoto\\DravotoVideoConverter",
                    new Uri("Resources/fvc_logo.png", UriKind.Relative)));

        private static readonly Tools.Lazy<DravotoApplication> _videoDownloader =
            new Tools.Lazy<DravotoApplication>(
                () => new DravotoApplication(AppType.VideoDownloader,
                    "Software\\Dravoto\\DravotoVideoDownloader\\SystemSettings",
                    new Uri("Resources/fvd_logo.png", UriKind.Relative)));

        private static readonly Tools.Lazy<DravotoApplication> _audioConverter =
            new Tools.Lazy<DravotoApplication>(
                () => new DravotoApplication(AppType.AudioConverter, "Software\\Dravoto\\DravotoAudioConverter",
                    new Uri("Resources/fac_logo.png", UriKind.Relative)));

        private static readonly Tools.Lazy<DravotoApplication> _musicBox =
            new Tools.Lazy<DravotoApplication>(
                () => new DravotoApplication(AppType.MusicBox, "Software\\Dravoto\\DravotoMusicBox\\SystemSettings",
                    new Uri("Resources/fmb_logo.png", UriKind.Relative)));

        private static IEnumerable<DravotoApplication> _installedApplications;
        private readonly string _applicationSettingsRegistryPath;
        private readonly IUpdateDownloader _updateDownloader;
        private readonly IUpdateChecker _updateChecker;
        private readonly IOnlineInstallerUrlProvider _onlineInstallerUrlProvider;
        private bool? _isNewVersionAvailable;
        private readonly string _applicationRegistryPath;

        private DravotoApplication(AppType appType, string applicationSettingsRegistryPath, Uri iconUri)
        {
            AppType = appType;
            _applicationSettingsRegistryPath = applicationSettingsRegistryPath;
            // Notification times live under this per-type path, which differs from the settings
            // path used for version and culture.
            _applicationRegistryPath = "Software\\Dravoto\\" + AppTypeExtension.GetString(AppType);

            _onlineInstallerUrlProvider = new OnlineInstallerUrlProvider();
            _updateDownloader = new UpdateDownloader();
            _updateChecker = new UpdateChecker();

            // The icon is built in the constructor. DravotoApplicationSabbathFeature builds it on
            // first use instead.
            Icon = new BitmapImage(iconUri);
        }

        public static DravotoApplication VideoConverter
        {
            get { return _videoConverter.Value; }
        }

        public static DravotoApplication VideoDownloader
        {
            get { return _videoDownloader.Value; }
        }

        public static DravotoApplication AudioConverter
        {
            get { return _audioConverter.Value; }
        }

        public static DravotoApplication MusicBox
        {
            get { return _musicBox.Value; }
        }

        public AppType AppType { get; private set; }
        
        /// <summary>
        /// This reads HKLM on every access and is never cached.
        /// </summary>
        public Version CurrentVersion
        {
            get { return GetApplicationVersion(_applicationSettingsRegistryPath); }
        }

        public CultureInfo CultureInfo
        {
            get { return GetApplicationCulture(_applicationSettingsRegistryPath); }
        }

        public bool IsInstalled
        {
            get { return CurrentVersion != new Version(DefaultVersion); }
        }

        public bool IsNewVersionAvailable
        {
            // The first result, false included, is kept for the life of this shared instance, so a
            // later install or release is not seen.
            get { return _isNewVersionAvailable ?? (_isNewVersionAvailable = IsInstalled && _updateChecker.IsNewVersionAvailable(this)).Value; }
        }

        public BitmapImage Icon { get; private set; }

        public static IEnumerable<DravotoApplication> InstalledApplications
        {
            // Where is deferred, so every enumeration reads the registry again.
            get { return AllApplications.Where(a => a.IsInstalled); }
        }

        public static IEnumerable<DravotoApplication> AllApplications
        {
            get { return new[] { VideoConverter, VideoDownloader, AudioConverter, MusicBox }; }
        }

        public void DownloadUpdate(string updateType)
        {
            _updateDownloader.Download(GetOnlineInstallerUrl(), updateType, AppType.ToString());
        }

        public override string ToString()
        {
            return AppType + " " + CurrentVersion;
        }

        private Uri GetOnlineInstallerUrl()
        {
            return _onlineInstallerUrlProvider.GetOnlineInstallerUrl(this);
        }

        private static CultureInfo GetApplicationCulture(string applicationRegistryPath)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(applicationRegistryPath))
            {
                // The culture comes from HKCU, while the version comes from HKLM. The default
                // applies only when the key or value is absent.
                return key != null ? new CultureInfo(key.GetValue("Culture", DefaultCulture) as string) : new CultureInfo(DefaultCulture);
            }
        }

        private static Version GetApplicationVersion(string applicationRegistryPath)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(applicationRegistryPath))
            {
                // A FileVersion string that Version cannot parse throws here. Only a missing key
                // or value falls back to 0.0.0.0.
                return key != null ? new Version(key.GetValue("FileVersion", DefaultVersion) as string) : new Version(DefaultVersion);
            }
        }

        public DateTime LastNotificationTime
        {
            get
            {
                // This returns the later of the HKLM and HKCU times. A missing or unparsable value
                // counts as DateTime.MinValue, and on a tie the HKCU value wins.
                return GetRegistryKeyValue<DateTime>(_applicationRegistryPath,
                    key => TryParseDateTimeFromRegistryValue(key, "LastNotificationPopupTime", DateTime.MinValue),
                    (localVal, userVal) => localVal > userVal);
            }
            set
            {
                using (var key = Registry.CurrentUser.CreateSubKey(_applicationRegistryPath))
                {
                    // The time is written only to HKCU, in ru-RU format.
                    // TryParseDateTimeFromRegistryValue parses with the same culture, so both must
                    // change together.
                    key.SetValue("LastNotificationPopupTime", value.ToString(new CultureInfo("ru-RU")));
                }
            }
        }

        /// <summary>
        /// The parser gets null for an absent key and must handle it. A true predicate picks the
        /// HKLM value.
        /// </summary>
        private T GetRegistryKeyValue<T>(string registryKey, Func<RegistryKey, T> parser, Func<T, T, bool> predicate)
        {
            T localVal;
            T userVal;
            using (var local = Registry.LocalMachine.OpenSubKey(registryKey))
            using (var user = Registry.CurrentUser.OpenSubKey(registryKey))
            {
                localVal = parser(local);
                userVal = parser(user);
            }

            return predicate(localVal, userVal) ? localVal : userVal;
        }

        public DateTime UpdaterNotificationTime
        {
            get
            {
                // This reads HKCU only, unlike LastNotificationTime.
                using (var user = Registry.CurrentUser.OpenSubKey(_applicationRegistryPath))
                    return TryParseDateTimeFromRegistryValue(user, "LastNotificationPopupTime", DateTime.MinValue);
            }
        }

        private DateTime TryParseDateTimeFromRegistryValue(RegistryKey key, string name, DateTime defaultValue)
        {
            // A null key, a missing value (parsed as an empty string) or a bad format all throw
            // inside the try and return defaultValue.
            DateTime dateTime = defaultValue;
            try
            {
                dateTime = DateTime.Parse(key.GetValue(name) as string ?? string.Empty, new CultureInfo("ru-RU"));
            }
            catch
            {
            }
            return dateTime;
        }
    }
}
