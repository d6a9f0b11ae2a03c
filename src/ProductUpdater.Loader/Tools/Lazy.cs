using System;

namespace ProductUpdater.Tools
{
    /// <summary>
    /// Behaves as System.Lazy with its default thread-safe mode.
    /// </summary>
    public class Lazy<T> : System.Lazy<T>
    {
        public Lazy(Func<T> valueFactory) : base(valueFactory)
        {
        }
    }
}
