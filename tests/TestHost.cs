using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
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
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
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

    protected const string Msg = "Dialogs/ErrorMessageUI/MessageBox/Text";

    protected static GameObject Find(string path) => GameScenes.Find(path);

    protected static string Text(string path) => Find(path).GetComponent<Text>().text;

    protected static bool Active(string path) => Find(path).activeInHierarchy;

    protected static bool Logged(string part) => Engine.Console.Any(l => l.Contains(part));

    /// <summary>Waits for the menu's data, then registers a name.</summary>
    protected static void Register(string name = "alice")
    {
        const string B = "Canvas/LauncherView/Btns/";
        Do("wait 2", "type " + B + "InputName/InputField " + name, "click " + B + "InputName/EnterName", "wait 0.2");
    }

    protected static JsonObject Store() => JsonNode.Parse(File.ReadAllText(BmobCloud.StorePath)).AsObject();

    /// <summary>Registers "alice", matches with peer "bob" (this client is master), waits for GameSceneBig and the landing.</summary>
    protected static LivePlayerManager EnterMatch()
    {
        const string B = "Canvas/LauncherView/Btns/";
        Register();
        Do("peer add bob", "click " + B + "MatchingBtn", "peer join bob", "wait 10.5");
        for (int i = 0; i < 50 && !(LivePlayerManager.LocalPlayerInstance?.GetComponent<LivePlayerManager>().playerIsGround ?? false); i++)
        {
            Do("wait 0.1");
        }
        return LivePlayerManager.LocalPlayerInstance.GetComponent<LivePlayerManager>();
    }
}
