// Stand-in for Unity's rendering side (renderers, text meshes, sprites, textures, camera, screen, Resources), written from this game's calls.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Materials hold only a colour here; a Unity Material also has a shader, textures and other
    /// properties.
    /// </summary>
    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material = new Material();
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal override Component CloneComponent()
        {
            var c = (Renderer)base.CloneComponent();
            c.material = new Material { color = material.color };
            return c;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        // The sprite's pixels over its pixels per unit, times the world scale, centred on the position.
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Vector3 s = transform.lossyScale;
                // The box is always centred on the position here, ignoring the sprite's pivot and
                // any rotation, whereas Unity's bounds follow the pivot.
                return new Bounds(transform.position, new Vector3(sprite.rect.width / sprite.pixelsPerUnit * s.x, sprite.rect.height / sprite.pixelsPerUnit * s.y, 0));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                TextMesh mesh = GetComponent<TextMesh>();
                return mesh == null ? base.bounds : mesh.Measure();
            }
        }
    }

    public enum TextAnchor { UpperLeft }

    public class TextMesh : Component
    {
        public string text = "";
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public Color color = Color.white;
        public int fontSize = 13;
        public float characterSize = 1f;

        // A line is fontSize x characterSize / 10 units high, a full-width character as wide, a half-width one half;
        // the box lies right of and below the position (UpperLeft).
        internal Bounds Measure()
        {
            float line = fontSize * characterSize / 10f;
            string[] lines = (text ?? "").Split('\n');
            float w = lines.Max(l => l.Sum(ch => ch < 0x100 || (ch >= 0xFF61 && ch <= 0xFF9F) ? line / 2 : line));
            Vector3 s = transform.lossyScale;
            var size = new Vector3(w * s.x, lines.Length * line * s.y, 0);
            return new Bounds(transform.position + new Vector3(size.x / 2, -size.y / 2, 0), size);
        }
    }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        readonly Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        // There is no graphics device to upload the pixels to.
        public void Apply() { }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture.name };
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load<Object>(path); }

        // Prefabs that the host registered, path.txt as a TextAsset, path.png as a Texture2D or Sprite (width and height read from its header).
        public static T Load<T>(string path) where T : Object
        {
            if (path == null) return null;
            if (Engine.prefabs.TryGetValue(path, out GameObject prefab)) return prefab as T;
            string file = Path.Combine(Engine.ResourcesDir, path);
            string name = Path.GetFileName(path);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + ".txt"))
                return (T)(Object)new TextAsset { text = File.ReadAllText(file + ".txt"), name = name };
            if (!File.Exists(file + ".png")) return null;
            byte[] head = new byte[24];
            using (FileStream s = File.OpenRead(file + ".png")) s.ReadExactly(head, 0, 24);
            // Only the size is read from the PNG header, so the pixels keep their default value;
            // Unity loads the image itself.
            var texture = new Texture2D(BigEndian(head, 16), BigEndian(head, 20)) { name = name };
            if (typeof(T) == typeof(Sprite))
                return (T)(Object)Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.Tight);
            return texture as T;
        }

        static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>
        /// Returns the first camera found, whatever its tag, whereas Unity's main is the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(); } }

        // The camera shows the 1280x720 world area around its position inside its rect of the window.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x - 640 + (p.x - rect.x * Screen.width) / (rect.width * Screen.width) * 1280,
                               c.y - 360 + (p.y - rect.y * Screen.height) / (rect.height * Screen.height) * 720, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(rect.x * Screen.width + (p.x - c.x + 640) / 1280 * rect.width * Screen.width,
                               rect.y * Screen.height + (p.y - c.y + 360) / 720 * rect.height * Screen.height, p.z);
        }
    }
}
