using System;
using UnityEngine;

/// <summary>
/// Starts the game: builds the scene, then reads one command a line from standard input until its end or until
/// the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        var scene = new Scene();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            scene.Run(line);
        }
    }
}
