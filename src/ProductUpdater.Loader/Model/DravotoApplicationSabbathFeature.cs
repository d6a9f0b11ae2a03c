using System;
using System.Globalization;
using System.Security.AccessControl;
using System.Windows.Media.Imaging;
using FmUpdater;
using Microsoft.Win32;
using ProductUpdater.Annotations;
using ProductUpdater.Services;

namespace ProductUpdater.Model
{
    /// <summary>
    /// This follows the same registry rules as DravotoApplication. Here it is publicly constructed,
    /// Update goes through an injected IUrlOpener, and the icon is created on demand.
    /// </summary>
    public class DravotoApplicationSabbathFeature : IDravotoApplication
    {
        private const string DefaultVersion = "0.0.0.0";
        private const string DefaultCulture = "en-US";

        private readonly string _applicationSettingsRegistryPath;
        private readonly Uri _iconUri;
        private readonly IUrlOpener _urlOpener;
        private readonly IUpdateDownloader _updateDownloader;
        private readonly IUpdateChecker _updateChecker;
        private readonly IOnlineInstallerUrlProvider _onlineInstallerUrlProvider;
        private bool? _isNewVersionAvailable;
        private readonly string _applicationRegistryPath;
        private BitmapImage _icon;

        public DravotoApplicationSabbathFeature(AppType appType, string applicationSettingsRegistryPath, Uri iconUri,
            IUrlOpener urlOpener)
        {
            AppType = appType;
            _applicationSettingsRegistryPath = applicationSettingsRegistryPath;
            _iconUri = iconUri;
            _urlOpener = urlOpener;
            _applicationRegistryPath = "Software\\Dravoto\\" + AppTypeExtension.GetString(AppType);

            _onlineInstallerUrlProvider = new OnlineInstallerUrlProvider();
            _updateDownloader = new UpdateDownloader();
            _updateChecker = new UpdateChecker();
        }

        public AppType AppType { get; private set; }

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
            // The first answer, false included, is cached per instance.
            get { return _isNewVersionAvailable ?? (_isNewVersionAvailable = IsInstalled && _updateChecker.IsNewVersionAvailable(this)).Value; }
        }

        public BitmapImage Icon
        {
            // The image is created on first access and then reused.
            get { return _icon ?? (_icon = new BitmapImage(_iconUri)); }
        }

        public void Update()
        {
            // This only opens the address held by the opener. It downloads nothing.
            _urlOpener.OpenUri();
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
                return key != null ? new CultureInfo(key.GetValue("Culture", DefaultCulture) as string) : new CultureInfo(DefaultCulture);
            }
        }

        private static Version GetApplicationVersion(string applicationRegistryPath)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(applicationRegistryPath))
            {
                // An unparsable FileVersion throws. Only an absent key or value gives 0.0.0.0.
                return key != null ? new Version(key.GetValue("FileVersion", DefaultVersion) as string) : new Version(DefaultVersion);
            }
        }

        public DateTime LastNotificationTime
        {
            get
            {
                // This returns the later of the HKLM and HKCU times, and a missing value counts as
                // DateTime.MinValue.
                return GetRegistryKeyValue<DateTime>(_applicationRegistryPath,
                    key => TryParseDateTimeFromRegistryValue(key, "LastNotificationPopupTime", DateTime.MinValue),
                    (localVal, userVal) => localVal > userVal);
            }
            set
            {
                using (var key = Registry.CurrentUser.CreateSubKey(_applicationRegistryPath))
                {
                    // The ru-RU format must match the parse culture in
                    // TryParseDateTimeFromRegistryValue.
                    key.SetValue("LastNotificationPopupTime", value.ToString(new CultureInfo("ru-RU")));
                }
            }
        }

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
                // This reads HKCU only.
                using (var user = Registry.CurrentUser.OpenSubKey(_applicationRegistryPath))
                    return TryParseDateTimeFromRegistryValue(user, "LastNotificationPopupTime", DateTime.MinValue);
            }
        }

        private DateTime TryParseDateTimeFromRegistryValue(RegistryKey key, string name, DateTime defaultValue)
        {
            // Any failure, including a null key or a missing value, returns defaultValue.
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
