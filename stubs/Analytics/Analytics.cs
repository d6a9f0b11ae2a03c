// Stand-in for the vendor's statistics service, which is not rebuilt: it writes each event to the trace log.
using System.Diagnostics;

namespace Common.Tools
{
    internal static class Analytics
    {
        public static void SendEvent(AnalyticsEventType eventType)
        {
            Trace.WriteLine("Analytics: " + eventType);
        }
    }
}
