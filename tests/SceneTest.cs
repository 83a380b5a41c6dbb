using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a new example scene with empty saved progress, after its first frame, and reads what the
/// stand-ins printed.
/// </summary>
public abstract class SceneTest : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();
    protected Scene scene;

    protected SceneTest()
    {
        File.Delete("playerprefs.txt");
        Console.SetOut(output);
        scene = new Scene();
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    protected void Run(params string[] lines)
    {
        foreach (string line in lines) scene.Run(line);
    }

    protected int Printed(string text)
    {
        return output.ToString().Split('\n').Count(l => l.Contains(text));
    }

    protected carController Car
    {
        get { return scene.main.carControl; }
    }

    /// <summary>Chooses the control, then starts a race and lets its objects start.</summary>
    protected void StartRace(string control = "set_keypad")
    {
        Run("press " + control, "wait 0.1", "press initGame", "wait 0.4");
    }
}
