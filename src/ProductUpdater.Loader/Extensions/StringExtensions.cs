using System.Linq;

namespace ProductUpdater.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string source)
        {
            // An empty string returns true, because All over no characters is true.
            return source == null || source.All(char.IsWhiteSpace);
        }
    }
}
