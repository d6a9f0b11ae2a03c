using System;
using System.Collections.Generic;
using System.Linq;
using FmUpdater;
using ProductUpdater.Annotations;
using ProductUpdater.Services;
using ProductUpdater.Tools;

namespace ProductUpdater.Model
{
    /// <summary>
    /// Each provider builds its own four applications, so cached results such as
    /// IsNewVersionAvailable and Icon are not shared with other providers or with
    /// DravotoApplication's statics.
    /// </summary>
    public class InstalledApplicationProvider
    {
        private readonly Tools.Lazy<DravotoApplicationSabbathFeature> _videoConverter =
            new Tools.Lazy<DravotoApplicationSabbathFeature>(
                () => new DravotoApplicationSabbathFeature(AppType.VideoConverter, "Software\\Dravoto\\DravotoVideoConverter",
                    new Uri("Resources/fvc_logo.png", UriKind.Relative), new UrlOpener(new Uri(@"http://www.vendor.example/free_video_converter/?from=tray_update"))));

        private readonly Tools.Lazy<DravotoApplicationSabbathFeature> _videoDownloader =
            new Tools.Lazy<DravotoApplicationSabbathFeature>(
                () => new DravotoApplicationSabbathFeature(AppType.VideoDownloader,
                    "Software\\Dravoto\\DravotoVideoDownloader\\SystemSettings",
                    new Uri("Resources/fvd_logo.png", UriKind.Relative), new UrlOpener(new Uri(@"http://www.vendor.example/free_video_downloader/?from=tray_update"))));

        private readonly Tools.Lazy<DravotoApplicationSabbathFeature> _audioConverter =
            new Tools.Lazy<DravotoApplicationSabbathFeature>(
                () => new DravotoApplicationSabbathFeature(AppType.AudioConverter, "Software\\Dravoto\\DravotoAudioConverter",
                    new Uri("Resources/fac_logo.png", UriKind.Relative), new UrlOpener(new Uri(@"http://www.vendor.example/free_audio_converter/?from=tray_update"))));

        private readonly Tools.Lazy<DravotoApplicationSabbathFeature> _musicBox =
            new Tools.Lazy<DravotoApplicationSabbathFeature>(
                () => new DravotoApplicationSabbathFeature(AppType.MusicBox, "Software\\Dravoto\\DravotoMusicBox\\SystemSettings",
                    new Uri("Resources/fmb_logo.png", UriKind.Relative), new UrlOpener(new Uri(@"http://www.vendor.example/free_music_box/?from=tray_update"))));

        private readonly IEnumerable<DravotoApplicationSabbathFeature> _allApplications;

        public InstalledApplicationProvider()
        {
            // Every Value is read here, so all four applications are created together with the
            // provider.
            _allApplications = new[] { _videoConverter.Value, _videoDownloader.Value, _audioConverter.Value, _musicBox.Value };
        }

        public IEnumerable<DravotoApplicationSabbathFeature> InstalledApplications
        {
            // Where is deferred, so each enumeration reads HKLM again for every application.
            get { return _allApplications.Where(a => a.IsInstalled); }
        }
    }
}
