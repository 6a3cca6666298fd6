using System;

// Plays the engine's part for the first scenes of the game.
public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("Game start.");
        return 0;
    }
}
