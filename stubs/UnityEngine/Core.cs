// Stand-in for the Unity engine: objects, game objects, components and transforms, plain enough
// to let the game's scripts run outside the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            obj.destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();

        /// <summary>Clones an object with its children and components; fields that point into the
        /// original point into the clone.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var root = original is Component oc ? oc.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            var clone = root.CloneTree(null, map);
            clone.name = root.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                CopyFields(pair.Key, pair.Value, map);
            Engine.Awaken(clone);
            return (T)map[original];
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            var engineType = from.GetType().Assembly == typeof(Object).Assembly;
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var serialized = engineType ? !f.IsInitOnly : f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (!serialized) continue;
                    var value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) value = mapped;
                    f.SetValue(to, value);
                }
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _active = true;
        internal bool template;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Attach(new Transform());
            Engine.Objects.Add(this);
        }

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;
        public bool activeSelf => _active;

        public bool activeInHierarchy =>
            _active && !destroyed && !template && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            _active = value;
            if (value) Engine.Awaken(this);
        }

        private void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t)
            {
                var old = transform;
                if (old != null)
                {
                    t.CopyFrom(old);
                    components.Remove(old);
                    var p = old.parent;
                    old.SetParent(null, false);
                    t.SetParent(p, false);
                    foreach (var child in old.children.ToList()) child.SetParent(t, false);
                }
                transform = t;
                components.Insert(0, t);
                return;
            }
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.name = name;
            Attach(c);
            if (c is MonoBehaviour) Engine.Awaken(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() =>
            new[] { this }.Concat(transform.Descendants().Select(t => t.gameObject)).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal void RemoveComponent(Component c)
        {
            Engine.Send(c, "OnDestroy");
            components.Remove(c);
        }

        internal void DestroyTree()
        {
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyTree();
            foreach (var c in components.ToList()) if (c.awoken) Engine.Send(c, "OnDestroy");
            destroyed = true;
            foreach (var c in components) c.destroyed = true;
            transform.SetParent(null);
            Engine.Objects.Remove(this);
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name) { tag = tag, _active = _active };
            map[this] = clone;
            clone.Attach((Component)Activator.CreateInstance(transform.GetType(), true));
            clone.transform.CopyFrom(transform);
            clone.transform.SetParent(parent, false);
            foreach (var c in components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.name = clone.name;
                clone.Attach(copy);
                map[c] = copy;
            }
            map[transform] = clone.transform;
            foreach (var child in transform.children.ToList()) child.gameObject.CloneTree(clone.transform, map);
            return clone;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        /// <summary>The engine's own per-frame work for built-in components.</summary>
        internal virtual void EngineUpdate(float dt) { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }

        internal IEnumerable<Transform> Descendants() => children.SelectMany(c => new[] { c }.Concat(c.Descendants()));

        internal virtual void CopyFrom(Transform t)
        {
            localPosition = t.localPosition;
            localRotation = t.localRotation;
            localScale = t.localScale;
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set => localPosition = parent == null ? value : Vector3.Scale(Inverse(parent.lossyScale), Quaternion.Inverse(parent.rotation) * (value - parent.position));
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;

        private static Vector3 Inverse(Vector3 s) => new Vector3(1 / s.x, 1 / s.y, 1 / s.z);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            var rot = rotation;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                position = pos;
                localScale = p == null ? scale : Vector3.Scale(scale, Inverse(p.lossyScale));
            }
            if (p != null && gameObject.activeInHierarchy) Engine.Awaken(gameObject);
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 target)
        {
            var dir = target - position;
            if (dir.sqrMagnitude > 1e-8f) rotation = Quaternion.LookRotation(dir);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) sizeDelta = r.sizeDelta;
        }
    }
}
