using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the example host as the program does and drives it with its typed commands.</summary>
public abstract class HostTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected HostTest()
    {
        UnityEngine.Random.InitState(1);
        Program.Boot(dataDir);
    }

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }

    /// <summary>Runs host commands, one per line.</summary>
    protected static void Do(params string[] lines)
    {
        foreach (var l in lines) Program.Do(l);
    }

    protected static GameObject Find(string path) => GameScenes.Find(path);

    protected static string Text(string path) => Find(path).GetComponent<Text>().text;

    protected static bool Active(string path) => Find(path).activeInHierarchy;

    protected static bool Logged(string part) => Engine.Console.Any(l => l.Contains(part));
}
