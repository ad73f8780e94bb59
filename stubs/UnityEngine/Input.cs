// Plain stand-in for the Unity engine (Input, KeyCode), not the engine: the mouse and keys hold what the host
// (or a test) sets. A press or release counts as "down" or "up" for the frame after it is set, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static int changedFrame = -1;

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>For the host: presses or releases a key (mouse buttons are Mouse0..Mouse2); it is down or up
        /// during the next frame that runs.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (changedFrame != Time.frameCount + 1) { down.Clear(); up.Clear(); }
            changedFrame = Time.frameCount + 1;
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }
        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); changedFrame = -1; mousePosition = Vector3.zero; }

        public static bool GetKeyDown(KeyCode key) => changedFrame == Time.frameCount && down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => changedFrame == Time.frameCount && up.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
    }
}
