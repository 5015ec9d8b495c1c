// Stand-in for UnityEngine.Input: pointer, touches and keys as the host (Engine) sets them, updated once a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319
    }

    public static class Input
    {
        // raw state from the host
        internal static Vector2 pointerPos;
        internal static bool pointerDown;
        static Vector2[] explicitTouches;
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        // this frame
        static bool held, down, up;
        static Vector2 mouse;
        static Touch[] cur = new Touch[0];
        static Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2>();
        static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        internal static void SetPointer(Vector2 p, bool pressed) { pointerPos = p; pointerDown = pressed; explicitTouches = null; }
        internal static void SetTouches(Vector2[] t) { explicitTouches = t ?? new Vector2[0]; }
        internal static void PressKey(KeyCode k) { pendingKeys.Add(k); }

        internal static void Advance()
        {
            var now = new Dictionary<int, Vector2>();
            if (explicitTouches != null) for (int i = 0; i < explicitTouches.Length; i++) now[i] = explicitTouches[i];
            else if (pointerDown) now[0] = pointerPos;
            var list = new List<Touch>();
            foreach (var f in now)
            {
                bool had = fingers.TryGetValue(f.Key, out var old);
                var d = had ? f.Value - old : Vector2.zero;
                list.Add(new Touch { fingerId = f.Key, position = f.Value,
                    phase = !had ? TouchPhase.Began : d != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary });
            }
            foreach (var f in fingers) if (!now.ContainsKey(f.Key))
                list.Add(new Touch { fingerId = f.Key, position = f.Value, phase = TouchPhase.Ended });
            cur = list.OrderBy(t => t.fingerId).ToArray();
            fingers = now;
            bool pressed = now.Count > 0;
            down = pressed && !held; up = !pressed && held; held = pressed;
            if (explicitTouches != null) { if (now.Count > 0) mouse = now.OrderBy(p => p.Key).First().Value; }
            else mouse = pointerPos;
            keysDown = new HashSet<KeyCode>(pendingKeys);
            pendingKeys.Clear();
        }
        internal static void Clear()
        {
            pointerPos = mouse = Vector2.zero; pointerDown = held = down = up = false; explicitTouches = null;
            cur = new Touch[0]; fingers.Clear(); pendingKeys.Clear(); keysDown.Clear();
        }

        public static Vector3 mousePosition { get { return mouse; } }
        /// <summary>
        /// In this stub these three mouse methods answer only for button 0, so buttons 1 and 2
        /// always give false. Unity tracks the right and middle buttons as well.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool multiTouchEnabled { get; set; } = true;
        // The pointer counts as touch 0 while pressed (a phone); an Ended touch shows for the frame it lifts.
        public static int touchCount { get { return multiTouchEnabled ? cur.Length : Math.Min(1, cur.Length); } }
        public static Touch[] touches { get { return cur.Take(touchCount).ToArray(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount) throw new ArgumentException("Index out of bounds.");
            return cur[index];
        }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }
}
