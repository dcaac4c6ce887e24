// Stand-in for Unity's object model (Object, GameObject, Component, MonoBehaviour, Transform), written from this game's calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static Object Instantiate(Object original) { return Clone(original, null); }
        /// <summary>
        /// The rotation is ignored in this stub; Unity gives the copy that rotation.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }

        // Copies the whole hierarchy; a field that points inside it points into the copy.
        static Object Clone(Object original, Vector3? position)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneTree(map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position ?? source.transform.position;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in map.Values.OfType<Component>())
                for (System.Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is Object o && map.TryGetValue(o, out Object n))
                            f.SetValue(c, n);
            Engine.Awaken(copy);
            return map[original];
        }

        public static void Destroy(Object o) { if (o) Engine.destroyQueue.Add(o); }
        /// <summary>
        /// Unity applies this only to root objects and warns for others; this stub marks the root
        /// of any object it is given.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { GameObject go = o as GameObject ?? ((Component)o).gameObject; go.transform.root.gameObject.kept = true; }
        public static Object[] FindObjectsOfType(System.Type type)
        {
            if (type == typeof(GameObject)) return Engine.Live().ToArray();
            return Engine.Live().SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true, asset, kept;
        internal SceneManagement.Scene scene;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Attach(new Transform());
            Engine.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.Awaken(this);
            else Engine.StopRoutines(this);
        }

        internal void Attach(Component c) { c.gameObject = this; components.Add(c); }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            c.OnAdded();
            Engine.Awaken(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (!c.destroyed && c is T t) return t;
            return default(T);
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        // Finds an active object by name; "A/B" is a path from an object A to its child B.
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            foreach (GameObject g in Engine.Live().Where(g => g.name == parts[0]))
            {
                Transform t = g.transform;
                for (int i = 1; t != null && i < parts.Length; i++) t = t.children.FirstOrDefault(c => c.name == parts[i] && c.gameObject.activeInHierarchy);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// A message that no script receives is dropped silently here, while Unity by default logs
        /// an error for it.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>()) Engine.Call(b, methodName);
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.angle = transform.angle;
            foreach (Component c in components.Skip(1).Where(c => !c.destroyed))
            {
                Component cc = c.CloneComponent();
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.children)
                child.gameObject.CloneTree(map).transform.SetParentLocal(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        /// <summary>
        /// Includes components on inactive children, which Unity's parameterless overload leaves
        /// out.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return GetComponents<T>(transform).ToArray();
        }
        static IEnumerable<T> GetComponents<T>(Transform t)
        {
            return t.gameObject.GetComponents<T>().Concat(t.children.SelectMany(GetComponents<T>));
        }
        internal virtual void OnAdded() { }
        internal virtual Component CloneComponent() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component { }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal int resumeFrame;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> routines = new List<Coroutine>();

        // Runs to the first yield at once; the rest runs in the frames, on game time.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine };
            if (Engine.Step(this, co)) routines.Add(co);
            return co;
        }

        internal override Component CloneComponent()
        {
            var c = (MonoBehaviour)base.CloneComponent();
            c.awoken = c.started = false;
            c.routines = new List<Coroutine>();
            return c;
        }
    }

    public class HideInInspector : System.Attribute { }

    public class Transform : Component
    {
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        internal float angle;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

        public Vector3 lossyScale { get { return parentTransform == null ? localScale : Mul(parentTransform.lossyScale, localScale); } }
        public Vector3 position
        {
            // Only scale is combined, never rotation; Unity also turns the local offset by the
            // parent's rotation.
            get { return parentTransform == null ? localPosition : parentTransform.position + Mul(parentTransform.lossyScale, localPosition); }
            set { localPosition = parentTransform == null ? value : Div(value - parentTransform.position, parentTransform.lossyScale); }
        }
        // Host hook: the angle that Rotate keeps, about Z.
        public Vector3 eulerAngles { get { return new Vector3(0, 0, angle); } }
        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        // Setting the parent keeps the world position and scale.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position, s = lossyScale;
                SetParentLocal(value);
                localScale = value == null ? s : Div(s, value.lossyScale);
                position = p;
            }
        }
        internal void SetParentLocal(Transform value)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = value;
            if (value != null) value.children.Add(this);
        }

        public void Translate(Vector3 v) { position += v; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        /// <summary>
        /// Only the Z angle is kept, summed modulo 360 (350 plus 20 gives 10); Unity rotates about
        /// all three axes.
        /// </summary>
        public void Rotate(Vector3 euler) { angle = (angle + euler.z) % 360; }
        public Transform FindChild(string childName) { return children.FirstOrDefault(c => c.name == childName); }
    }
}
