using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using FmUpdater;
using ProductUpdater.Model;

namespace ProductUpdater.Services
{
    public class UpdateChecker : IUpdateChecker
    {
        // The server publishes each product's latest version as <key name>.version
        public bool IsNewVersionAvailable(IDravotoApplication dravotoApplication)
        {
            try
            {
                using (var client = new WebClient())
                {
                    // The relative name is resolved against the base, so the base needs a trailing
                    // slash to keep its last path segment.
                    var latestVersion = client.DownloadString(new Uri(OnlineInstallerUrlProvider.UpdateServerUrl,
                        dravotoApplication.AppType.GetString() + ".version"));
                    // A malformed version string throws here, because only network failures are
                    // caught.
                    return new Version(latestVersion.Trim()) > dravotoApplication.CurrentVersion;
                }
            }
            catch (WebException)
            {
                // An unreachable server counts as no new version.
                return false;
            }
        }
    }

    public class OnlineInstallerUrlProvider : IOnlineInstallerUrlProvider
    {
        public static Uri UpdateServerUrl
        {
            // This is read on every access. A missing key gives null, and the Uri constructor
            // throws on it.
            get { return new Uri(ConfigurationManager.AppSettings["UpdateServerUrl"]); }
        }

        public Uri GetOnlineInstallerUrl(IDravotoApplication application)
        {
            // For example: OnlineInstaller.exe?product=DravotoMusicBox&lang=en-US.
            return new Uri(UpdateServerUrl, "OnlineInstaller.exe?product=" + application.AppType.GetString() +
                "&lang=" + application.CultureInfo.Name);
        }
    }

    public class UpdateDownloader : IUpdateDownloader
    {
        public void Download(Uri onlineInstallerUrl, string updateType, string localName)
        {
            // A fixed name in the temp folder, so a file left from an earlier download is
            // overwritten.
            var installerPath = Path.Combine(Path.GetTempPath(), localName + ".exe");
            using (var client = new WebClient())
            {
                client.DownloadFile(onlineInstallerUrl, installerPath);
            }
            // The update type is the installer's only argument. The installer is not waited for.
            Process.Start(installerPath, updateType);
        }
    }

    public class UrlOpener : IUrlOpener
    {
        private readonly Uri _uri;

        public UrlOpener(Uri uri)
        {
            _uri = uri;
        }

        public void OpenUri()
        {
            Process.Start(_uri.ToString());
        }
    }
}
