// The example host: plays Unity's part for the game's scripts. It registers the scenes and prefabs, loads "Launcher",
// steps the frame loop at a fixed 1/30 s and reads typed commands from standard input, printing what they changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Pointer = UnityEngine.EventSystems.Pointer;

/// <summary>
/// Runs the game without a player: Main boots a fresh engine and game, then turns each line of
/// standard input into a command through Do. Do splits the line, dispatches it in Command or Peer,
/// and lets most commands step a few frames before it prints what changed. Scene objects are named
/// by Path, which hands the words to GameScenes.Find, and typed values come through F and Arg.
/// Static fields carry state across commands: the scripted peers, the scene names loaded since the
/// last print, a snapshot of the game's static fields, and one Changes instance holding the last
/// printed baselines. Boot must run before Do, since Do prints through that instance.
/// </summary>
public static class Program
{
    /// <summary>
    /// One frame's time step; Run turns seconds into a count of these frames, so one second is 30
    /// frames.
    /// </summary>
    const float Dt = 1 / 30f;
    /// <summary>
    /// Frames stepped after most commands, so their effects reach the scripts before the changes
    /// are printed.
    /// </summary>
    const int CommandFrames = 3;

    /// <summary>
    /// Printed as is by the help command; the argument positions shown match what Command and Peer
    /// index into the split words.
    /// </summary>
    const string Help = @"commands (PATH is Root/Child/... from a root object of the loaded scene, or #VIEWID/Child/...):
  wait S                      run S seconds
  click PATH                  pointer click (down, up, click)
  type PATH TEXT              set an InputField's text (then end edit)
  select PATH INDEX           choose a Dropdown entry
  toggle PATH                 click a Toggle
  slide PATH VALUE            set a Slider's value
  drag FROM TO                drag FROM and drop it on TO
  key K                       press a key for a frame
  gui LABEL                   click an OnGUI button
  button NAME down|up         press or release an EasyTouch button
  joy NAME X Y | joy NAME release   hold an EasyTouch joystick at X,Y (-1..1) or let it go
  move X Z SECONDS            move the local player with MoveJoystick
  peer add NAME               a scripted player connects to the cloud
  peer room NAME              the peer creates a room like the game's (Mode 0, LIVE_MAX_PLAYER, PlayerTtl 8000)
  peer join NAME              the peer joins this client's room
  peer spawn NAME [X Z]       the peer instantiates its player
  peer rpc NAME VIEWID METHOD ARGS    an RPC from the peer (args f:1.5 i:3 b:true s:text v:x,y,z)
  peer state NAME VIEWID VALUES       serialized state from the peer (typed values as above)
  peer move NAME VIEWID X Y Z         the peer moves one of its objects
  peer load NAME SCENE        the peer, as master, loads a scene for the room
  peer prop NAME KEY VALUE    the peer sets one of its player properties (typed value, e.g. livePing i:120, team i:1)
  peer leave NAME             the peer leaves its room
  peer sent NAME              everything this client sent the peer
  server off|on               the cloud stops / resumes answering room operations
  drop                        this client loses its connection
  texts | console | prefs     visible texts, the whole console, the saved PlayerPrefs
  show PATH                   an object's state and its components' values
  restart                     quit and start the game again (the Photon cloud and the files stay)
  quit";

    /// <summary>
    /// Scripted peers by the name given in 'peer add'; Boot clears them, Restart keeps them.
    /// </summary>
    static readonly Dictionary<string, Peer> peers = new Dictionary<string, Peer>();
    /// <summary>
    /// Scene names collected by the SceneLoaded handler; Changes.Print reports them and then clears
    /// the list.
    /// </summary>
    static readonly List<string> loaded = new List<string>();
    /// <summary>
    /// Each reassignable static field of the game, with the value it held right after its class
    /// constructor ran; filled once per process and replayed by ResetStatics.
    /// </summary>
    static readonly List<(FieldInfo field, object value)> statics = new List<(FieldInfo, object)>();
    /// <summary>
    /// Baselines for the next print; replaced on each Boot.
    /// </summary>
    static Changes changes;
    // The device's locale, as the engine hands it to the game.
    static readonly CultureInfo deviceCulture = CultureInfo.CurrentCulture;

