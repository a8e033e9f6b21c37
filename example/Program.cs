// The start: plays the engine's part for the game's main scene.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("The game's start is not joined yet.");
        return 0;
    }
}
