// Stand-in for UnityEngine: Object, GameObject, Component, Behaviour, MonoBehaviour and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; }
        public int GetInstanceID() => id;
        public override bool Equals(object o) => o is Object x && x == this;
        public override int GetHashCode() => id;

        static bool dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => a is null || b is null ? dead(a) && dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !dead(o);

        internal Object copy()
        {
            var o = (Object)MemberwiseClone();
            o.id = ++nextId;
            return o;
        }

        public static void Destroy(Object obj)
        {
            // Unity refuses to destroy a Transform and logs an error, while here a Transform
            // passed in is queued and later removed from its object like any other component.
            if (obj) EngineHost.doomed.Add(obj);
        }

        public static T Instantiate<T>(T original, Transform parent = null, bool worldPositionStays = false) where T : Object => clone(original, parent, worldPositionStays, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object => clone(original, parent, false, position, rotation);

        static T clone<T>(T original, Transform parent, bool stays, Vector3? pos, Quaternion rot) where T : Object
        {
            var src = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var g = cloneTree(src, map);
            foreach (var o in map.Values)
                if (o is Component c && c is not Transform)
                    remap(c, map);
            g.name = src.name + "(Clone)";
            // placed before it wakes: at the original's world place, relative to the parent unless it stays
            Transform t = g.transform, st = src.transform;
            Vector3 p0 = st.position;
            Quaternion r0 = st.rotation;
            if (pos != null) (p0, r0, stays) = (pos.Value, rot, true);
            t.p = parent;
            parent?.ch.Add(t);
            if (stays) t.set(p0, r0);
            else (t.localPosition, t.localRotation) = (p0, r0);
            EngineHost.wake(g.tree(true));
            return (T)map[original];
        }

        static GameObject cloneTree(GameObject s, Dictionary<Object, Object> map)
        {
            var g = (GameObject)s.copy();
            map[s] = g;
            g.comps = new List<Component>();
            EngineHost.all.Add(g);
            foreach (var c in s.comps)
            {
                // MemberwiseClone copies every field, private and non-serialized ones included,
                // while Unity's Instantiate carries over only serialized fields and leaves the
                // others at their initial values.
                var k = (Component)c.copy();
                k.go = g;
                k.awoken = k.enabledCalled = k.started = false;
                g.comps.Add(k);
                map[c] = k;
            }
            var t = g.t = (Transform)map[s.t];
            t.ch = new List<Transform>();
            foreach (var ch in s.t.ch)
            {
                var cg = cloneTree(ch.gameObject, map);
                cg.t.p = t;
                t.ch.Add(cg.t);
            }
            return g;
        }

        static object mapped(object v, Dictionary<Object, Object> map) => v is Object o && map.TryGetValue(o, out var n) ? n : v;

        // points references into the source hierarchy at their clones; arrays and lists are copied
        static void remap(Component c, Dictionary<Object, Object> map)
        {
            foreach (var f in fields(c.GetType()))
            {
                if (f.FieldType.IsValueType) continue;
                object v = f.GetValue(c);
                if (v is Array a)
                {
                    a = (Array)a.Clone();
                    for (int i = 0; i < a.Length; ++i) a.SetValue(mapped(a.GetValue(i), map), i);
                    v = a;
                }
                else if (v is IList l)
                {
                    l = (IList)Activator.CreateInstance(v.GetType(), v);
                    for (int i = 0; i < l.Count; ++i) l[i] = mapped(l[i], map);
                    v = l;
                }
                else v = mapped(v, map);
                f.SetValue(c, v);
            }
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] fields(Type t)
        {
            if (!fieldCache.TryGetValue(t, out var r))
            {
                var l = new List<FieldInfo>();
                for (var x = t; x != typeof(Component); x = x.BaseType)
                    l.AddRange(x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                fieldCache[t] = r = l.ToArray();
            }
            return r;
        }

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() =>
            EngineHost.all.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.comps).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal Transform t;
        bool active = true;
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            t = new Transform { go = this };
            comps.Add(t);
            EngineHost.all.Add(this);
        }

        public Transform transform => t;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (t.p == null || t.p.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            EngineHost.wake(tree(true));
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!comps.Any(r.type.IsInstanceOfType)) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type);
            c.go = this;
            comps.Add(c);
            // as Unity's serializer leaves them: serialized arrays, lists and strings are never null
            if (c is MonoBehaviour)
                foreach (var f in fields(type))
                {
                    Type ft = f.FieldType;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && f.GetValue(c) == null)
                    {
                        if (ft == typeof(string)) f.SetValue(c, "");
                        else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    }
                }
            EngineHost.wake(new[] { c });
            return c;
        }

        // depth-first, creation order; inactive objects below this one are skipped unless asked for
        internal IEnumerable<Component> tree(bool inactive) =>
            inactive || active ? comps.Concat(t.ch.SelectMany(c => c.gameObject.tree(inactive))) : Enumerable.Empty<Component>();

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => tree(includeInactive).OfType<T>().ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledCalled, started;

        public GameObject gameObject => go;
        public Transform transform => go.t;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        /// <summary>
        /// The walk up the parents takes inactive objects too, while Unity's GetComponentInParent
        /// skips components on inactive GameObjects unless includeInactive is passed.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var x = transform; x != null; x = x.p)
                if (x.GetComponent<T>() is T r) return r;
            return default;
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                EngineHost.wake(new[] { this });
            }
        }
    }

    public class MonoBehaviour : Behaviour { }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}
