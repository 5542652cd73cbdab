// The host's part (stands in for the Unity player): see README.
public static class Program
{
    public static int Main(string[] args)
    {
        System.Console.WriteLine("player: not written yet");
        return 0;
    }
}
