// Stand-in for Unity's engine (UnityEngine.dll): the player loop, scenes, time, Application, Screen, Debug,
// PlayerPrefs, Resources and WWW, and EngineHost, the driver through which a start or a test plays the player's part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // The frame loop and the scene's objects.
    static class Frame
    {
        internal const int HiddenLayer = 8;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static List<KeyValuePair<GameObject, string>> mouseMessages = new List<KeyValuePair<GameObject, string>>();
        internal static HashSet<GameObject> layerChanged = new HashSet<GameObject>();
        internal static float gameTime, levelLoadTime, deltaTime, timeScale = 1, frameStep = 0.05f;
        internal static int frameCount, loadedLevel;
        internal static string loadedLevelName = "", pendingLoad;

        internal static List<Object> Live(Type type, bool first)
        {
            var found = new List<Object>();
            foreach (var g in objects)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                else foreach (var c in g.comps) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
                if (first && found.Count > 0) break;
            }
            return found;
        }

        static IEnumerable<Component> Running()
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (var c in g.comps.ToArray())
                        if (!c.destroyed && g.activeInHierarchy && c.awoken && (!(c is Behaviour) || ((Behaviour)c).enabled)) yield return c;
        }
        static void Each(string message)
        {
            foreach (var c in Running()) if (c.started && c is MonoBehaviour) Messages.Call(c, message, null, false);
        }

        internal static void Run()
        {
            frameCount++;
            // Each frame advances time by the fixed FrameStep times timeScale, unlike Unity, where
            // deltaTime is the measured duration of the last frame.
            deltaTime = frameStep * timeScale;
            gameTime += deltaTime;
            foreach (var m in mouseMessages.ToArray())
                if (m.Key && m.Key.activeInHierarchy) Messages.Send(m.Key, m.Value, null, false);
            mouseMessages.Clear();
            foreach (var c in Running())
                if (!c.started && !destroyQueue.Contains(c) && !destroyQueue.Contains(c.go)) { c.started = true; if (c is MonoBehaviour) Messages.Call(c, "Start", null, false); } // Unity starts nothing it is about to destroy
            if (frameCount == 1)
                foreach (var c in Running()) if (c is MonoBehaviour) Messages.Call(c, "OnApplicationFocus", true, true);
            Each("Update");
            foreach (var c in Running()) c.Tick();
            foreach (var co in coroutines.ToArray())
                if (!co.done && !co.endOfFrame && co.steppedFrame != frameCount && co.Ready) co.Step();
            foreach (var g in layerChanged.ToArray())
            {
                // as Unity does when it renders: visibility messages for objects moved onto or off the hidden layer
                bool hidden = g.layerValue == HiddenLayer;
                if (g.destroyed || g.GetComponent(typeof(Renderer)) == null) { layerChanged.Remove(g); continue; }
                if (!g.activeInHierarchy) continue;
                layerChanged.Remove(g);
                if (hidden != g.shownHidden) Messages.Send(g, hidden ? "OnBecameInvisible" : "OnBecameVisible", null, false);
                g.shownHidden = hidden;
            }
            Gui.Begin();
            Each("OnGUI");
            Gui.End();
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.endOfFrame) co.Step();
            while (destroyQueue.Count > 0)
            {
                var q = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in q) DestroyNow(o);
            }
            coroutines.RemoveAll(co => co.done);
            Input.keys.Clear();
            Input.mouseDown = false;
            Event.current = new Event { mousePosition = Event.current.mousePosition };
            if (pendingLoad != null) { var name = pendingLoad; pendingLoad = null; Load(name); }
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            var g = o as GameObject;
            var c = o as Component;
            if (c is Transform) g = c.go;
            if (g != null)
            {
                var all = new List<GameObject>();
                g.Collect(all);
                foreach (var x in all)
                    foreach (var k in x.comps.ToArray())
                        if (k.awoken && !k.destroyed && k is MonoBehaviour) Messages.Call(k, "OnDestroy", null, false);
                if (g.tr.parentTr != null) g.tr.parentTr.children.Remove(g.tr);
                foreach (var x in all)
                {
                    x.destroyed = true;
                    foreach (var k in x.comps) k.destroyed = true;
                }
                objects.RemoveAll(x => x.destroyed);
                StopDead();
            }
            else if (c != null)
            {
                if (c.awoken && c is MonoBehaviour) Messages.Call(c, "OnDestroy", null, false);
                c.destroyed = true;
                c.go.comps.Remove(c);
                StopDead();
            }
            else o.destroyed = true;
        }

        internal static void ActiveChanged(GameObject go)
        {
            var all = new List<GameObject>();
            go.Collect(all);
            foreach (var x in all)
                if (x.activeInHierarchy)
                    foreach (var c in x.comps.ToArray()) c.TryAwake();
            StopDead();
        }
        static void StopDead()
        {
            foreach (var co in coroutines)
                if (!co.owner || !co.owner.go.activeInHierarchy) co.done = true;
        }

        internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }

        internal static void Load(string name)
        {
            int index = SceneIndex(name);
            if (index < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
            foreach (var g in objects.ToArray())
                if (!g.persistent && g.tr.parentTr == null) DestroyNow(g);
            destroyQueue.Clear();
            coroutines.RemoveAll(co => co.done);
            loadedLevel = index;
            loadedLevelName = name;
            levelLoadTime = gameTime;
            scenes[index].Value();
        }
    }

    public static class EngineHost
    {
        static Action<string> logHandler = Console.WriteLine;
        static string prefsPath = "PlayerPrefs.txt";

        // --- set-up
        // Objects go without OnDestroy.
        public static void Reset()
        {
            foreach (var g in Frame.objects)
            {
                g.destroyed = true;
                foreach (var c in g.comps) c.destroyed = true;
            }
            Frame.objects.Clear();
            Frame.destroyQueue.Clear();
            Frame.coroutines.Clear();
            Frame.scenes.Clear();
            Frame.mouseMessages.Clear();
            Frame.layerChanged.Clear();
            Frame.gameTime = Frame.levelLoadTime = Frame.deltaTime = 0;
            Frame.timeScale = 1;
            Frame.frameCount = Frame.loadedLevel = 0;
            Frame.loadedLevelName = "";
            Frame.pendingLoad = null;
            Input.keys.Clear();
            Input.mouseHeld = Input.mouseDown = false;
            Input.mouse = Vector3.zero;
            Event.current = new Event();
            Gui.Reset();
            Random.Seed(0);
            PlayerPrefs.Forget();
            DebugBuild = false;
            QuitRequested = false;
            Screen.fullScreen = false;
            Screen.showCursor = true;
            AudioListener.pause = false;
            AudioListener.volume = 1;
        }
        // Makes go (built inactive, its components added and fields set) a prefab asset as in Unity: it is active but out of
        // the scene (no messages, not found by Find/FindObjectOfType, not in SceneObjects), and Instantiate gives active copies.
        // It goes when the next scene loads.
        public static GameObject MakePrefab(GameObject go) { go.prefab = true; go.activeSelf = true; return go; }
        public static void RegisterScene(string name, Action build) { Frame.scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        public static bool DebugBuild { get; set; }
        public static string PrefsPath { get { return prefsPath; } set { prefsPath = value; PlayerPrefs.Forget(); } }
        public static float FrameStep { get { return Frame.frameStep; } set { Frame.frameStep = value; } }
        public static Action<string> LogHandler { get { return logHandler; } set { logHandler = value; } }
        public static bool QuitRequested { get; internal set; }

        // --- running
        public static void LoadScene(string name) { Frame.Load(name); }
        public static void RunFrame() { Frame.Run(); }
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame.Run(); }
        public static void Wait(float seconds) { RunFrames((int)Math.Ceiling(seconds / FrameStep - 1e-4)); }
        public static int FrameCount { get { return Frame.frameCount; } }

        // --- the player's input
        public static bool IsClickable(GameObject go) { return Refusal(go) == null; }
        static string Refusal(GameObject go)
        {
            if (!go) return "there is no such object";
            if (!go.activeInHierarchy) return go.name + " is not active";
            if (go.layer == Frame.HiddenLayer) return go.name + " is hidden";
            if (ClickCollider(go) == null) return go.name + " has no enabled collider";
            return null;
        }
        static Collider ClickCollider(GameObject go)
        {
            foreach (var c in go.comps) if (!c.destroyed && c is Collider && ((Collider)c).enabled) return (Collider)c;
            return null;
        }

        static void Mouse(GameObject over, EventType type, bool held, bool down, params object[] messages)
        {
            if (over) Input.mouse = Camera.main.WorldToScreenPoint(ClickCollider(over) != null ? ClickCollider(over).Center : over.transform.position);
            Input.mouseHeld = held;
            Input.mouseDown = down;
            Event.current = new Event { type = type, clickCount = 1, mousePosition = new Vector2(Input.mouse.x, Screen.height - Input.mouse.y) };
            for (int i = 0; i < messages.Length; i += 2)
                Frame.mouseMessages.Add(new KeyValuePair<GameObject, string>((GameObject)messages[i], (string)messages[i + 1]));
            Frame.Run();
        }

        public static string Click(GameObject go)
        {
            var refusal = Refusal(go);
            if (refusal != null) return refusal;
            Mouse(go, EventType.MouseDown, true, true, go, "OnMouseEnter", go, "OnMouseOver", go, "OnMouseDown");
            Mouse(go, EventType.MouseUp, false, false, go, "OnMouseOver", go, "OnMouseUp", go, "OnMouseExit");
            return null;
        }

        public static string Drag(GameObject from, GameObject to)
        {
            var refusal = Refusal(from);
            if (refusal != null) return refusal;
            Mouse(from, EventType.MouseDown, true, true, from, "OnMouseEnter", from, "OnMouseOver", from, "OnMouseDown");
            bool hover = IsClickable(to); // as the mouse moves over it, after the press has shown what it shows
            if (hover) Mouse(to, EventType.MouseDrag, true, false, from, "OnMouseExit", from, "OnMouseDrag", to, "OnMouseEnter", to, "OnMouseOver");
            else Mouse(to, EventType.MouseDrag, true, false, from, "OnMouseExit", from, "OnMouseDrag");
            Mouse(to, EventType.MouseDrag, true, false, from, "OnMouseDrag");
            if (hover) Mouse(to, EventType.MouseUp, false, false, from, "OnMouseUp", to, "OnMouseOver");
            else Mouse(to, EventType.MouseUp, false, false, from, "OnMouseUp");
            if (hover) Mouse(to, EventType.Repaint, false, false, to, "OnMouseExit"); // the mouse leaves it in the next frame
            return null;
        }

        public static bool PressButton(string caption)
        {
            Gui.press = caption;
            Gui.pressed = false;
            Frame.Run();
            return Gui.pressed;
        }
        public static void Type(string text)
        {
            Gui.typed = text;
            Gui.typeInto = Gui.focus != null && Gui.lastFields.Contains(Gui.focus) ? Gui.focus : null;
            Frame.Run();
        }
        public static void PressKey(params KeyCode[] keys)
        {
            foreach (var k in keys) Input.keys.Add(k);
            if (keys.Length > 0) Event.current = new Event { type = EventType.KeyUp, keyCode = keys[keys.Length - 1], mousePosition = Event.current.mousePosition };
            Frame.Run();
        }
        // GUI.Toggle with that caption returns value in the next frame (which this runs).
        public static void SetToggle(string caption, bool value) { Gui.toggles[caption] = value; Frame.Run(); }
        // The index-th GUI.HorizontalSlider drawn (0 = first) returns value in the next frame (which this runs).
        public static void SetSlider(int index, float value) { Gui.sliders[index] = value; Frame.Run(); }

        // --- what the player sees
        public static IList<string> GuiCaptions { get { return Gui.lastCaptions.AsReadOnly(); } }
        public static IList<string> GuiButtons { get { return Gui.lastButtons.AsReadOnly(); } }
        public static IList<GameObject> SceneObjects { get { return Frame.objects.Where(g => !g.persistent && !g.destroyed && !g.transform.root.gameObject.prefab).ToList().AsReadOnly(); } }
        public static GameObject Find(string name)
        {
            GameObject inactive = null;
            foreach (var g in Frame.objects)
                if (!g.destroyed && g.name == name)
                {
                    if (g.activeInHierarchy) return g;
                    if (inactive == null) inactive = g;
                }
            return inactive;
        }
    }

    public static class Application
    {
        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= Frame.scenes.Count) Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
            else Frame.pendingLoad = Frame.scenes[index].Key;
        }
        public static void LoadLevel(string name)
        {
            if (Frame.SceneIndex(name) < 0) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            else Frame.pendingLoad = name;
        }
        /// <summary>
        /// This stub only sets EngineHost.QuitRequested and keeps running, unlike a Unity player
        /// build, where Quit closes the application.
        /// </summary>
        public static void Quit() { EngineHost.QuitRequested = true; }
        // As in a player build: <game>/<name>_Data holds Managed/ (the assemblies), so dataPath + "/../" is the game folder.
        public static string dataPath { get { return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..")).TrimEnd(Path.DirectorySeparatorChar); } }
        /// <summary>
        /// In this stub isEditor is always false and isPlaying always true, unlike Unity, which
        /// reports whether the code actually runs in the editor or in play mode.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int levelCount { get { return Frame.scenes.Count; } }
        public static int loadedLevel { get { return Frame.loadedLevel; } }
        public static string loadedLevelName { get { return Frame.loadedLevelName; } }
    }

    public static class Time
    {
        public static float deltaTime { get { return Frame.deltaTime; } }
        public static float timeScale { get { return Frame.timeScale; } set { Frame.timeScale = value; } }
        public static float timeSinceLevelLoad { get { return Frame.gameTime - Frame.levelLoadTime; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1024 by 768 in this stub, unlike Unity, which returns the
        /// current window or display resolution.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
        public static bool fullScreen { get; set; }
        public static bool showCursor { get; set; } = true;
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return EngineHost.DebugBuild; } }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        /// <summary>
        /// Nothing is drawn in this stub, unlike Unity, which draws the line in the Scene view of
        /// the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        static void Write(string kind, object message)
        {
            if (EngineHost.LogHandler != null) EngineHost.LogHandler(kind + (message == null ? "Null" : message.ToString()));
        }
    }

    // PlayerPrefs kept in a key=value text file (EngineHost.PrefsPath), read when first needed.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        internal static void Forget() { prefs = null; }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\e"); }
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 'e' ? '=' : c);
            }
            return sb.ToString();
        }
        static Dictionary<string, string> Prefs()
        {
            if (prefs != null) return prefs;
            prefs = new Dictionary<string, string>();
            if (File.Exists(EngineHost.PrefsPath))
                foreach (var line in File.ReadAllLines(EngineHost.PrefsPath))
                {
                    int i = line.IndexOf('=');
                    if (i > 0) prefs[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
                }
            return prefs;
        }
        public static string GetString(string key, string defaultValue) { string v; return Prefs().TryGetValue(key, out v) ? v : defaultValue; }
        /// <summary>
        /// Every SetString writes the whole file at once in this stub, unlike Unity, which keeps
        /// changes in memory until Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Prefs()[key] = value; Save(); }
        public static void Save() { File.WriteAllLines(EngineHost.PrefsPath, Prefs().Select(p => Escape(p.Key) + "=" + Escape(p.Value ?? ""))); }
    }

    public static class Resources
    {
        /// <summary>
        /// This stub always returns a new Texture2D named by the path, whatever the path, unlike
        /// Unity, which loads the asset stored at that path and returns null when there is none.
        /// </summary>
        public static Object Load(string path) { return new Texture2D(path); }
    }

    // Local files are read at once; anything else gives an empty placeholder (no error).
    public class WWW
    {
        readonly string address;
        readonly byte[] data = new byte[0];
        public WWW(string url)
        {
            address = url;
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
            try { if (File.Exists(path)) data = File.ReadAllBytes(path); } catch (Exception) { }
        }
        public string url { get { return address; } }
        public byte[] bytes { get { return data; } }
        /// <summary>
        /// In this stub, error is always null and isDone is always true, because the file is read
        /// in the constructor, unlike Unity, where a download runs asynchronously and error reports
        /// any failure.
        /// </summary>
        public string error { get { return null; } }
        public bool isDone { get { return true; } }
        public MovieTexture movie { get { return new MovieTexture { name = address }; } }
        /// <summary>
        /// The texture is left unchanged in this stub, unlike Unity, which replaces its contents
        /// with the downloaded image.
        /// </summary>
        public void LoadImageIntoTexture(Texture2D tex) { }
    }
}
