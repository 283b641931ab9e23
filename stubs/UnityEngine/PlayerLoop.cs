// Stand-in for the Unity engine (the player loop and its console, and prefabs): frames run the life
// cycle (scene swap, Start, FixedUpdate, Update, coroutines, Invoke, Tick, end of frame, Destroy); the
// console's commands click, type, select, key, wait, show and quit stand in for the screen and the
// user's hands. Written for this project.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>Objects kept outside every scene, to be copied with Object.Instantiate.</summary>
    public static class Prefab
    {
        /// <summary>A prefab root: no life cycle, not found by Find, kept through scene loads. Children
        /// made with new GameObject and SetParent(prefab.transform) are part of it.</summary>
        public static GameObject New(string name)
        {
            var go = new GameObject(name, true);
            Engine.roots.Add(go);
            return go;
        }
    }

    public static class PlayerLoop
    {
        const float Step = 0.02f;

        /// <summary>Where Debug and the console write.</summary>
        public static TextWriter Out { get; set; } = Console.Out;

        /// <summary>Raised once a frame after the Updates and coroutines.</summary>
        public static event Action Tick;

        /// <summary>The console: frames paced to real time, one command taken between frames; ends on
        /// quit, Application.Quit or the end of the input (once its commands and waits are done).</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            Out = output;
            var lines = new ConcurrentQueue<string>();
            bool ended = false;
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) lines.Enqueue(line);
                Volatile.Write(ref ended, true);
            }) { IsBackground = true };
            reader.Start();
            var clock = Stopwatch.StartNew();
            double next = 0, waitUntil = 0;
            while (!Application.QuitRequested)
            {
                try { Frame(); }
                catch (Exception e) { Debug.LogException(e); }
                if (Application.QuitRequested) break;
                if (clock.Elapsed.TotalSeconds >= waitUntil)
                {
                    bool eof = Volatile.Read(ref ended);
                    if (lines.TryDequeue(out var line))
                    {
                        var parts = line.Trim().Split(new[] { ' ' }, 2);
                        float seconds = parts[0] == "wait" ? Seconds(parts.Length > 1 ? parts[1] : "") : -1;
                        if (seconds >= 0) waitUntil = clock.Elapsed.TotalSeconds + seconds;
                        else Write(Execute(line));
                    }
                    else if (eof && !SceneManager.Pending) break;
                }
                next += Step;
                double ahead = next - clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
                else if (ahead < -0.2) next = clock.Elapsed.TotalSeconds;
            }
            lock (Out) Out.Flush();
        }

        static void Write(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            lock (Out) { Out.WriteLine(text); Out.Flush(); }
        }

        static float Seconds(string s) => float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) && v >= 0 ? v : -1;

        /// <summary>Runs one console command now. `show` returns the listing, errors return their text.</summary>
        public static string Execute(string commandLine)
        {
            var line = (commandLine ?? "").Trim();
            if (line == "") return "";
            var parts = line.Split(new[] { ' ' }, 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "click":
                        {
                            var go = Resolve(rest);
                            if (go == null) return "no object " + rest;
                            Click(go);
                            return "";
                        }
                    case "type":
                        {
                            // The path is the shortest prefix naming an object with an InputField.
                            var words = rest.Split(' ');
                            for (int i = 1; i <= words.Length; i++)
                            {
                                var go = Resolve(string.Join(" ", words.Take(i)));
                                var field = go?.GetComponent<InputField>();
                                if (field == null) continue;
                                if (!field.Usable) return "not interactable " + string.Join(" ", words.Take(i));
                                EventSystem.current?.SetSelectedGameObject(go);
                                field.text = string.Join(" ", words.Skip(i));
                                field.onEndEdit.Invoke(field.text);
                                return "";
                            }
                            return "no input field " + words[0];
                        }
                    case "select":
                        {
                            int sp = rest.LastIndexOf(' ');
                            if (sp < 0 || !int.TryParse(rest.Substring(sp + 1), out var n)) return "usage: select PATH N";
                            var path = rest.Substring(0, sp).Trim();
                            var go = Resolve(path);
                            if (go == null) return "no object " + path;
                            var dropdown = go.GetComponent<Dropdown>();
                            if (dropdown == null) return "no dropdown " + path;
                            if (!dropdown.Usable) return "not interactable " + path;
                            dropdown.value = n;
                            return "";
                        }
                    case "key":
                        if (!Enum.TryParse(rest, true, out KeyCode key) || int.TryParse(rest, out _)) return "unknown key " + rest;
                        Input.Press(key);
                        return "";
                    case "wait":
                        float seconds = Seconds(rest);
                        if (seconds < 0) return "bad number " + rest;
                        RunUntil(() => false, seconds);
                        return "";
                    case "show": return Show();
                    case "quit": Application.QuitRequested = true; return "";
                    default: return "unknown command " + parts[0];
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return "";
            }
        }

        // A click as Unity's event system delivers it: the object is selected; pointer down, up and
        // click go to the nearest object up the hierarchy with an active handler; OnMouseDown/OnMouseUp
        // go to the object's scripts when it has an enabled collider.
        static void Click(GameObject go)
        {
            var es = EventSystem.current;
            es?.SetSelectedGameObject(go);
            Input.mousePosition = go.transform.position;
            Input.Press(KeyCode.Mouse0);
            var data = new PointerEventData(es) { position = go.transform.position };
            var down = HandlerOf<IPointerDownHandler>(go);
            var click = HandlerOf<IPointerClickHandler>(go);
            data.pointerPress = down ?? click;
            bool mouse = go.GetComponents<Collider>().Any(c => c.enabled);
            Send<IPointerDownHandler>(down, h => h.OnPointerDown(data));
            if (mouse) SendToScripts(go, "OnMouseDown");
            Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (mouse) SendToScripts(go, "OnMouseUp");
            Send<IPointerClickHandler>(click, h => h.OnPointerClick(data));
        }

        static bool Active(object handler) => !(handler is Behaviour b) || b.isActiveAndEnabled;

        static GameObject HandlerOf<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponents<T>().Any(h => Active(h))) return t.gameObject;
            return null;
        }

        static void Send<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (var h in go.GetComponents<T>())
                if (Active(h))
                    try { call(h); }
                    catch (Exception e) { Debug.LogException(e); }
        }

        static void SendToScripts(GameObject go, string message)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled) Msg.Send(mb, message);
        }

        /// <summary>Runs n frames at once, without waiting.</summary>
        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs frames, ~5 ms apart, until the condition holds or realSeconds have passed.</summary>
        public static bool RunUntil(Func<bool> condition, float realSeconds)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < realSeconds)
            {
                if (condition()) return true;
                Frame();
                Thread.Sleep(5);
            }
            return condition();
        }

        internal static void Frame()
        {
            SceneManager.SwapIfPending();
            Time.NextFrame();
            Input.NextFrame();
            var list = Engine.behaviours;     // only grows during a frame; Destroy happens at its end
            for (int i = 0; i < list.Count; i++)
            {
                var mb = list[i];
                if (mb.started || !mb.enabledCalled) continue;
                mb.started = true;
                if (Msg.Send(mb, "Start") is IEnumerator routine && mb.enabledCalled) mb.StartCoroutine(routine);
            }
            while (Time.fixedTime + Step <= Time.time + 1e-4f)
            {
                Time.fixedTime += Step;
                Call("FixedUpdate");
                Coroutines.Run(Coroutines.Phase.Fixed);
            }
            Call("Update");
            Coroutines.Run(Coroutines.Phase.Update);
            if (Tick != null)
                foreach (Action tick in Tick.GetInvocationList())
                    try { tick(); }
                    catch (Exception e) { Debug.LogException(e); }
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            Engine.DestroyPending();
        }

        static void Call(string message)
        {
            var list = Engine.behaviours;
            for (int i = 0; i < list.Count; i++)
                if (list[i].started && list[i].enabledCalled) Msg.Send(list[i], message);
        }

        /// <summary>Clears all engine state so a test starts fresh (objects get OnDisable/OnDestroy).</summary>
        public static void Reset()
        {
            // As at quit: the scene's objects go first, then those kept through scene loads.
            foreach (var root in Engine.roots.OrderBy(r => r.ddol).ToArray()) Engine.DestroyNow(root);
            Engine.roots.Clear();
            Engine.behaviours.Clear();
            Engine.toDestroy.Clear();
            Coroutines.all.Clear();
            Coroutines.invokes.Clear();
            EventSystem.systems.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.ResetForEngine();
            Application.QuitRequested = false;
        }

        /// <summary>The active objects, one a line: its path, then the text/value of its Text,
        /// InputField, Toggle, Dropdown and the sprite of its Image.</summary>
        public static string Show()
        {
            var live = Engine.Live().ToList();
            var counts = live.GroupBy(g => g.name).ToDictionary(g => g.Key, g => g.Count());
            var lines = new List<string>();
            foreach (var go in live)
            {
                var sb = new StringBuilder(counts[go.name] == 1 ? go.name : PathOf(go));
                var text = go.GetComponent<Text>();
                if (text != null) sb.Append(" text=").Append(Quote(text.text));
                var field = go.GetComponent<InputField>();
                if (field != null) sb.Append(" input=").Append(Quote(field.text));
                var toggle = go.GetComponent<Toggle>();
                if (toggle != null) sb.Append(" isOn=").Append(toggle.isOn ? "true" : "false");
                var dropdown = go.GetComponent<Dropdown>();
                if (dropdown != null)
                    sb.Append(" value=").Append(dropdown.value).Append(" caption=")
                      .Append(Quote(dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : ""));
                var image = go.GetComponent<Image>();
                if (image != null && image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
                lines.Add(sb.ToString());
            }
            return string.Join("\n", lines);
        }

        static string Quote(string s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";

        // PATH: names from a root joined by '/'; among active siblings of the same name the second and
        // later carry their number, "Row(Clone)[2]".
        static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t.parent)
            {
                int k = Index(t);
                parts.Insert(0, k > 1 ? t.name + "[" + k + "]" : t.name);
            }
            return string.Join("/", parts);
        }

        static int Index(Transform t)
        {
            var siblings = t.parent == null ? Engine.roots : t.parent.children.Select(c => c.gameObject);
            int k = 0;
            foreach (var s in siblings)
            {
                if (!s.activeInHierarchy || s.name != t.name) continue;
                k++;
                if (ReferenceEquals(s, t.gameObject)) break;
            }
            return k;
        }

        /// <summary>The first active object (scene, then DontDestroyOnLoad) whose last names match the path.</summary>
        internal static GameObject Resolve(string path)
        {
            var segs = path.Trim().Split('/');
            return Engine.Live().FirstOrDefault(g =>
            {
                var t = g.transform;
                for (int i = segs.Length - 1; i >= 0; i--, t = t.parent)
                    if (t == null || !Matches(t, segs[i])) return false;
                return true;
            });
        }

        static bool Matches(Transform t, string seg)
        {
            if (t.name == seg) return Index(t) == 1;
            int open = seg.LastIndexOf('[');
            return open > 0 && seg.EndsWith("]") && t.name == seg.Substring(0, open)
                && int.TryParse(seg.Substring(open + 1, seg.Length - open - 2), out int k) && Index(t) == k;
        }
    }
}
