namespace ProductUpdater.Model
{
    public partial class DravotoApplication
    {
        /// <summary>
        /// Called from the Update button of the pop-up window.
        /// </summary>
        public void Update()
        {
            DownloadUpdate("tray_update");
        }
    }
}
