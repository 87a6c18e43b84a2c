// Stand-in for Unity's Time, Input, Screen, KeyCode and IMGUI (GUI, GUILayout): all set by the host (see Host).
using System.Collections.Generic;

namespace UnityEngine
{
    // Simulated time: Host.Step advances it.
    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            // Unlike Unity, which caps deltaTime at Time.maximumDeltaTime, this stub takes each
            // step whole, however long.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { timeScale = 1; deltaTime = time = 0; frameCount = 0; }
    }

    /// <summary>
    /// Only None and Escape are defined, unlike Unity's full list of keys.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27 }

    // The host sets mousePosition and acceleration, and presses keys and buttons with Host.SetKey/SetMouseButton.
    public static class Input
    {
        internal class Pressed<T> { public HashSet<T> held = new HashSet<T>(), down = new HashSet<T>(), up = new HashSet<T>(); }
        internal static Pressed<KeyCode> s_Keys = new Pressed<KeyCode>();
        internal static Pressed<int> s_Buttons = new Pressed<int>();

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static bool GetKeyDown(KeyCode key) { return s_Keys.down.Contains(key); }
        /// <summary>
        /// A press and a release between two frames still reads as held for that frame, because
        /// down keeps the button until EndFrame.
        /// </summary>
        public static bool GetMouseButton(int button) { return s_Buttons.held.Contains(button) || s_Buttons.down.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return s_Buttons.down.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return s_Buttons.up.Contains(button); }

        internal static void Set<T>(Pressed<T> p, T key, bool pressed)
        {
            if (pressed && p.held.Add(key)) p.down.Add(key);
            if (!pressed && p.held.Remove(key)) p.up.Add(key);
        }
        internal static void EndFrame() { s_Keys.down.Clear(); s_Keys.up.Clear(); s_Buttons.down.Clear(); s_Buttons.up.Clear(); }
        internal static void Reset()
        {
            s_Keys = new Pressed<KeyCode>();
            s_Buttons = new Pressed<int>();
            mousePosition = acceleration = Vector3.zero;
            simulateMouseWithTouches = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's width and height are read-only, but here the host sets them.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        internal static void Reset() { width = 1920; height = 1080; }
    }

    // IMGUI: nothing is drawn; the texts are kept (Host.GUITexts) and a button is "clicked" by Host.PressGUIButton.
    public static class GUI
    {
        internal static readonly List<string> s_Presses = new List<string>();
        internal static List<string> s_Drawn = new List<string>();
        static List<string> s_Drawing = new List<string>();

        internal static void BeginPass() { s_Drawing = new List<string>(); }
        internal static void EndPass() { s_Drawn = s_Drawing; s_Presses.Clear(); }
        internal static void Reset() { s_Presses.Clear(); s_Drawn = new List<string>(); }
        internal static void Draw(string text) { s_Drawing.Add(text); }
        internal static bool Click(string text)
        {
            Draw(text);
            return s_Presses.Remove(text);
        }

        public static void Box(Rect position, string text) { Draw(text); }
        public static bool Button(Rect position, string text) { return Click(text); }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void Label(string text) { GUI.Draw(text); }
        public static bool Button(string text) { return GUI.Click(text); }
        public static string TextArea(string text) { GUI.Draw(text); return text; }
    }
}
