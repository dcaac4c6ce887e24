// Stand-in for Unity's input, 2D physics, audio and saved preferences, written from this game's calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { UpArrow, DownArrow, RightArrow, LeftArrow, JoystickButton1 }
    public enum TouchPhase { Began, Moved }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static bool mouseDown, mouseUp;

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        // Host hooks: a key or the left button goes down or up in the next frame; axes and touches hold until set again.
        public static void PressKey(KeyCode key) { keysDown.Add(key); }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetTouches(params Touch[] held) { touches = held; }
        public static void MouseButton(bool down, Vector3 position)
        {
            mousePosition = position;
            if (down) mouseDown = true; else mouseUp = true;
        }

        internal static void EndFrame() { keysDown.Clear(); mouseDown = mouseUp = false; }
        internal static void ClearHeld() { axes.Clear(); touches = new Touch[0]; }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size, offset;

        // Sized from the object's renderer when it is added, as Unity does for sprites.
        internal override void OnAdded()
        {
            Renderer r = GetComponent<Renderer>();
            if (r == null) return;
            Vector3 s = transform.lossyScale;
            Bounds b = r.bounds;
            size = new Vector2(b.size.x / s.x, b.size.y / s.y);
            offset = new Vector2((b.center.x - transform.position.x) / s.x, (b.center.y - transform.position.y) / s.y);
        }

        internal bool Contains(Vector2 p)
        {
            Vector3 s = transform.lossyScale, c = transform.position;
            return System.Math.Abs(p.x - c.x - offset.x * s.x) <= System.Math.Abs(size.x * s.x) / 2
                && System.Math.Abs(p.y - c.y - offset.y * s.y) <= System.Math.Abs(size.y * s.y) / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        // The boxes of active objects that hold the point, nearest the camera (smallest z) first.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            return Object.FindObjectsOfType<BoxCollider2D>().Where(c => c.Contains(origin))
                .OrderBy(c => c.transform.position.z).Select(c => new RaycastHit2D { collider = c }).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return RaycastAll(origin, direction).FirstOrDefault();
        }
    }

    public class AudioClip : Object { }

    // No audio device: Play records the clip's name for the host to show.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() { Engine.Sounds.Add(clip == null ? "" : clip.name); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static string file;

        // Host hook: keeps the values in a file (none: in memory only).
        public static void Open(string path)
        {
            values.Clear();
            file = path;
            if (file != null && File.Exists(file))
                foreach (string[] kv in File.ReadAllLines(file).Select(l => l.Split('=')).Where(kv => kv.Length == 2))
                    values[kv[0]] = int.Parse(kv[1]);
        }

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out int v) ? v : defaultValue; }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            if (file != null) File.WriteAllLines(file, values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }
}
