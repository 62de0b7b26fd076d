// Stand-in for UnityEngine.Input: touches, mouse position and keys as the host delivers them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static Touch[] s_Touches = new Touch[0];
        static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void PressKey(KeyCode key) { s_Pending.Add(key); }

        public static void SetTouches(params Touch[] touches)
        {
            s_Touches = touches ?? new Touch[0];
            if (s_Touches.Length > 0) mousePosition = new Vector3(s_Touches[0].position.x, s_Touches[0].position.y, 0f);
        }

        public static void ClearTouches() { s_Touches = new Touch[0]; }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Down.UnionWith(s_Pending);
            s_Pending.Clear();
        }

        internal static void EndFrame()
        {
            s_Up.Clear();
            s_Up.UnionWith(s_Down);
            s_Down.Clear();
        }

        internal static void ResetState()
        {
            s_Touches = new Touch[0];
            s_Pending.Clear();
            s_Down.Clear();
            s_Up.Clear();
            mousePosition = Vector3.zero;
        }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        /// <summary>
        /// A key from PressKey counts as held only for the one frame after the next BeginFrame, so
        /// GetKey equals GetKeyDown here, unlike Unity, where GetKey stays true while the key is
        /// held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool anyKey { get { return s_Down.Count > 0 || s_Touches.Length > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0 || TouchIn(TouchPhase.Began); } }

        static bool TouchIn(TouchPhase phase)
        {
            foreach (var t in s_Touches) if (t.phase == phase) return true;
            return false;
        }

        /// <summary>
        /// Button 0 follows touches even when simulateMouseWithTouches is false, unlike Unity,
        /// which simulates the mouse from touches only while that flag is set.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            if (button == 0 && s_Touches.Length > 0) return true;
            return s_Down.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            if (button == 0 && TouchIn(TouchPhase.Began)) return true;
            return s_Down.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            if (button == 0 && (TouchIn(TouchPhase.Ended) || TouchIn(TouchPhase.Canceled))) return true;
            return s_Up.Contains(KeyCode.Mouse0 + button);
        }

        /// <summary>
        /// Always 0 for any name, unlike Unity, which reads the configured axis and throws for one
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
    }
}