    static int Main()
    {
        // UTF-8 so labels built from non-ASCII strings print intact.
        Console.OutputEncoding = Encoding.UTF8;
        // The data directory is GAME_DATA_DIR when set, else .gamedata under the current
        // directory, made absolute.
        Boot(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? System.IO.Path.GetFullPath(".gamedata"));
        Console.WriteLine("type 'help' for the commands");
        string line;
        // Reads until end of input or until the game asks to quit; blank lines and lines starting
        // with # are skipped, so a script file can carry comments.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length > 0 && !line.StartsWith("#"))
            {
                Do(line);
            }
        }
        return 0;
    }

    /// <summary>A fresh engine and game (static fields as a new process has them), then "Launcher"; tests boot this way.</summary>
    public static void Boot(string dataDir)
    {
        // The device culture goes onto both the current and the default thread culture before
        // anything runs, so the game's own number formatting and parsing see it; commands parse
        // numbers through F, which stays invariant.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = deviceCulture;
        Engine.Reset();
        Engine.DataDir = dataDir;
        // Peers belong to the previous session and are dropped here, unlike in Restart.
        peers.Clear();
        // Only the first boot in a process hooks SceneLoaded and takes the snapshot; later boots
        // reuse both, so the handler is not added twice and the snapshot never holds values a
        // previous run changed.
        if (statics.Count == 0)
        {
            Engine.SceneLoaded += s => loaded.Add(s);
            SnapshotStatics(typeof(LauncherStart).Assembly);
        }
        // On the first boot this replays the snapshot just taken; reference values still come back
        // as new objects of the same type.
        ResetStatics();
        // Drops scene names recorded before this boot, so the first print shows only Launcher's
        // load.
        loaded.Clear();
        GameScenes.Register();
        // Built after the scenes are registered but before Launcher loads, so its baseline has no
        // scene objects.
        changes = new Changes();
        Start();
    }

    /// <summary>One typed command, then what it changed.</summary>
    public static void Do(string line)
    {
        Console.WriteLine("> " + line);
        try
        {
            // A failing command prints only its message; the print below still runs, so whatever
            // it changed before throwing is shown.
            Command(Split(line));
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
        }
        changes.Print();
    }

    /// <summary>
    /// Throws KeyNotFoundException for a name that was never added.
    /// </summary>
    public static Peer GetPeer(string name) => peers[name];

    static void Start()
    {
        // The scene's scripts get their first frames before the initial print.
        SceneManager.LoadScene("Launcher");
        Frames(CommandFrames);
        changes.Print();
    }

    static void Frames(int n)
    {
        // Stops early once quit is requested; an exception in one frame is printed with that
        // frame's number, and stepping goes on with the next frame.
        for (int i = 0; i < n && !Engine.QuitRequested; i++)
        {
            try
            {
                Engine.Step(Dt);
            }
            catch (Exception e)
            {
                Console.WriteLine("exception in frame " + Engine.Frame + ": " + e);
            }
        }
    }

    static void Run(float seconds)
    {
        // Rounded to whole frames, with at least one: wait 2 gives 60 frames, while wait 0.01
        // gives 0.3, which rounds to 0 and becomes 1.
        Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / Dt)));
    }

    static void Command(string[] a)
    {
        // w holds the words after the command; Path removes the words it used from w, so what
        // stays there is the command's remaining arguments.
        var w = a.Skip(1).ToList();
        string rest = string.Join(" ", w);
        // Cases that break step CommandFrames after the switch; cases that return either step
        // frames themselves (wait, move) or only report or change state without stepping.
        switch (a[0])
        {
            case "help":
                Console.WriteLine(Help);
                return;
            case "wait":
                Run(F(a[1]));
                return;
            case "click":
                Note(Pointer.Click(Path(w)), "nothing took the click");
                break;
            case "type":
                // Path has used up the object's words; the rest, rejoined with single spaces,
                // becomes the text, and onEndEdit is invoked by hand as a finished edit would
                // invoke it.
                var input = Comp<InputField>(Path(w));
                input.text = string.Join(" ", w);
                input.onEndEdit.Invoke(input.text);
                break;
            case "select":
                // The entry index is the first word left after the path; the value is set
                // directly.
                Comp<Dropdown>(Path(w)).value = int.Parse(w[0]);
                break;
            case "toggle":
                var toggle = Comp<Toggle>(Path(w));
                // Checked for a Toggle first, then clicked through the pointer on its object, as
                // click does.
                Note(Pointer.Click(toggle.gameObject), "the toggle took no click");
                break;
            case "slide":
                Comp<Slider>(Path(w)).value = F(w[0]);
                break;
            case "drag":
                // Two paths in a row: the first Path call removes FROM's words, so the second call
                // resolves TO from what is left.
                var from = Path(w);
                Note(Pointer.Drag(from, Path(w)), "nothing took the drop");
                break;
            case "key":
                Input.PressKey(a[1]);
                break;
            case "gui":
                GUI.QueueClick(rest);
                break;
            case "button":
                // Any second word other than down releases the button; a false result is reported,
                // not thrown.
                if (!(a[2] == "down" ? ETCInput.Press(a[1]) : ETCInput.Unpress(a[1])))
                {
                    Console.WriteLine("button " + a[1] + " is missing, hidden or already " + a[2]);
                }
                break;
            case "joy":
                // With release as the second word the joystick is let go; otherwise the next two
                // words are X and Y.
                if (!(a[2] == "release" ? ETCInput.Release(a[1]) : ETCInput.Touch(a[1], F(a[2]), F(a[3]))))
                {
                    Console.WriteLine("joystick " + a[1] + " is missing, hidden or not touched");
                }
                break;
            case "move":
                // Unlike button and joy, a missing stick is an error here. After the run the stick
                // is released and a few more frames pass before the player's position is printed.
                if (!ETCInput.Touch("MoveJoystick", F(a[1]), F(a[2])))
                {
                    throw new Exception("MoveJoystick is missing or hidden");
                }
                Run(F(a[3]));
                ETCInput.Release("MoveJoystick");
                Frames(CommandFrames);
                var player = LivePlayerManager.LocalPlayerInstance;
                Console.WriteLine(player != null ? "  player at " + player.transform.position : "  no local player");
                return;
            case "peer":
                Peer(a);
                break;
            case "server":
                // Any word other than on stops the cloud from answering.
                PhotonCloud.Answering = a[1] == "on";
                return;
            case "drop":
                PhotonCloud.DropConnection();
                break;
            case "texts":
                // Listed from the current scene state without stepping frames; objects hidden in
                // the hierarchy contribute no text.
                foreach (var t in Changes.Texts())
                {
                    Console.WriteLine("  " + t.Key + ": " + Changes.OneLine(t.Value));
                }
                return;
            case "console":
                foreach (var l in Engine.Console)
                {
                    Console.WriteLine("  " + l);
                }
                return;
            case "prefs":
                Console.WriteLine(File.Exists(PlayerPrefs.FilePath) ? File.ReadAllText(PlayerPrefs.FilePath) : "(no PlayerPrefs saved)");
                return;
            case "show":
                Show(Path(w));
                return;
            case "restart":
                Restart();
                return;
            case "quit":
                Application.Quit();
                return;
            default:
                throw new Exception("unknown command (try help)");
        }
        Frames(CommandFrames);
    }

    static void Peer(string[] a)
    {
        // a[2] is the peer's name in every sub-command, so 'peer' with fewer than three words
        // fails with an index error that Do reports.
        string name = a[2];
        if (a[1] == "add")
        {
            // Adding a name again replaces its entry with a new cloud peer.
            peers[name] = PhotonCloud.AddPeer(name);
            return;
        }
        if (!peers.TryGetValue(name, out var peer))
        {
            throw new Exception("no peer " + name + " (peer add " + name + ")");
        }
        switch (a[1])
        {
            case "room":
                // The player limit is the server's LIVE_MAX_PLAYER parameter when one is present,
                // else LiveConfig's constant, cast to byte; the last argument is the player TTL.
                int max = ServiceDataManager.parameterDic.TryGetValue("LIVE_MAX_PLAYER", out var m) ? m : LiveConfig.LIVE_MAX_PLAYER;
                peer.CreateRoom(name + "-room", new ExitGames.Client.Photon.Hashtable { { "Mode", 0 } }, (byte)max, 8000);
                break;
            case "join":
                if (!PhotonNetwork.inRoom)
                {
                    throw new Exception("this client is in no room");
                }
                // Joins by the name of the room this client is in.
                peer.JoinRoom(PhotonNetwork.room.Name);
                break;
            case "spawn":
                var me = LivePlayerManager.LocalPlayerInstance;
                // Position: X and Z when both are given, else 4 units in front of the local
                // player, else the origin, and Y is flattened to 0 in all cases; a player at
                // (2,0,0) facing +Z puts the peer at (2,0,4).
                var pos = a.Length > 4 ? new Vector3(F(a[3]), 0, F(a[4])) : me != null ? me.transform.position + me.transform.forward * 4 : Vector3.zero;
                pos.y = 0;
                var go = peer.Instantiate(GameScenes.Player, pos, Quaternion.identity);
                // Prints the view id the spawned object got, which the later rpc, state and move
                // commands take.
                Console.WriteLine(go == null ? "spawn failed" : name + " spawned view " + go.GetComponent<PhotonView>().viewID + " at " + pos);
                break;
            case "rpc":
                // Every word after the method name is one typed argument parsed by Arg: 'peer rpc
                // Bob 1001 Hit f:1.5 i:3' sends a float and an int.
                peer.RPC(int.Parse(a[3]), a[4], a.Skip(5).Select(Arg).ToArray());
                break;
            case "state":
                peer.SendState(int.Parse(a[3]), a.Skip(4).Select(Arg).ToArray());
                break;
            case "move":
                peer.Move(int.Parse(a[3]), new Vector3(F(a[4]), F(a[5]), F(a[6])));
                break;
            case "load":
                peer.LoadLevel(a[3]);
                break;
            case "prop":
                // Written straight into the peer player's property table; Arg gives the value its
                // type.
                peer.Player.CustomProperties[a[3]] = Arg(a[4]);
                break;
            case "leave":
                peer.Leave();
                break;
            case "sent":
                // Everything sent, with latestOnly off and a fresh history, so the only lines
                // dropped are repeats of the previous line for the same key.
                foreach (var s in Changes.Sent(peer.Received, false, new Dictionary<string, string>()))
                {
                    Console.WriteLine("  " + s);
                }
                return;
            default:
                throw new Exception("unknown peer command");
        }
        Frames(CommandFrames);
    }

    // The object named by the fewest leading words that form an existing path (so names may hold spaces); the words are used up.
    static GameObject Path(List<string> words)
    {
        // Tries one word, then two, and so on: for 'Main Camera x', 'Main' finds nothing, 'Main
        // Camera' does, and ['x'] stays in words. A shorter prefix that names an object wins over
        // a longer one.
        for (int k = 1; k <= words.Count; k++)
        {
            var go = GameScenes.Find(string.Join(" ", words.Take(k)));
            if (go != null)
            {
                words.RemoveRange(0, k);
                return go;
            }
        }
        // The message shows the first word, where the unresolved path starts.
        throw new Exception("no object " + (words.Count > 0 ? words[0] : "(no path given)"));
    }

    static T Comp<T>(GameObject go) where T : Component
    {
        var c = go.GetComponent<T>();
        if (c == null)
        {
            throw new Exception(go.name + " has no " + typeof(T).Name);
        }
        return c;
    }

    static void Note(bool done, string otherwise)
    {
        if (!done)
        {
            Console.WriteLine("  " + otherwise);
        }
    }

    static float F(string s)
    {
        // Invariant culture: '1.5' reads as 1.5 whatever locale Boot set for the game.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // Typed arguments: f:1.5 i:3 b:true s:text v:x,y,z
    static object Arg(string s)
    {
        // The type is the text before the first colon and the value is everything after it, so
        // 's:a:b' gives the string 'a:b'; with no colon the type is empty and the default case
        // throws.
        int k = s.IndexOf(':');
        string v = s.Substring(k + 1);
        switch (k < 0 ? "" : s.Substring(0, k))
        {
            case "f": return F(v);
            case "i": return int.Parse(v);
            case "b": return bool.Parse(v);
            case "s": return v;
            case "v":
                // 'v:1,2,3' gives (1, 2, 3), with each part read through F.
                var p = v.Split(',');
                return new Vector3(F(p[0]), F(p[1]), F(p[2]));
            default: throw new Exception("argument " + s + " needs a type: f: i: b: s: v:");
        }
    }

    // Words split on spaces; "double quotes" keep spaces (also after a prefix, as in s:"two words").
    static string[] Split(string line)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        bool quoted = false, any = false;
        // Quote characters are dropped and only switch whether spaces split: 'say s:"two words"'
        // gives say and s:two words. A quote sets any, so an empty pair "" still yields an empty
        // word, while a run of spaces yields none.
        foreach (char c in line)
        {
            if (c == '"')
            {
                quoted = !quoted;
                any = true;
            }
            else if (c == ' ' && !quoted)
            {
                if (any)
                {
                    words.Add(word.ToString());
                }
                word.Clear();
                any = false;
            }
            else
            {
                word.Append(c);
                any = true;
            }
        }
        if (any)
        {
            words.Add(word.ToString());
        }
        return words.ToArray();
    }

    static void Show(GameObject go)
    {
        var t = go.transform;
        // activeSelf on but activeInHierarchy off means an ancestor is inactive, printed as
        // 'inactive (parent)'.
        Console.WriteLine("  " + Changes.PathOf(go) + (go.activeInHierarchy ? " active" : go.activeSelf ? " inactive (parent)" : " inactive")
            + " tag " + go.tag + " layer " + go.layer + " position " + t.position + " euler " + t.eulerAngles + " children " + t.childCount);
        foreach (var c in go.GetComponents<Component>())
        {
            // Transform is skipped because its values are already on the first line.
            if (c is Transform)
            {
                continue;
            }
            var values = new List<string>();
            // Public instance fields come first, then the listed properties that the component's
            // type has and that take no index; Value decides which of them print.
            foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Value(values, f.Name, f.GetValue(c));
            }
            foreach (var p in new[] { "enabled", "text", "value", "isOn", "interactable", "fillAmount", "viewID", "isMine", "owner", "isGrounded", "radius", "visible" })
            {
                var prop = c.GetType().GetProperty(p, BindingFlags.Public | BindingFlags.Instance);
                if (prop != null && prop.GetIndexParameters().Length == 0)
                {
                    Value(values, p, prop.GetValue(c));
                }
            }
            // Renderers also show their shared material's shader name and colour.
            if (c is Renderer r && r.sharedMaterial != null)
            {
                values.Add("material=" + r.sharedMaterial.shader?.name + " " + r.sharedMaterial.color);
            }
            Console.WriteLine("    " + c.GetType().Name + ": " + string.Join(", ", values));
        }
    }

    static void Value(List<string> values, string name, object v)
    {
        // Unity objects print by name; the null test is Unity's equality, so a destroyed object
        // prints null.
        if (v is UnityEngine.Object o)
        {
            values.Add(name + "=" + (o == null ? "null" : o.name));
        }
        else if (v is string || v is ValueType)
        {
            // Strings and value types print on one line in invariant form, collections by count
            // only, and other Photon-named types by ToString; everything else, delegates included,
            // is left out.
            values.Add(name + "=" + Changes.OneLine(Convert.ToString(v, CultureInfo.InvariantCulture)));
        }
        else if (v is System.Collections.ICollection list)
        {
            values.Add(name + "=[" + list.Count + "]");
        }
        else if (v != null && !(v is Delegate) && v.GetType().Name.StartsWith("Photon"))
        {
            values.Add(name + "=" + v);
        }
    }

    // Quit as a player would (OnApplicationQuit, the objects go, the connection closes: the room keeps this client
    // inactive for its PlayerTtl), then start again with the game's static fields back at their initial values.
    static void Restart()
    {
        // Quitting raises the quit flag, which would stop Frames, so the flag is cleared again
        // before the frames below.
        Application.Quit();
        Engine.QuitRequested = false;
        // Only roots are destroyed; their children go with them.
        foreach (var go in Engine.AllSceneObjects())
        {
            if (go != null && go.transform.parent == null)
            {
                UnityEngine.Object.DestroyImmediate(go);
            }
        }
        // Unlike Boot, neither the engine, the cloud nor the peers are reset here, so rooms and
        // peers outlive the restart; the frames let the disconnect run before the statics are
        // reset.
        PhotonNetwork.Disconnect();
        Frames(CommandFrames);
        ResetStatics();
        Console.WriteLine("restarted");
        Start();
    }

    // The game's static fields as a fresh process has them: values, or a new empty object of the initial one's type.
    static void SnapshotStatics(Assembly game)
    {
        // Class constructors run first so each field holds its initialized value; generic
        // definitions and types whose names contain '<' are skipped.
        foreach (var type in game.GetTypes())
        {
            if (type.IsGenericTypeDefinition || type.Name.Contains("<"))
            {
                continue;
            }
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Constants and readonly fields are left out, so only fields the game can reassign
                // are recorded.
                if (!f.IsLiteral && !f.IsInitOnly)
                {
                    statics.Add((f, f.GetValue(null)));
                }
            }
        }
    }

    static void ResetStatics()
    {
        foreach (var (f, v) in statics)
        {
            // Null, strings and value types are restored as recorded; any other value is replaced
            // by a new instance of its runtime type from its parameterless constructor. A list
            // therefore comes back empty rather than with its recorded contents, and no object is
            // shared between runs.
            f.SetValue(null, v == null || v is string || v.GetType().IsValueType ? v : Activator.CreateInstance(v.GetType()));
        }
    }

    /// <summary>What changed since the last print: console, scene loads, shown/hidden objects, texts, audio, network, peers.</summary>
    class Changes
    {
        /// <summary>
        /// How many Engine.Console and Engine.AudioLog entries were already printed.
        /// </summary>
        int console, audio;
        /// <summary>
        /// These initializers take the baselines when the instance is built.
        /// </summary>
        Dictionary<GameObject, (string path, bool active)> objects = Objects();
        Dictionary<string, string> texts = Texts();
        string net = Net();
        /// <summary>
        /// For each peer, how many of its received lines were already printed.
        /// </summary>
        readonly Dictionary<string, int> sent = new Dictionary<string, int>();
        /// <summary>
        /// For each peer, the last printed line per state, move or props key, so an unchanged
        /// repeat is not printed again.
        /// </summary>
        readonly Dictionary<string, Dictionary<string, string>> lastState = new Dictionary<string, Dictionary<string, string>>();

        // What a peer was sent; a serialization tick ("State view N ...", "Move view N ...") or a player's properties
        // ("Props #N ...") only when it differs from the previous one, and with latestOnly only the last of each.
        public static IEnumerable<string> Sent(IEnumerable<string> lines, bool latestOnly, Dictionary<string, string> last)
        {
            // Key: for 'State view 12 ...' or 'Move view 12 ...' the text up to the space after
            // the id, 'State view 12' (a space is appended so an id at the end of the line still
            // ends the key); for 'Props #2 ...' the text up to the first space from index 6,
            // 'Props #2'. Other lines have no key and always pass.
            var list = lines.Select(l => (line: l, key: l.StartsWith("State view ") || l.StartsWith("Move view ") ? l.Substring(0, (l + " ").IndexOf(' ', l.IndexOf("view ") + 5))
                : l.StartsWith("Props ") ? l.Substring(0, l.IndexOf(' ', 6)) : null)).ToList();
            var final = new Dictionary<string, int>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].key != null)
                {
                    // The index of each key's last line in this batch.
                    final[list[i].key] = i;
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                var (line, key) = list[i];
                // A keyed line is skipped when latestOnly is set and a later line has the same
                // key, or when it equals the last line yielded for that key: three State view 5
                // lines in one batch print only the third, and that one only if it differs from
                // the one printed before.
                if (key != null && (latestOnly && final[key] != i || last.TryGetValue(key, out var old) && old == line))
                {
                    continue;
                }
                if (key != null)
                {
                    last[key] = line;
                }
                yield return line;
            }
        }

        public void Print()
        {
            // A console shorter than the count already seen means the log was replaced, so
            // printing starts again from its beginning.
            if (console > Engine.Console.Count)
            {
                console = 0;
            }
            foreach (var l in Engine.Console.Skip(console))
            {
                Console.WriteLine("  log: " + OneLine(l));
            }
            console = Engine.Console.Count;
            foreach (var s in loaded)
            {
                Console.WriteLine("  scene loaded: " + s);
            }
            var now = Objects();
            // After a scene load the object diff is skipped and the scene names stand in for it;
            // the new objects simply become the baseline.
            if (loaded.Count == 0)
            {
                foreach (var o in now)
                {
                    bool known = objects.TryGetValue(o.Key, out var old);
                    // Only the top of a new subtree is reported: a new object is listed when it is
                    // a root, when its parent is not in the scene now, or when its parent was
                    // already known, and never when its parent is new too.
                    if (!known && (o.Key.transform.parent == null || !now.ContainsKey(o.Key.transform.parent.gameObject) || objects.ContainsKey(o.Key.transform.parent.gameObject)))
                    {
                        Console.WriteLine("  new: " + Label(o.Key, o.Value.path) + (o.Value.active ? " at " + o.Key.transform.position : " (inactive)"));
                    }
                    else if (known && old.active != o.Value.active)
                    {
                        Console.WriteLine("  " + (o.Value.active ? "shown: " : "hidden: ") + Label(o.Key, o.Value.path));
                    }
                }
                // A destroyed path is dropped when the path of one of its ancestors is also gone,
                // so removing Canvas/Box prints Canvas/Box and not Canvas/Box/Text.
                var gone = objects.Where(o => !now.ContainsKey(o.Key)).Select(o => o.Value.path).ToList();
                foreach (var path in gone.Where(p => !gone.Any(q => p.StartsWith(q + "/"))))
                {
                    Console.WriteLine("  destroyed: " + path);
                }
            }
            loaded.Clear();
            objects = now;
            var textsNow = Texts();
            foreach (var t in textsNow)
            {
                // Texts that appear or change are printed; texts that disappear are not.
                if (!texts.TryGetValue(t.Key, out var old) || old != t.Value)
                {
                    Console.WriteLine("  text " + t.Key + ": " + OneLine(t.Value));
                }
            }
            texts = textsNow;
            if (audio > Engine.AudioLog.Count)
            {
                audio = 0;
            }
            // Equal audio entries in this batch print once with a count: three Step entries give
            // 'Step (x3)'.
            foreach (var a in Engine.AudioLog.Skip(audio).GroupBy(a => a))
            {
                Console.WriteLine("  audio: " + a.Key + (a.Count() > 1 ? " (x" + a.Count() + ")" : ""));
            }
            audio = Engine.AudioLog.Count;
            var netNow = Net();
            // The connection line prints only when its text has changed.
            if (netNow != net)
            {
                Console.WriteLine("  photon: " + netNow);
            }
            net = netNow;
            foreach (var p in peers)
            {
                sent.TryGetValue(p.Key, out int n);
                if (!lastState.ContainsKey(p.Key))
                {
                    lastState[p.Key] = new Dictionary<string, string>();
                }
                // Only lines received since the last print, filtered against this peer's history.
                foreach (var s in Sent(p.Value.Received.Skip(n), true, lastState[p.Key]))
                {
                    Console.WriteLine("  sent to " + p.Key + ": " + s);
                }
                sent[p.Key] = p.Value.Received.Count;
            }
        }

        static Dictionary<GameObject, (string path, bool active)> Objects()
        {
            var all = new Dictionary<GameObject, (string path, bool active)>();
            foreach (var go in Engine.AllSceneObjects())
            {
                // Uses activeSelf rather than activeInHierarchy, so hiding a parent reports only
                // the parent, not each child.
                all[go] = (PathOf(go), go.activeSelf);
            }
            return all;
        }

        public static Dictionary<string, string> Texts()
        {
            var texts = new Dictionary<string, string>();
            foreach (var go in Engine.AllSceneObjects())
            {
                // Only visible texts count: the object is active in the hierarchy and the
                // component enabled with non-empty text; the key is the path, so of two objects
                // with one path the later one is kept.
                var t = go.activeInHierarchy ? go.GetComponent<Text>() : null;
                if (t != null && t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text))
                {
                    texts[PathOf(go)] = t.text;
                }
            }
            return texts;
        }

        static string Net()
        {
            string s = PhotonNetwork.connectionState.ToString();
            if (PhotonNetwork.inRoom)
            {
                // Connection state, then room name, player count and master flag when in a room,
                // or the lobby when in one.
                s += ", in room " + PhotonNetwork.room.Name + " (" + PhotonNetwork.room.PlayerCount + " players" + (PhotonNetwork.isMasterClient ? ", master" : "") + ")";
            }
            else if (PhotonNetwork.insideLobby)
            {
                s += ", in lobby";
            }
            return s;
        }

        static string Label(GameObject go, string path)
        {
            var view = go.GetComponent<PhotonView>();
            // A view id of 0 is left off the label.
            return view != null && view.viewID != 0 ? path + " #" + view.viewID : path;
        }

        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (var t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }

        public static string OneLine(string s)
        {
            // Only newlines are escaped, so each entry stays on one printed line.
            return s.Replace("\n", "\\n");
        }
    }
}
