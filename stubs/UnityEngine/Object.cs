/*
 * Stand-in for Unity's object model (not the Unity engine; see README): Object, GameObject,
 * Component, Transform, RectTransform and MonoBehaviour. Objects form a tree of children with
 * components; activation, Instantiate and Destroy behave as the scripts of src/ expect of Unity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return (other == null || other is Object) && this == other as Object; }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Copies the object's whole GameObject tree into the scene, live at once.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Cloner.CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.inScene = true;
            Host.roots.Add(copy);
            Host.Refresh(copy);
            return (T)map[original];
        }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj) { Host.destroyQueue.Add(obj); }

        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        // Set on roots that belong to the scene; prefabs kept aside are roots without it.
        internal bool inScene;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            Attach(transform);
        }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get { return activeSelfValue && (transform.parentValue == null || transform.parentValue.gameObject.activeInHierarchy); }
        }

        internal bool live { get { return !destroyed && Root.inScene && activeInHierarchy; } }

        internal GameObject Root
        {
            get
            {
                Transform t = transform;
                while (t.parentValue != null) t = t.parentValue;
                return t.gameObject;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Host.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            Host.Refresh(this);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        /// <summary>The active objects of the scene that carry the tag.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // Any tag string works here and gives an empty array when nothing carries it, unlike
            // Unity, which throws for a tag not defined in the project.
            var found = new List<GameObject>();
            foreach (GameObject go in Host.ActiveObjects())
                if (go.tag == tag) found.Add(go);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>Moving an object keeps its local position and scale.</summary>
        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value); }
        }

        /// <summary>
        /// By default, Unity's SetParent and parent setter keep the world position, changing local
        /// position and scale to do so. Here the local values never change, which differs whenever
        /// the new parent has another position or scale.
        /// </summary>
        public void SetParent(Transform newParent) { Host.Reparent(this, newParent); }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
                throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            return children[index];
        }

        public void SetSiblingIndex(int index)
        {
            if (parentValue == null) return;
            List<Transform> siblings = parentValue.children;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }
    }

    /// <summary>Every object's transform; the anchored position is the local x and y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            // Unity measures anchoredPosition from the anchor reference point, so it matches the
            // local position only when the anchors sit at the parent's pivot. Here the two are
            // always the same.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, enabledState, started;
        internal readonly List<Routine> routines = new List<Routine>();

        public static void print(object message) { Debug.Log(message); }

        /// <summary>Runs the routine to its first yield now, then resumes it every frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // This returns nothing, unlike Unity's StartCoroutine, which returns a Coroutine
            // handle.
            var r = new Routine { body = routine };
            routines.Add(r);
            Host.Step(this, r);
        }

        public void StopAllCoroutines() { routines.Clear(); }

        /// <summary>Calls Awake once and OnEnable at each activation; OnDisable when no longer live.</summary>
        internal void Sync()
        {
            bool live = gameObject.live && !destroyed;
            if (live && !enabledState)
            {
                enabledState = true;
                if (!awoken)
                {
                    awoken = true;
                    Host.Send(this, "Awake");
                }
                Host.Send(this, "OnEnable");
            }
            else if (!live && enabledState)
            {
                enabledState = false;
                routines.Clear();
                Host.Send(this, "OnDisable");
            }
        }
    }

    internal class Routine
    {
        internal IEnumerator body;
        internal float resumeAt;
    }

    /// <summary>Unity's serialization, as Instantiate uses it: public and [SerializeField] fields.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class SerializeField : Attribute { }

    internal static class Cloner
    {
        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = CloneShell(source, map);
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            }
            return copy;
        }

        static GameObject CloneShell(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { activeSelfValue = source.activeSelfValue, tag = source.tag };
            var from = (RectTransform)source.transform;
            var to = (RectTransform)copy.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            map[source] = copy;
            map[from] = to;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var made = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(made);
                map[c] = made;
            }
            foreach (Transform child in from.children)
            {
                GameObject childCopy = CloneShell(child.gameObject, map);
                childCopy.transform.parentValue = to;
                to.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialized(f)) f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        // Listeners added at run time, delegates, dictionaries and readonly fields are not copied.
        static bool Serialized(FieldInfo f)
        {
            Type type = f.FieldType;
            // UnityEvent fields are left as the new component made them. Unity instead copies an
            // event's persistent listeners, those set in the inspector, and drops only the ones
            // added at run time.
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly
                && !typeof(Delegate).IsAssignableFrom(type) && !typeof(Events.UnityEventBase).IsAssignableFrom(type)
                && (!type.IsGenericType || type.GetGenericTypeDefinition() == typeof(List<>));
        }

        // References inside the copied tree point at the copies; arrays are copied.
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            Object mapped;
            if (!ReferenceEquals(obj, null) && map.TryGetValue(obj, out mapped)) return mapped;
            Array array = value as Array;
            if (array == null) return value;
            Array copy = (Array)array.Clone();
            for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
            return copy;
        }
    }
}
