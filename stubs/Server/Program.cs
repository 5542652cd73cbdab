// Stand-in for the game's server (not rebuilt): see README.
public static class Program
{
    public static int Main(string[] args)
    {
        System.Console.WriteLine("server stand-in: not written yet");
        return 0;
    }
}
