namespace Delusion.Example
{
    // The program's start: the host of the game's scripts (see README).
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Console.WriteLine("Delusion host: the engine stand-in is not complete yet.");
            return 0;
        }
    }
}
