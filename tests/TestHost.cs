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

    /// <summary>Registers "alice", matches with peer "bob" (this client is master), waits for GameSceneBig and the landing.</summary>
    protected static LivePlayerManager EnterMatch()
    {
        const string B = "Canvas/LauncherView/Btns/";
        Do("wait 2", "type " + B + "InputName/InputField alice", "click " + B + "InputName/EnterName", "peer add bob",
            "click " + B + "MatchingBtn", "peer join bob", "wait 10.5");
        for (int i = 0; i < 50 && !(LivePlayerManager.LocalPlayerInstance?.GetComponent<LivePlayerManager>().playerIsGround ?? false); i++)
        {
            Do("wait 0.1");
        }
        return LivePlayerManager.LocalPlayerInstance.GetComponent<LivePlayerManager>();
    }
}
