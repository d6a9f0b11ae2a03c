namespace FmUpdater
{
    /// <summary>
    /// Member names become product keys on the server, so renaming one changes them.
    /// </summary>
    public enum AppType
    {
        VideoConverter,
        VideoDownloader,
        AudioConverter,
        MusicBox
    }

    public static class AppTypeExtension
    {
        // The product's key name under Software\Dravoto, e.g. DravotoVideoConverter
        public static string GetString(this AppType appType)
        {
            // MusicBox gives DravotoMusicBox, which also names its .version file.
            return "Dravoto" + appType;
        }
    }
}
