// Stand-in for part of the Unity engine, written for this project so its scripts run on Mono:
// Input (what the player feeds through Engine for one frame), KeyCode, Cursor and the copy buffer.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static readonly HashSet<int> mouse = new HashSet<int>();
        internal static float scroll;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouse.Contains(button);
        /// <summary>"Mouse ScrollWheel" gives what Engine.Scroll fed; other axes are 0.</summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0f;
        public static Vector3 mousePosition => Engine.MousePosition;

        internal static void Clear()
        {
            held.Clear();
            down.Clear();
            mouse.Clear();
            scroll = 0;
        }
    }

    public enum KeyCode
    {
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl,
    }

    public enum CursorMode { Auto }
    public enum CursorLockMode { None, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
        /// <summary>Remembers the texture for the player (Engine.CursorTexture).</summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Engine.CursorTexture = texture;
    }

    public static class GUIUtility
    {
        /// <summary>The system clipboard; here a string kept in memory.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}
