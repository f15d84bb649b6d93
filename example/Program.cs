using System;

namespace Delusion.Example
{
    // Boots to the title, then runs one stdin command a line (see README) until end of input, `quit` or the game quits.
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new GameHost();
            if (!host.Boot()) Console.WriteLine("! the title menu did not show within 30 s");
            string line;
            while (!UnityEngine.Application.QuitRequested && (line = Console.ReadLine()) != null)
                if (!host.Command(line, Console.WriteLine)) break;
            return 0;
        }
    }
}
