// Stand-in for the Unity engine (UnityEngine.Input, KeyCode, Time): keys and mouse buttons pressed by the
// console (down in one frame, up in the next), and game time advancing a fixed 0.02 s per frame.
// Written for this project.
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key);   // a press lasts one frame
        public static bool GetKeyUp(KeyCode key) => released.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>The key goes down in the next frame and up in the one after.</summary>
        internal static void Press(KeyCode key) => pressed.Add(key);

        internal static void NextFrame()
        {
            released = held;
            held = pressed;
            pressed = new HashSet<KeyCode>();
            released.ExceptWith(held);
        }

        internal static void Reset()
        {
            pressed.Clear(); held.Clear(); released.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Time
    {
        const float Step = 0.02f;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static float fixedTime;

        public static float time { get; private set; }
        public static float deltaTime => Step * timeScale;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        internal static void NextFrame() { frameCount++; time += deltaTime; }

        internal static void Reset()
        {
            time = fixedTime = 0; frameCount = 0; timeScale = 1f;
            clock.Restart();
        }
    }
}
