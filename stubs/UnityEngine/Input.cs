// Stand-in for UnityEngine's Input (the engine is not on this machine): keys and clicks the host presses for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319 }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static bool clickPressed, clickDown;

        // The world object under the host's mouse; stands in for a camera raycast (not in the engine).
        public static GameObject hoveredObject;

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetMouseButtonDown(int button) { return button == 0 && clickDown; }

        // The host presses a key / the left mouse button; it is down during the next frame (not in the engine).
        public static void PressKey(KeyCode key) { pressed.Add(key); }
        public static void PressMouseButton() { clickPressed = true; }

        internal static void BeginFrame()
        {
            down.UnionWith(pressed);
            pressed.Clear();
            clickDown = clickPressed;
            clickPressed = false;
        }

        internal static void EndFrame()
        {
            down.Clear();
            clickDown = false;
        }

        internal static void Reset()
        {
            EndFrame();
            pressed.Clear();
            clickPressed = false;
            hoveredObject = null;
        }
    }
}
