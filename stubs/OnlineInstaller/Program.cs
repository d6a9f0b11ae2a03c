// Stand-in for the vendor's online installer: it records the arguments it was started with
// in <its own name>.args beside itself, where a test can read them.
using System.IO;

namespace OnlineInstaller
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            File.WriteAllText(Path.ChangeExtension(typeof(Program).Assembly.Location, ".args"), string.Join(" ", args));
        }
    }
}
