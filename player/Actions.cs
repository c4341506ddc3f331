// The player actions file, one action a line ('#' starts a comment):
//   click NAME              pointer down, up and click on a button (or other handler) by GameObject name, through
//                           ExecuteEvents, so interactable and enabled are honoured
//   tap NAME|X,Y            a touch that begins and ends on the object's screen point (or X,Y)
//   press NAME|X,Y          a touch that begins and stays down;  release  ends it
//   hold NAME|X,Y SECONDS   press, keep it down for SECONDS, release
//   drag X1,Y1 X2,Y2 SECONDS   one finger from the first point to the second
//   pinch X,Y D1 D2 SECONDS    two fingers around X,Y whose distance goes from D1 to D2
//   wait SECONDS            run frames;  quit  stops (OnApplicationQuit to every active object)
//   pause, resume           the app sent to the background and brought back (OnApplicationFocus, OnApplicationPause)
// An object's screen point: a UI element's centre (its world corners are screen pixels), else
// Camera.main.WorldToScreenPoint of its position.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    public class Actions
    {
        readonly List<string> lines;
        Output output;
        Vector2? down;

        public Actions(IEnumerable<string> lines) { this.lines = new List<string>(lines); }

        public static Actions Load(string file) { return new Actions(File.ReadAllLines(file)); }

        public void Run(Output output)
        {
            this.output = output;
            foreach (var raw in lines)
            {
                string line = raw.Trim();
                int hash = line.IndexOf('#');
                if (hash >= 0) line = line.Substring(0, hash).Trim();
                if (line.Length == 0) continue;
                output?.Write("[action] " + line);
                try
                {
                    if (!Do(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))) break;
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    output?.Write("[action] cannot do '" + line + "': " + e.Message);
                }
                if (Engine.QuitRequested) break;
            }
        }

        bool Do(string[] a)
        {
            switch (a[0].ToLowerInvariant())
            {
                case "click": Click(string.Join(" ", a, 1, a.Length - 1)); break;
                case "tap": Touch(Point(a[1]), TouchPhase.Began); Frames(1); Touch(down.Value, TouchPhase.Ended); Frames(1); break;
                case "press": Touch(Point(a[1]), TouchPhase.Began); Frames(1); break;
                case "release": if (down.HasValue) { Touch(down.Value, TouchPhase.Ended); Frames(1); } break;
                case "hold":
                    Touch(Point(a[1]), TouchPhase.Began);
                    Wait(Number(a[2]));
                    Touch(down.Value, TouchPhase.Ended);
                    Frames(1);
                    break;
                case "drag": Drag(Point(a[1]), Point(a[2]), Number(a[3])); break;
                case "pinch": Pinch(Point(a[1]), Number(a[2]), Number(a[3]), Number(a[4])); break;
                case "wait": Wait(Number(a[1])); break;
                case "pause": Engine.Pause(true); break;
                case "resume": Engine.Pause(false); break;
                case "quit": Engine.Quit(); return false;
                default: throw new ArgumentException("unknown action " + a[0]);
            }
            return true;
        }

        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static void Frames(int n) { for (int i = 0; i < n && !Engine.QuitRequested; i++) Program.Step(current); }

        static Output current;

        void Wait(float seconds)
        {
            current = output;
            Program.Run(seconds, output);
            if (down.HasValue) Touch(down.Value, TouchPhase.Stationary);
        }

        /// <summary>The screen point of "X,Y" or of the active object of that name.</summary>
        public static Vector2 Point(string s)
        {
            var xy = s.Split(',');
            float x, y;
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                return new Vector2(x, y);
            var go = GameObject.Find(s);
            if (go == null) throw new ArgumentException("no active object named " + s);
            return ScreenPoint(go);
        }

        public static Vector2 ScreenPoint(GameObject go)
        {
            var rt = go.transform as RectTransform;
            if (rt != null)
            {
                var c = new Vector3[4];
                rt.GetWorldCorners(c);
                return (c[0] + c[2]) / 2;
            }
            var cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Vector2.zero;
        }

        void Touch(Vector2 p, TouchPhase phase, Vector2 delta = default(Vector2))
        {
            current = output;
            down = phase == TouchPhase.Ended || phase == TouchPhase.Canceled ? (Vector2?)null : p;
            Input.SetTouches(new Touch { fingerId = 0, position = p, rawPosition = p, deltaPosition = delta, phase = phase, tapCount = 1, deltaTime = Program.Frame });
        }

        void Drag(Vector2 from, Vector2 to, float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / Program.Frame));
            Touch(from, TouchPhase.Began);
            Frames(1);
            Vector2 last = from;
            for (int i = 1; i <= n; i++)
            {
                var p = Vector2.Lerp(from, to, (float)i / n);
                Touch(p, TouchPhase.Moved, p - last);
                last = p;
                Frames(1);
            }
            Touch(to, TouchPhase.Ended);
            Frames(1);
        }

        void Pinch(Vector2 centre, float d1, float d2, float seconds)
        {
            current = output;
            int n = Math.Max(1, (int)Math.Round(seconds / Program.Frame));
            for (int i = 0; i <= n + 1; i++)
            {
                float d = Mathf.Lerp(d1, d2, Mathf.Clamp01((float)(i - 1) / n)) / 2;
                var phase = i == 0 ? TouchPhase.Began : i == n + 1 ? TouchPhase.Ended : TouchPhase.Moved;
                var a = centre - new Vector2(d, 0);
                var b = centre + new Vector2(d, 0);
                Input.SetTouches(new Touch { fingerId = 0, position = a, rawPosition = a, phase = phase }, new Touch { fingerId = 1, position = b, rawPosition = b, phase = phase });
                Frames(1);
            }
            down = null;
        }

        /// <summary>Pointer down, up and click on the named object's handlers, the way a tap on it would arrive.</summary>
        void Click(string name)
        {
            current = output;
            var go = GameObject.Find(name);
            if (go == null) { output?.Write("[action] no active object named " + name); return; }
            // The click arrives inside the next frame, as the event system's input does (loads it asks for wait for the frame end).
            Action send = null;
            send = () => { Engine.BeforeUpdate -= send; Send(go, name); };
            Engine.BeforeUpdate += send;
            Frames(1);
        }

        void Send(GameObject go, string name)
        {
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = ScreenPoint(go), clickCount = 1, eligibleForClick = true };
            data.pressPosition = data.position;
            var pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            data.pointerPress = pressed ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (pressed != null) ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            var clicked = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
            if (pressed == null && clicked == null) output?.Write("[action] " + name + " handles no click");
        }
    }
}
