// Stand-in for the Unity 4 engine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform). Only the members that the game's scripts call; no rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static void Destroy(Object obj)
        {
            if (obj) Engine.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component).gameObject;
            go.kept = true;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = (GameObject)original;
            bool building = Engine.building;
            Engine.building = true;
            // Only a GameObject can be copied, and the rotation is ignored. Unity also accepts a
            // component, cloning its object, and applies the rotation.
            GameObject copy = source.CloneTree(null, source.transform.position, position);
            copy.name = source.name + "(Clone)";
            Engine.building = building;
            if (!building) Engine.WakeTree(copy);
            return copy;
        }

        // As in Unity, a destroyed object compares equal to null and converts to false.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object o) { return ReferenceEquals(this, o); }

        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool kept;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            foreach (Type t in components) Attach((Component)Activator.CreateInstance(t));
            Engine.objects.Add(this);
            if (!Engine.building) Engine.WakeTree(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            if (value && !Engine.building) Engine.WakeTree(this);
        }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public static GameObject Find(string name)
        {
            // Matches the exact name only; Unity's GameObject.Find also accepts a path with
            // slashes.
            return Engine.objects.Find(g => g.name == name && g.activeInHierarchy);
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components) if (c is T) return (T)c;
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            if (activeInHierarchy) Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found) where T : Component
        {
            if (!active) return;
            foreach (Component c in components) if (c is T) found.Add((T)c);
            foreach (Transform child in transform) child.gameObject.Collect(found);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        public Component AddComponent(string className)
        {
            // Only UnityEngine types are found. Unity 4 also resolves the game's own script names
            // here; in this stub such a name gives a null type and an exception.
            return Add((Component)Activator.CreateInstance(Type.GetType("UnityEngine." + className)));
        }

        Component Add(Component c)
        {
            Attach(c);
            if (!Engine.building && activeInHierarchy) Engine.Wake(c);
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        // Copies this object, its components (field values copied) and its children.
        internal GameObject CloneTree(Transform parent, Vector3 from, Vector3 to)
        {
            GameObject copy = new GameObject(name);
            copy.active = active;
            copy.transform.parent = parent;
            copy.transform.position = transform.position - from + to;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                Component clone = c.Copy();
                copy.Attach(clone);
            }
            foreach (Transform child in transform) child.gameObject.CloneTree(copy.transform, from, to);
            return copy;
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            foreach (Transform child in transform) child.gameObject.MarkDestroyed();
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public AudioSource audio { get { return gameObject.audio; } }
        public Renderer renderer { get { return gameObject.renderer; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }

        internal Component Copy()
        {
            // A shallow copy of every field, with references still pointing at the original's
            // objects. Unity copies only serialized fields and remaps references within the cloned
            // hierarchy.
            Component c = (Component)MemberwiseClone();
            c.awoken = false;
            c.started = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.StartRoutine(this, routine);
            return new Coroutine();
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// A plain world position: moving a parent does not move its children here, as it does in
        /// Unity.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
            }
        }

        // foreach over a Transform yields its children.
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
