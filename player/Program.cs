// The start program: plays Unity's part on the stand-in. It reads the options, registers a builder for every scene
// file GameState's tables name and for the Resources paths the code loads, puts the boot objects into the first
// scene, runs frames at 60 fps (with an actions file, or for a given time) and prints what a player would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Holds the run settings. The field values are defaults; Parse overrides them first from
    /// environment variables and then from command-line flags, so a flag wins over a variable for
    /// the same setting.
    /// </summary>
    public class Options
    {
        public string Save = Path.Combine(Path.GetTempPath(), "player-save");
        public bool Offline;
        public string Server;
        public string Content;
        public int MaxAge = 60;
        public string Scene = "Hangar";
        public string Actions;
        public float Seconds = 10;

        /// <summary>
        /// Any exception here reaches Main, which prints it with the usage line and returns 2. That
        /// covers an unknown option, a missing value, and a number that int.Parse or float.Parse
        /// rejects. When a flag is repeated, the last value wins.
        /// </summary>
        public static Options Parse(string[] args)
        {
            var o = new Options();
            // A variable that is set is returned whatever its value; the fallback is used only
            // when GetEnvironmentVariable gives null.
            string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;
            o.Save = Env("PLAYER_SAVE", o.Save);
            // Only the exact strings "1" and "true" turn offline mode on, so "TRUE" or "yes" leave
            // it off.
            o.Offline = Env("PLAYER_OFFLINE", "") is "1" or "true";
            o.Server = Env("STUB_SERVER", null);
            o.Content = Env("PLAYER_CONTENT", null);
            o.MaxAge = int.Parse(Env("PLAYER_MAX_AGE", "60"));
            o.Scene = Env("PLAYER_SCENE", o.Scene);
            o.Actions = Env("PLAYER_ACTIONS", null);
            // The invariant culture makes "2.5" parse as two and a half seconds whatever the
            // machine's locale is.
            o.Seconds = float.Parse(Env("PLAYER_SECONDS", "10"), System.Globalization.CultureInfo.InvariantCulture);
            for (int i = 0; i < args.Length; i++)
            {
                // Next moves the shared loop index past the value it consumes, so that value is
                // not read again as an option. On the last argument it throws instead of reading
                // past the array.
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value after " + args[i]);
                switch (args[i])
                {
                    case "--save": o.Save = Next(); break;
                    // This flag takes no value, and no flag turns offline mode off once
                    // PLAYER_OFFLINE has set it.
                    case "--offline": o.Offline = true; break;
                    case "--server": o.Server = Next(); break;
                    case "--content": o.Content = Next(); break;
                    case "--max-age": o.MaxAge = int.Parse(Next()); break;
                    case "--scene": o.Scene = Next(); break;
                    case "--actions": o.Actions = Next(); break;
                    case "--seconds": o.Seconds = float.Parse(Next(), System.Globalization.CultureInfo.InvariantCulture); break;
                    // Anything unrecognised aborts parsing, including a value that has no flag
                    // before it.
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            return o;
        }
    }

    public static class Program
    {
        /// <summary>
        /// One frame is 1/60 s (about 0.0167 s). Run uses it to turn a duration into a frame count.
        /// </summary>
        public const float Frame = 1f / 60f;

        /// <summary>
        /// Returns 2 for bad options and 0 after a normal run. An exception after parsing still
        /// passes through the finally block, which unhooks the output and stops the server.
        /// </summary>
        public static int Main(string[] args)
        {
            Options options;
            try { options = Options.Parse(args); }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: Player [--save DIR] [--offline] [--server HOST:PORT | --content DIR [--max-age N]] [--scene NAME] [--actions FILE | --seconds N]");
                return 2;
            }
            StubServer.ContentServer server = null;
            // The content server starts only when a content folder is given and the run is not
            // offline. Its address replaces any --server value. Start is given port 0, and the
            // address is built from the Port the server reports back.
            if (options.Content != null && !options.Offline)
            {
                server = StubServer.ContentServer.Start(options.Content, 0, options.MaxAge);
                options.Server = "127.0.0.1:" + server.Port;
                Console.WriteLine("[server] serving " + Path.GetFullPath(options.Content) + " at " + server.BaseUrl);
            }
            var output = new Output(Console.Out);
            try
            {
                Start(options, output);
                // An actions file replaces the timed run, so --seconds has no effect when
                // --actions is given.
                var actions = options.Actions != null ? Actions.Load(options.Actions) : null;
                if (actions != null) actions.Run(output);
                else Run(options.Seconds, output);
                // Quit is called only when nothing has requested it already, so it is not
                // requested twice.
                if (!Engine.QuitRequested) Engine.Quit();
                // The save folder is listed only after the run and Quit have finished.
                output.Finish(options.Save);
            }
            finally
            {
                output.Dispose();
                server?.Stop();
            }
            return 0;
        }

        /// <summary>Sets the stand-in up from the options, registers scenes and resources, loads the first scene.</summary>
        public static void Start(Options options, Output output = null)
        {
            Engine.Reset();
            // CreateDirectory does nothing if the folder exists. The engine gets the absolute
            // path, so a later change of working directory does not move it.
            Directory.CreateDirectory(options.Save);
            Engine.PersistentDataPath = Path.GetFullPath(options.Save);
            Engine.Online = !options.Offline;
            WWW.ExampleServer = options.Server;
            // The output is attached before LoadLevel, so the first "[scene]" line and any log
            // lines written during that load are captured.
            output?.Attach();
            Register(options.Scene);
            Prefabs.Register();
            Application.LoadLevel(options.Scene);
            // One poll before any frame prints the first scene's texts and dialogs as they are
            // right after loading.
            output?.Poll();
        }

        /// <summary>Runs frames for the given time, polling the output after each.</summary>
        public static void Run(float seconds, Output output = null)
        {
            // Example: 10 s / (1/60) = 600 frames. 0.001 s rounds to 0 frames, and Max raises that
            // to 1. The loop also stops early once quit is requested.
            int frames = Math.Max(1, (int)Math.Round(seconds / Frame));
            for (int i = 0; i < frames && !Engine.QuitRequested; i++) Step(output);
        }

        public static void Step(Output output = null)
        {
            Engine.Step(Frame);
            output?.Poll();
        }

        /// <summary>Every scene file of GameState's tables, the first scene first (build index 0).</summary>
        public static void Register(string firstScene)
        {
            // Distinct keeps the first occurrence, so the first scene stays at the front even when
            // the tables name it too. Null and empty names are dropped before registering.
            var names = new List<string> { firstScene };
            names.AddRange(GameState.sceneMapping.Values.Concat(GameState.LocationSceneMapping.Values));
            // This flag is captured and shared by every scene's closure. Whichever registered
            // scene loads first gets the boot objects. After that, only the first scene adds them
            // again, and only when GameStateManager.instance is null.
            bool booted = false;
            foreach (var name in names.Where(n => !string.IsNullOrEmpty(n)).Distinct())
            {
                // The builder is looked up once per name, at registration. Each closure captures
                // its own name, because a foreach variable is fresh on every iteration.
                Action build = Builder(name);
                Engine.RegisterScene(name, () =>
                {
                    // The boot objects live in the scene the game starts in, as in the editor (again when it
                    // loads after the game state object went, as reset progress does).
                    if (!booted || (name == firstScene && GameStateManager.instance == null)) { booted = true; Boot.Objects(); }
                    build();
                });
            }
        }

        /// <summary>
        /// Maps a scene name to what fills it. Planet-prefixed forms share one builder. Combined
        /// entries run their two calls in the order written. Any name not listed gets
        /// OtherScenes.Minimal.
        /// </summary>
        static Action Builder(string name)
        {
            switch (name)
            {
                case "Hangar": return HangarScene.Build;
                case "Garage": return GarageScene.Build;
                case "Builder":
                case "Hoth_Builder":
                case "Jakku_Builder":
                case "Lothal_Builder": return () => { BuilderScene.Build(); MissionsScenes.BuilderPart(); };
                case "MissionsOverview":
                case "Hoth_MissionsOverview":
                case "Jakku_MissionsOverview":
                case "Lothal_MissionsOverview": return () => { MissionsScenes.Overview(); MediaScenes.BillboardPart(); };
                case "MissionsBriefing":
                case "Hoth_MissionsBriefing":
                case "Jakku_MissionsBriefing":
                case "Lothal_MissionsBriefing": return MissionsScenes.Briefing;
                case "MissionsCompleted":
                case "Hoth_MissionsCompleted":
                case "Jakku_MissionsCompleted":
                case "Lothal_MissionsCompleted": return MissionsScenes.Completed;
                case "MissionsLog": return MissionsScenes.Log;
                case "Videos": return MediaScenes.Videos;
                case "Gallery": return MediaScenes.Gallery;
                case "HyperSpace": return OtherScenes.HyperSpace;
                case "Tunnel":
                case "PhotoBooth": return OtherScenes.Back;
                case "Empty":
                case "Planet1_Tunnel": return OtherScenes.Empty;
                default: return OtherScenes.Minimal;
            }
        }
    }

    /// <summary>Prints what a player sees, one line each: scene loads, log lines, text changes, dialogs, analytics, sounds.</summary>
    public class Output : IDisposable
    {
        /// <summary>
        /// The writer may be null; Write then only records the line in Lines.
        /// </summary>
        readonly TextWriter w;
        /// <summary>
        /// Holds the last text printed for each Text, so that a text is printed only when it
        /// changes.
        /// </summary>
        readonly Dictionary<Text, string> texts = new Dictionary<Text, string>();
        /// <summary>
        /// Holds the dialogs that are active and already printed. A dialog leaves this set when it
        /// is hidden or gone, so showing it again prints it again.
        /// </summary>
        readonly HashSet<Component> dialogs = new HashSet<Component>();
        /// <summary>
        /// Holds the kill-switch screen's state from the last poll, so the screen is printed once
        /// each time it appears.
        /// </summary>
        bool killSwitchShown;

        /// <summary>
        /// Keeps every printed line in order, for reading after the run even when the writer is
        /// null.
        /// </summary>
        public readonly List<string> Lines = new List<string>();

        public Output(TextWriter writer) { w = writer; }

        public void Write(string line)
        {
            Lines.Add(line);
            w?.WriteLine(line);
        }

        /// <summary>
        /// Each call adds the handlers again. Calling Attach twice without Dispose in between makes
        /// every event print twice.
        /// </summary>
        public void Attach()
        {
            Debug.PrintToConsole = false;
            Debug.OnLog += OnLog;
            Engine.SceneLoaded += OnScene;
            AudioSource.OnPlayStateChanged += OnSound;
        }

        /// <summary>
        /// Removes only the handlers; the writer passed to the constructor is left open.
        /// </summary>
        public void Dispose()
        {
            Debug.OnLog -= OnLog;
            Engine.SceneLoaded -= OnScene;
            AudioSource.OnPlayStateChanged -= OnSound;
        }

        void OnScene(string name) { Write("[scene] " + name); }

        void OnSound(AudioSource source, string state)
        {
            string name = source.clip != null ? source.clip.name : source.name;
            Write("[sound] " + state + " " + name);
        }

        void OnLog(LogType type, string text)
        {
            // "[Flurry] " is nine characters long, so Substring(9) turns "[Flurry] Start" into
            // "[analytics] Start".
            if (text.StartsWith("[Flurry] ")) { Write("[analytics] " + text.Substring(9)); return; }
            // An exception shows its message and the first frame of its stack.
            var lines = text.Split('\n');
            // An exception whose text has more than two lines is shortened to the message plus the
            // first stack line. For example, "Boom\n at A\n at B" becomes "Boom at A". Every other
            // message keeps its newlines.
            if (type == LogType.Exception && lines.Length > 2) text = lines[0].Trim() + " " + lines[1].Trim();
            // A plain Log gets no prefix. Other types get their name in lower case, for example
            // "warning: ".
            Write("[log] " + (type == LogType.Log ? "" : type.ToString().ToLowerInvariant() + ": ") + text);
        }

        /// <summary>After each frame: changed texts of active Texts and newly shown dialogs.</summary>
        public void Poll()
        {
            foreach (var d in UnityEngine.Object.FindObjectsOfType<InfoText>()) Dialog(d, "info", d.messageText);
            foreach (var d in UnityEngine.Object.FindObjectsOfType<ConfirmationScreen>()) Dialog(d, "confirm", d.messageText);
            foreach (var d in UnityEngine.Object.FindObjectsOfType<ForceMeterInfo>()) Dialog(d, "force info", d.levelText, d.pointsText);
            // Pruning comes after the scans, so a dialog hidden this frame leaves the set now and
            // is printed again the next time it appears.
            dialogs.RemoveWhere(d => d == null || !d.gameObject.activeInHierarchy);

            var config = ConfigManager.instance;
            bool kill = config != null && config.killswitchScreen != null && config.killswitchScreen.activeInHierarchy;
            // The kill switch is printed on the change from hidden to shown, not on every frame it
            // stays visible.
            if (kill && !killSwitchShown) Write("[dialog] kill switch: " + config.killswitchTitle.text + " / " + config.killswitchText.text);
            killSwitchShown = kill;

            // Keys whose Text is null are collected into a list before removal, because removing
            // while enumerating Keys would throw.
            foreach (var gone in texts.Keys.Where(t => t == null).ToList()) texts.Remove(gone);
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                string old = null;
                // Inactive texts are skipped without updating their record. A text that changed
                // while hidden is therefore printed when it becomes active again.
                if (!t.IsActive() || (texts.TryGetValue(t, out old) && old == t.text)) continue;
                texts[t] = t.text;
                // A null old value means this Text is seen for the first time. An empty first text
                // is recorded but not printed, while a later change to "" is printed. Newlines
                // show as " | ".
                if (old != null || t.text != "") Write("[text] " + t.name + ": " + t.text.Replace("\n", " | "));
            }
        }

        void Dialog(Component d, string kind, params Text[] parts)
        {
            // Add returns false for a dialog that is already in the set, so each showing prints
            // once.
            if (!d.gameObject.activeInHierarchy || !dialogs.Add(d)) return;
            var buttons = d.GetComponentsInChildren<Button>().Select(b => b.name);
            // Null text parts are skipped and the child buttons' names follow in brackets. For
            // example: "[dialog] confirm: Quit? [Yes, No]".
            Write("[dialog] " + kind + ": " + string.Join(" / ", parts.Where(p => p != null).Select(p => p.text)) + " [" + string.Join(", ", buttons) + "]");
        }

        /// <summary>Lists the files of the save folder.</summary>
        public void Finish(string save)
        {
            // PlayerPrefs.Save runs before the listing, so whatever it writes into the folder is
            // listed too.
            PlayerPrefs.Save();
            Write("[save] " + Path.GetFullPath(save));
            // Files in subfolders are listed as well, sorted by path so the output order is
            // stable, each with its size in bytes.
            foreach (var f in Directory.GetFiles(save, "*", SearchOption.AllDirectories).OrderBy(x => x))
                Write("[save]   " + Path.GetRelativePath(save, f) + " (" + new FileInfo(f).Length + " bytes)");
        }
    }
}
