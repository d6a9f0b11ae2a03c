using System;
using System.Threading;

namespace ProductUpdater.Services.NotificationDispatchers
{
    public class Scheduler
    {
        // Runs the action every interval on a background thread, which keeps running when the instance is dropped
        public Scheduler(TimeSpan interval, Action action)
        {
            new Thread(() =>
            {
                while (true)
                {
                    // The sleep comes before the action, so the first run is one interval after
                    // construction.
                    Thread.Sleep(interval);
                    action();
                }
            }) { IsBackground = true }.Start();
        }
    }
}
