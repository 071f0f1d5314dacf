// Stand-in for the engine's Time and Input (UnityEngine): the host sets the frame time and presses
// buttons, keys and mouse buttons (Host.cs); edges last for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<string> held = new HashSet<string>();
        internal static readonly HashSet<string> down = new HashSet<string>();
        internal static readonly HashSet<string> up = new HashSet<string>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetButtonDown(string buttonName) => down.Contains("button:" + buttonName);
        public static bool GetKey(string name) => held.Contains("key:" + name);
        public static bool GetMouseButtonDown(int button) => down.Contains("mouse:" + button);
        public static bool GetMouseButtonUp(int button) => up.Contains("mouse:" + button);

        internal static void Press(string input)
        {
            if (held.Add(input)) down.Add(input);
        }

        internal static void Release(string input)
        {
            if (held.Remove(input)) up.Add(input);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }
    }
}
