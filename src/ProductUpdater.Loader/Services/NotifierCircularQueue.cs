using System;
using System.Collections.Generic;
using System.Linq;

namespace ProductUpdater.Services.NotificationDispatchers
{
    public class NotifierCircularQueue
    {
        private readonly INotifier[] _notifiers;
        /// <summary>
        /// Starting at -1 makes the first search begin at index 0.
        /// </summary>
        private int _lastIndex = -1;

        public NotifierCircularQueue(IEnumerable<INotifier> notifiers)
        {
            _notifiers = notifiers.ToArray();
        }

        // Starting after the notifier given last, the first that matches, or null
        public INotifier GetNextNotifier(Func<INotifier, bool> predicate)
        {
            // Each notifier is tried once, and the last one given is tried last. With 3 notifiers
            // and last index 0, the order is 1, 2, 0.
            for (var i = 1; i <= _notifiers.Length; i++)
            {
                var index = (_lastIndex + i) % _notifiers.Length;
                if (predicate(_notifiers[index]))
                {
                    _lastIndex = index;
                    return _notifiers[index];
                }
            }
            // Also returned for an empty queue, where the loop never runs and the modulo is never
            // reached.
            return null;
        }
    }
}
