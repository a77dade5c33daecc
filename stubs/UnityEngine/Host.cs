/*
 * Stand-in for the Unity engine's player loop (not the Unity engine; see README): the scene's root
 * objects, the simulated frame clock, and the messages Awake, OnEnable, OnDisable, Start and Update
 * with coroutines, tweens and end-of-frame destruction. The player in stubs/Player drives it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Host
    {
        internal const float DefaultDeltaTime = 1 / 30f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static float clock;
        internal static string clipboard;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>Makes the prefab-like tree a root of the scene, waking what is active in it.</summary>
        internal static void Load(GameObject root)
        {
            root.inScene = true;
            roots.Add(root);
            Refresh(root);
        }

        /// <summary>Runs one frame: Start, Update, coroutines, tweens, then pending destruction.</summary>
        internal static void Frame()
        {
            clock += Time.deltaTime;
            List<MonoBehaviour> behaviours = LiveBehaviours();
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.enabledState && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours)
                if (b.enabledState) Send(b, "Update");
            foreach (MonoBehaviour b in behaviours)
            {
                foreach (Routine r in b.routines.ToArray())
                    if (b.enabledState && r.resumeAt <= clock && b.routines.Contains(r)) Step(b, r);
            }
            DG.Tweening.Tweens.Update(Time.deltaTime);
            Object[] doomed = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in doomed) DestroyNow(o);
        }

        internal static void Step(MonoBehaviour owner, Routine r)
        {
            try
            {
                if (!r.body.MoveNext())
                {
                    owner.routines.Remove(r);
                    return;
                }
            }
            catch (Exception e)
            {
                owner.routines.Remove(r);
                LogException(e);
                return;
            }
            var wait = r.body.Current as WaitForSeconds;
            // Anything yielded other than WaitForSeconds resumes on the next frame here, while
            // Unity waits for a yielded Coroutine to finish.
            r.resumeAt = clock + (wait != null ? wait.seconds : 0.0001f);
        }

        /// <summary>Calls a message method of the script, logging what it throws as Unity does.</summary>
        internal static void Send(MonoBehaviour target, string message)
        {
            Type type = target.GetType();
            string key = type.FullName + "." + message;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            if (method == null) return;
            try
            {
                // The return value is dropped, so a message method written as an IEnumerator never
                // runs its body here, while Unity runs a Start that returns IEnumerator as a
                // coroutine.
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        internal static void LogException(Exception e)
        {
            Console.WriteLine(e.GetType().FullName + ": " + e.Message);
            Console.WriteLine(e.StackTrace);
        }

        /// <summary>Brings every behaviour under the object in line with whether it is live.</summary>
        internal static void Refresh(GameObject go)
        {
            var objects = new List<GameObject>();
            Collect(go, objects, false);
            foreach (GameObject o in objects)
            {
                foreach (Component c in o.components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b != null) b.Sync();
                }
            }
        }

        static void Collect(GameObject go, List<GameObject> into, bool activeOnly)
        {
            if (activeOnly && !go.activeSelfValue) return;
            into.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
                Collect(child.gameObject, into, activeOnly);
        }

        internal static List<GameObject> ActiveObjects()
        {
            var objects = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
                Collect(root, objects, true);
            return objects;
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in ActiveObjects())
            {
                foreach (Component c in go.components)
                {
                    var b = c as MonoBehaviour;
                    if (b != null && b.enabledState) behaviours.Add(b);
                }
            }
            return behaviours;
        }

        internal static void Reparent(Transform t, Transform newParent)
        {
            if (ReferenceEquals(t.parentValue, newParent)) return;
            GameObject go = t.gameObject;
            bool scene = go.Root.inScene;
            if (t.parentValue != null) t.parentValue.children.Remove(t);
            else roots.Remove(go);
            t.parentValue = newParent;
            if (newParent != null)
            {
                newParent.children.Add(t);
            }
            else
            {
                go.inScene = scene;
                if (scene) roots.Add(go);
            }
            Refresh(go);
        }

        /// <summary>Removes the object, or the object and its children, at once.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            var component = obj as Component;
            if (component != null && !(component is Transform))
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                var b = component as MonoBehaviour;
                // Only OnDisable reaches the script here, whereas Unity also sends OnDestroy to a
                // destroyed behaviour.
                if (b != null) b.Sync();
                return;
            }
            GameObject go = component != null ? component.gameObject : obj as GameObject;
            if (go == null)
            {
                // An asset such as a texture or a sprite: it only stops existing.
                obj.destroyed = true;
                return;
            }
            var objects = new List<GameObject>();
            Collect(go, objects, false);
            Transform parent = go.transform.parentValue;
            if (parent != null) parent.children.Remove(go.transform);
            else roots.Remove(go);
            foreach (GameObject o in objects)
            {
                o.destroyed = true;
                foreach (Component c in o.components) c.destroyed = true;
            }
            Refresh(go);
            go.transform.parentValue = null;
        }

        /// <summary>Clears the scene and the engine's state, for a new start in the same process.</summary>
        internal static void Reset()
        {
            roots.Clear();
            destroyQueue.Clear();
            DG.Tweening.Tweens.active.Clear();
            clock = 0;
            clipboard = null;
            Application.targetFrameRate = -1;
            NativeGallery.pickedPath = null;
            ApplicationChrome.navigationBarState = ApplicationChrome.statusBarState = ApplicationChrome.States.Visible;
            ApplicationChrome.navigationBarColor = ApplicationChrome.statusBarColor = 0;
        }
    }
}
