// Stand-in for UnityEngine.Input and Touch. Nothing is pressed unless fed: the start program or tests call
// Input.SetTouches; the player loop works out the Down/Up edges per frame.
// Touches stay until changed: after each frame Began/Moved become Stationary, Ended/Canceled ones are removed.
// As on a phone, the first touch also drives the mouse (button 0 and mousePosition).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Touch here has no pressure, radius, altitude, azimuth or type members, unlike Unity's Touch,
    /// so code that reads them cannot build against this stub.
    /// </summary>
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

    public static class Input
    {
        static readonly bool[] s_Held = new bool[3], s_Prev = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
        static Vector3 s_MousePos;
        static Touch[] s_Touches = new Touch[0];
        static readonly HashSet<string> s_Keys = new HashSet<string>();

        public static bool simulateMouseWithTouches { get; set; } = true;

        // ---- feeding
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches = touches ?? new Touch[0];
            if (simulateMouseWithTouches && s_Touches.Length > 0)
            {
                var t = s_Touches[0];
                s_MousePos = t.position;
                s_Held[0] = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
            }
        }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++) { s_Down[i] = s_Held[i] && !s_Prev[i]; s_Up[i] = !s_Held[i] && s_Prev[i]; s_Prev[i] = s_Held[i]; }
        }

        internal static void EndFrame()
        {
            var next = new List<Touch>();
            foreach (var t in s_Touches)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                var n = t; n.phase = TouchPhase.Stationary; n.deltaPosition = Vector2.zero;
                next.Add(n);
            }
            if (s_Touches.Length > 0) s_Touches = next.ToArray();
        }

        internal static void Reset()
        {
            for (int i = 0; i < 3; i++) s_Held[i] = s_Prev[i] = s_Down[i] = s_Up[i] = false;
            s_MousePos = Vector3.zero; s_Touches = new Touch[0];
            s_Keys.Clear();
            simulateMouseWithTouches = true;
        }

        // ---- reading
        public static Vector3 mousePosition => s_MousePos;
        public static bool GetMouseButton(int button) => s_Held[button];
        public static bool GetMouseButtonDown(int button) => s_Down[button];
        public static bool GetMouseButtonUp(int button) => s_Up[button];
        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Touch GetTouch(int index) => s_Touches[index];
        /// <summary>
        /// A name that is not in the set gives false here, unlike Unity, which throws an
        /// ArgumentException for a key name it does not know.
        /// </summary>
        public static bool GetKey(string name) => s_Keys.Contains(name);
    }
}
