// The start: does Unity's part. It builds the first scene, runs the player loop and reads typed commands.
using System;

public static class Program
{
    public static int Main()
    {
        Host.Start();
        string line;
        while (!Host.Ended && (line = Console.ReadLine()) != null)
        {
            Console.Write(Host.Execute(line));
        }
        return 0;
    }
}
