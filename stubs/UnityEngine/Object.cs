// Stand-in for Unity's object model (Object, GameObject, Component, MonoBehaviour, coroutines),
// written from what the project's scripts call so that they build and run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        static readonly List<GameObject> _toDestroy = new List<GameObject>();

        public virtual string name { get; set; }

        internal virtual bool alive => !destroyed;

        // Unity's ==: a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a.alive, bNull = b is null || !b.alive;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj)
        {
            // Only GameObjects are queued here, so passing a Component does nothing in this stub,
            // whereas Unity removes that component from its GameObject.
            if (obj is GameObject g) _toDestroy.Add(g);
        }

        internal static void FlushDestroyed()
        {
            var list = _toDestroy.ToArray();
            _toDestroy.Clear();
            foreach (var g in list) g.DestroyNow();
        }

        /// <summary>
        /// An empty body in this stub; Unity keeps the target alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // Active objects only, as in Unity.
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        /// <summary>
        /// The search runs over components only, so in this stub a GameObject type argument to
        /// either find method yields nothing, whereas Unity returns the active GameObjects.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = Clone(original, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone.Woken();
        }

        public static GameObject Instantiate(GameObject original, Transform parent) => Clone(original, parent).Woken();

        // Copies the hierarchy silently, then points references inside it at the copies.
        static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var clone = Copy(original, parent, map);
            clone.name = original.name + "(Clone)";
            // Every instance field of each copied component is carried over, private unserialized
            // ones too, whereas Unity's Instantiate copies only serialized fields and leaves the
            // rest at their initial values.
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    foreach (var f in Fields(c.GetType()))
                        f.SetValue(pair.Value, Remap(f.GetValue(c), map));
            return clone;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(original.name) { tag = original.tag };
            g.activeSelf = original.activeSelf;
            map[original] = g;
            map[original.transform] = g.transform;
            g.transform.SetParent(parent, false);
            g.transform.localPosition = original.transform.localPosition;
            g.transform.localRotation = original.transform.localRotation;
            g.transform.localScale = original.transform.localScale;
            foreach (var c in original.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = g;
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in original.transform.children.ToArray()) Copy(child.gameObject, g.transform, map);
            return g;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // The fields a component's own classes declare, private ones too.
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            all.Add(this);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name) => FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;

        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            // Unity's serializer never leaves a serialized list or array null.
            foreach (var f in Fields(typeof(T)))
                if (f.GetValue(c) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (typeof(IList).IsAssignableFrom(f.FieldType)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            components.Add(c);
            if (activeInHierarchy && c is MonoBehaviour b) b.Wake();
            return c;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Changed(!was);
        }

        internal GameObject Woken()
        {
            if (activeInHierarchy) Changed(true);
            return this;
        }

        // Awake and OnEnable, or OnDisable, down the part of the hierarchy whose state changed.
        void Changed(bool active)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
            {
                if (active) b.Wake();
                else
                {
                    b.StopAllCoroutines();
                    b.Call("OnDisable");
                }
            }
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.Changed(active);
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray()) b.Call(methodName, value);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Changed(false);
            transform.SetParent(null, false);
            Forget();
        }

        void Forget()
        {
            destroyed = true;
            all.Remove(this);
            foreach (var child in transform.children) child.gameObject.Forget();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool alive => !gameObject.destroyed;

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
    }

    public class MonoBehaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        bool _awoken;
        internal bool started;

        public static void print(object message) => Debug.Log(message);

        internal void Wake()
        {
            if (!_awoken)
            {
                _awoken = true;
                Call("Awake");
            }
            Call("OnEnable");
        }

        // Calls a message method by name, private ones too; an exception is printed and play goes on.
        internal void Call(string method, params object[] args)
        {
            var key = (GetType(), method);
            if (!_methods.TryGetValue(key, out var info))
                _methods[key] = info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info == null) return;
            try
            {
                info.Invoke(this, info.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        // Runs to the first yield at once; a routine that ends without yielding gives null.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            if (!c.Step()) return null;
            Coroutine.running.Add(c);
            return c;
        }

        public void StopAllCoroutines() => Coroutine.running.RemoveAll(c => c.owner == this);
    }

    public sealed class Coroutine
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        float _until;
        int _frame;

        internal bool Step()
        {
            try
            {
                if (!routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            _frame = Time.frameCount;
            if (routine.Current is WaitForSeconds w) _until = Time.time + w.seconds;
            return true;
        }

        bool ready => Time.frameCount > _frame && routine.Current switch
        {
            WaitForSeconds _ => Time.time >= _until,
            WaitUntil u => u.predicate(),
            _ => true
        };

        // Once a frame, after Update.
        internal static void Resume()
        {
            foreach (var c in running.ToArray())
                if (running.Contains(c) && c.ready && !c.Step()) running.Remove(c);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime;
        public static float time;
        public static int frameCount;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            // Unity closes a built player after quitting; this stub only sends the messages and
            // raises the event, and play goes on.
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>()) b.Call("OnApplicationQuit");
            quitting?.Invoke();
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
