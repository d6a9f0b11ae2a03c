namespace Common.Tools
{
    /// <summary>
    /// Event kinds for the fake notification in the main window.
    /// </summary>
    internal enum AnalyticsEventType
    {
        ShowFakeInMainWindow,
        ClickFakeInMainWindow,
        CloseFakeInMainWindow
    }
}
