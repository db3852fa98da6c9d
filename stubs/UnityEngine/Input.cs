// Stand-in for UnityEngine's Input (the engine is not on this machine): keys and clicks the host presses for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319 }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static bool clickPressed, clickDown;

        static GameObject pointed;

        // The world object under the host's mouse; stands in for a camera raycast (not in the engine),
        // which hits an enabled collider around it first, as a room's box covers what stands in it.
        public static GameObject hoveredObject { get { return Hit(pointed); } set { pointed = value; } }

        static GameObject Hit(GameObject go)
        {
            for (Transform t = go == null ? null : go.transform.parent; t != null; t = t.parent)
                foreach (Collider2D collider in t.GetComponents<Collider2D>())
                    if (collider.enabled)
                        return t.gameObject;
            return go;
        }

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
