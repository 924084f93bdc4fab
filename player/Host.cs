// The host does Unity's part: it sets the screen, builds the scenes, runs the frame loop and feeds
// the touches, keys, clicks and typing a player would give. Program (the typed commands) and the
// tests both drive the game through this class. No game rule lives here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
    public static class Host
    {
        public const int ScreenWidth = 1280;
        public const int ScreenHeight = 720;
        public const float FrameTime = 1f / 30f;
        // How far a tap's raycast reaches (the game's own raycasts reach 50).
        const float RayLength = 50f;

        public const string Usage =
            "commands: tap NAME | touch X Y | touch2 X1 Y1 X2 Y2 [SECONDS] | drag X1 Y1 X2 Y2 | pinch | hold NAME SECONDS | key KEY | " +
            "click LABEL [#N] | type TEXT | wait SECONDS | show | quit";

        // Where the host prints (game messages, show, usage). The game's Debug.Log and the Android
        // stand-in print to the console by themselves.
        public static TextWriter Out { get; set; } = Console.Out;

        // The game messages (msg1 popups) shown so far, in order.
        public static List<string> Messages { get; } = new List<string>();

        public static Settings Settings { get; private set; } = new Settings();

        // The picture the Android image picker hands back (--image).
        public static string ImagePath => Settings.ImagePath;

        // The scene's gm, once scene 0 is built.
        public static gm GM => Engine.Objects.Select(o => o.GetComponent<gm>()).FirstOrDefault(g => g != null);

        // ---- start ----

        public static void Boot(string[] args)
        {
            Engine.Reset();
            Messages.Clear();
            shownMessages.Clear();
            Settings = Settings.Parse(args, Out);
            Settings.Apply();
            Engine.SetScreen(ScreenWidth, ScreenHeight);
            Engine.SceneBuilder = BuildScene;
            Engine.AndroidHandler = Android;
            UnityEngine.Random.InitState(1);
            Engine.LoadScene(0);
            Frames(3);
        }

        // Engine.SceneBuilder: scene i, built inside Engine.BuildScene so that inspector fields are
        // wired before Awake.
        public static void BuildScene(int index)
        {
            scene = index;
            switch (index)
            {
                case 0: Scene0.Build(); break;
                case 1: Scene1.Build(); break;
                default: throw new ArgumentOutOfRangeException(nameof(index), "no scene " + index);
            }
        }

        // ---- the Android side ----

        // The device's answers to the game's calls (Engine.AndroidHandler). "open" is the image
        // picker: it hands back the --image file as Android does, by a message to the object that
        // carries bgimage (UnitySendMessage(object, "loadimage", url)).
        static void Android(string method, object[] args)
        {
            if (method != "open") return;
            if (string.IsNullOrEmpty(ImagePath))
            {
                Out.WriteLine("[android] open: nothing picked (no --image)");
                return;
            }
            string url = "file://" + Path.GetFullPath(ImagePath);
            bgimage b = Engine.Objects.Select(o => o.GetComponent<bgimage>()).First(c => c != null);
            Out.WriteLine("[android] open: picked " + url + ", sent to " + b.name + ".loadimage");
            b.loadimage(url);
        }

        // ---- frames ----

        // The scene built last.
        static int scene;
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static double nextFrame;

        // One frame, then the game messages that appeared in it are printed. Scene 1 plays against
        // another copy of the game over the network, and an HTTP request takes the time it takes,
        // so there, and while a request is on its way, the frames keep to real time.
        public static void Frame()
        {
            if (scene == 1 || Engine.RequestsPending)
            {
                double now = clock.Elapsed.TotalSeconds;
                if (nextFrame > now) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
                nextFrame = Math.Max(nextFrame, now) + FrameTime;
            }
            Engine.Step(FrameTime);
            CheckMessages();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        // Game time, in frames of 1/30 s.
        public static void Wait(float seconds)
        {
            Frames(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4)));
        }

        static void Settle() => Frames(3);

        // ---- touches ----

        static void Feed(params Touch[] touches)
        {
            Engine.SetTouches(touches);
            Frame();
        }

        static Vector2 Minus(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        static Touch Finger(int id, Vector2 p, Vector2 delta, TouchPhase phase) => new Touch(id, p, delta, phase);

        // A tap at screen pixels: Began, then Ended at the same point, then a few settle frames.
        public static void Touch(float x, float y)
        {
            Vector2 p = new Vector2(x, y);
            Feed(Finger(0, p, Vector2.zero, TouchPhase.Began));
            Feed(Finger(0, p, Vector2.zero, TouchPhase.Ended));
            Settle();
        }

        // Began at the first point, 10 Moved frames towards the second, Ended there.
        public static void Drag(float x1, float y1, float x2, float y2)
        {
            const int steps = 10;
            Vector2 prev = new Vector2(x1, y1);
            Feed(Finger(0, prev, Vector2.zero, TouchPhase.Began));
            for (int i = 1; i <= steps; i++)
            {
                float t = (float)i / steps;
                Vector2 p = new Vector2(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t);
                Feed(Finger(0, p, Minus(p, prev), TouchPhase.Moved));
                prev = p;
            }
            Feed(Finger(0, prev, Vector2.zero, TouchPhase.Ended));
            Settle();
        }

        // Two fingers spreading apart around the middle of the screen (zoom in).
        public static void Pinch()
        {
            const int steps = 10;
            Vector2 c = new Vector2(ScreenWidth / 2f, ScreenHeight / 2f);
            float from = 60f, to = 260f;
            Vector2 a = new Vector2(c.x - from, c.y), b = new Vector2(c.x + from, c.y);
            Feed(Finger(0, a, Vector2.zero, TouchPhase.Began), Finger(1, b, Vector2.zero, TouchPhase.Began));
            for (int i = 1; i <= steps; i++)
            {
                float d = from + (to - from) * i / steps;
                Vector2 na = new Vector2(c.x - d, c.y), nb = new Vector2(c.x + d, c.y);
                Feed(Finger(0, na, Minus(na, a), TouchPhase.Moved), Finger(1, nb, Minus(nb, b), TouchPhase.Moved));
                a = na;
                b = nb;
            }
            Feed(Finger(0, a, Vector2.zero, TouchPhase.Ended), Finger(1, b, Vector2.zero, TouchPhase.Ended));
            Settle();
        }

        // Two fingers at once: both down, held still for the given game time (0: a quick tap), up.
        public static void Touch2(float x1, float y1, float x2, float y2, float seconds)
        {
            Vector2 a = new Vector2(x1, y1), b = new Vector2(x2, y2);
            Feed(Finger(0, a, Vector2.zero, TouchPhase.Began), Finger(1, b, Vector2.zero, TouchPhase.Began));
            int n = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < n; i++)
                Feed(Finger(0, a, Vector2.zero, TouchPhase.Stationary), Finger(1, b, Vector2.zero, TouchPhase.Stationary));
            Feed(Finger(0, a, Vector2.zero, TouchPhase.Ended), Finger(1, b, Vector2.zero, TouchPhase.Ended));
            Settle();
        }

        // Taps the visible object with that name or tag; false (and a note) when none is visible.
        public static bool Tap(string nameOrTag)
        {
            if (!Locate(nameOrTag, out Vector2 p))
            {
                Out.WriteLine("no visible object " + nameOrTag);
                return false;
            }
            Touch(p.x, p.y);
            return true;
        }

        // Holds a finger on the visible object: Began, Stationary for the given game time, Ended.
        public static bool Hold(string nameOrTag, float seconds)
        {
            if (!Locate(nameOrTag, out Vector2 p))
            {
                Out.WriteLine("no visible object " + nameOrTag);
                return false;
            }
            Feed(Finger(0, p, Vector2.zero, TouchPhase.Began));
            int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < n; i++) Feed(Finger(0, p, Vector2.zero, TouchPhase.Stationary));
            Feed(Finger(0, p, Vector2.zero, TouchPhase.Ended));
            Settle();
            return true;
        }

        // The screen point of the first active object with that name or tag and an enabled box
        // collider that an enabled camera sees: its collider's centre is inside the camera's pixel
        // rect and a ray through the camera there hits it (or another object of that name or tag) first.
        public static bool Locate(string nameOrTag, out Vector2 point)
        {
            point = Vector2.zero;
            List<Camera> cameras = LiveCameras();
            foreach (GameObject go in Engine.Objects)
            {
                if (go.name != nameOrTag && go.tag != nameOrTag) continue;
                if (Sees(go, cameras, nameOrTag, out point, out _)) return true;
            }
            return false;
        }

        // A game message (msg1 popup) is shown on the screen itself, whatever the cameras see.
        static bool IsMessage(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<msg1>() != null) return true;
            return false;
        }

        // Inside the camera's pixel rect and in front of it, within the game's ray length.
        static bool InView(Camera c, Vector3 world)
        {
            Vector3 sp = c.WorldToScreenPoint(world);
            Rect r = c.rect;
            return sp.z >= 0f && sp.z <= RayLength && sp.x >= r.x * ScreenWidth && sp.x <= r.xMax * ScreenWidth
                && sp.y >= r.y * ScreenHeight && sp.y <= r.yMax * ScreenHeight;
        }

        static List<Camera> LiveCameras() =>
            Engine.Cameras.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();

        static bool Sees(GameObject go, List<Camera> cameras, string nameOrTag, out Vector2 point, out Camera seenBy)
        {
            point = Vector2.zero;
            seenBy = null;
            if (!go.activeInHierarchy) return false;
            BoxCollider box = go.GetComponent<BoxCollider>();
            if (box == null || !box.enabled) return false;
            Vector3 centre = go.transform.TransformPoint(box.center);
            foreach (Camera cam in cameras)
            {
                Vector3 sp = cam.WorldToScreenPoint(centre);
                if (sp.z <= 0f) continue;
                Rect r = cam.rect;
                Rect pixels = new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
                if (sp.x < pixels.x || sp.x > pixels.xMax || sp.y < pixels.y || sp.y > pixels.yMax) continue;
                if (!Physics.Raycast(cam.ScreenPointToRay(sp), out RaycastHit hit, RayLength)) continue;
                GameObject h = hit.transform.gameObject;
                if (h == go || (nameOrTag != null && (h.name == nameOrTag || h.tag == nameOrTag)))
                {
                    point = new Vector2(sp.x, sp.y);
                    seenBy = cam;
                    return true;
                }
            }
            return false;
        }

        // The names of the buttons a player can tap now, on every screen but the map.
        public static List<string> VisibleButtons()
        {
            List<Camera> cameras = LiveCameras();
            gm g = GM;
            if (g != null) cameras.Remove(g.mainCam);
            List<string> names = new List<string>();
            foreach (GameObject go in Engine.Objects)
            {
                if (go.GetComponent<BoxCollider>() == null) continue;
                if (Sees(go, cameras, null, out _, out _) && !names.Contains(go.name)) names.Add(go.name);
            }
            return names;
        }

        // ---- keys, IMGUI ----

        public static bool Key(string keyName)
        {
            if (!TryKey(keyName, out KeyCode k))
            {
                Out.WriteLine("unknown key " + keyName + " (e.g. Escape, Return, A, Alpha1)");
                return false;
            }
            Engine.PressKey(k);
            Frame();
            return true;
        }

        static bool TryKey(string name, out KeyCode k)
        {
            name = (name ?? "").Trim();
            switch (name.ToLowerInvariant())
            {
                case "back":
                case "esc":
                    k = KeyCode.Escape;
                    return true;
                case "enter":
                    k = KeyCode.Return;
                    return true;
            }
            if (name.Length == 1 && char.IsDigit(name[0])) name = "Alpha" + name;
            return Enum.TryParse(name, true, out k) && Enum.IsDefined(typeof(KeyCode), k) && !int.TryParse(name, out _);
        }

        // Clicks the IMGUI button with that label (the index-th one drawn with it) in the next frame.
        public static void Click(string label, int index = 0)
        {
            Engine.Click(label, index);
            Frame();
        }

        // Types into the next frame's first text field (or the open on-screen keyboard).
        public static void Type(string text)
        {
            Engine.Type(text);
            Frame();
        }

        // ---- what the player sees ----

        // The visible TextMesh texts (as "name: text"), the tappable buttons and the IMGUI text of
        // the last frame.
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            List<Camera> cameras = LiveCameras();
            foreach (GameObject go in Engine.Objects)
            {
                TextMesh tm = go.GetComponent<TextMesh>();
                if (tm == null || string.IsNullOrEmpty(tm.text) || !go.activeInHierarchy) continue;
                Renderer r = go.GetComponent<Renderer>();
                if (r != null && !r.enabled) continue;
                if (!IsMessage(go) && !cameras.Any(c => InView(c, go.transform.position))) continue;
                sb.Append(go.name).Append(": ").Append(tm.text.Replace("\r", "").Replace("\n", " | ")).Append('\n');
            }
            // The units on the field, by the name of their object.
            List<string> units = new List<string>();
            foreach (GameObject go in Engine.Objects)
            {
                if (!go.activeInHierarchy || go.GetComponent<u_animation>() == null) continue;
                Vector3 p = go.transform.position;
                units.Add(go.name + string.Format(CultureInfo.InvariantCulture, " ({0:0.0}, {1:0.0})", p.x, p.z));
            }
            if (units.Count > 0) sb.Append("[units] ").Append(string.Join(" ", units)).Append('\n');
            List<string> buttons = VisibleButtons();
            if (buttons.Count > 0) sb.Append("[buttons] ").Append(string.Join(" ", buttons)).Append('\n');
            string gui = Engine.GuiText;
            if (!string.IsNullOrEmpty(gui)) sb.Append("[gui]\n").Append(gui).Append('\n');
            return sb.ToString().TrimEnd('\n');
        }

        // ---- game messages ----

        // Per msg1: the text and remaining time last seen while it was in use.
        static readonly Dictionary<msg1, (string text, float left)> shownMessages = new Dictionary<msg1, (string, float)>();
        static readonly FieldInfo msgTimeLeft = typeof(msg1).GetField("lasttime", BindingFlags.Instance | BindingFlags.NonPublic);

        // Prints each msg1 popup once per showing: when it comes into use, when its text changes, or
        // when it is shown again (its time left goes up).
        static void CheckMessages()
        {
            foreach (GameObject go in Engine.Objects)
            {
                if (go.transform.parent != null) continue; // popups are instantiated at the root
                msg1 m = go.GetComponent<msg1>();
                if (m == null) continue;
                if (!m.usethis || m.text == null)
                {
                    shownMessages.Remove(m);
                    continue;
                }
                string text = m.text.text ?? "";
                float left = msgTimeLeft == null ? 0f : (float)msgTimeLeft.GetValue(m);
                if (shownMessages.TryGetValue(m, out var seen) && seen.text == text && left <= seen.left + 1e-4f)
                {
                    shownMessages[m] = (text, left);
                    continue;
                }
                shownMessages[m] = (text, left);
                Messages.Add(text);
                Out.WriteLine("[msg] " + text);
            }
        }

        // ---- typed commands ----

        // Runs one typed command; false for quit. After a command that acts, 0.1 s of frames run so
        // the game settles.
        public static bool Command(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            int sp = line.IndexOf(' ');
            string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            string[] words = rest.Length == 0 ? new string[0] : rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (cmd)
                {
                    case "quit":
                    case "exit":
                        return false;
                    case "show":
                        Out.WriteLine(Show());
                        return true;
                    case "tap" when rest.Length > 0:
                        Tap(rest);
                        break;
                    case "touch" when words.Length == 2 && Num(words[0], out float tx) && Num(words[1], out float ty):
                        Touch(tx, ty);
                        break;
                    case "drag" when words.Length == 4 && Num(words[0], out float x1) && Num(words[1], out float y1)
                                     && Num(words[2], out float x2) && Num(words[3], out float y2):
                        Drag(x1, y1, x2, y2);
                        break;
                    case "touch2" when (words.Length == 4 || words.Length == 5) && Num(words[0], out float ax) && Num(words[1], out float ay)
                                       && Num(words[2], out float bx) && Num(words[3], out float by):
                        Touch2(ax, ay, bx, by, words.Length == 5 && Num(words[4], out float held) ? held : 0f);
                        break;
                    case "pinch" when words.Length == 0:
                        Pinch();
                        break;
                    case "hold" when words.Length >= 2 && Num(words[words.Length - 1], out float secs):
                        Hold(rest.Substring(0, rest.LastIndexOf(words[words.Length - 1], StringComparison.Ordinal)).Trim(), secs);
                        break;
                    case "key" when words.Length == 1:
                        if (!Key(words[0])) return true;
                        break;
                    case "click" when rest.Length > 0:
                        {
                            string label = rest;
                            int index = 0;
                            int hash = rest.LastIndexOf('#');
                            if (hash > 0 && int.TryParse(rest.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int n))
                            {
                                label = rest.Substring(0, hash).TrimEnd();
                                index = n;
                            }
                            Click(DrawnLabel(label), index);
                            break;
                        }
                    case "type":
                        Type(rest);
                        break;
                    case "wait" when words.Length == 1 && Num(words[0], out float w) && w >= 0f:
                        Wait(w);
                        break;
                    default:
                        Out.WriteLine(Usage);
                        return true;
                }
            }
            catch (Exception e)
            {
                Out.WriteLine("[host] " + cmd + " failed: " + e.Message);
                return true;
            }
            Wait(0.1f);
            return true;
        }

        // The typed label, or the button label drawn in the last frame that it matches once spaces
        // at the ends are ignored (some of the game's labels end in a space, e.g. "back ").
        static string DrawnLabel(string typed)
        {
            List<string> drawn = new List<string>();
            foreach (System.Text.RegularExpressions.Match m in
                     System.Text.RegularExpressions.Regex.Matches(Engine.GuiText ?? "", @"\[([^\[\]]*)\]"))
                drawn.Add(m.Groups[1].Value);
            if (drawn.Contains(typed)) return typed;
            return drawn.FirstOrDefault(d => d.Trim() == typed.Trim()) ?? typed;
        }

        static bool Num(string s, out float v) =>
            float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) && !float.IsNaN(v) && !float.IsInfinity(v);
    }
}
