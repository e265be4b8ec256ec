// Stand-in for the Unity engine (shared/STANDIN.md), not Unity's code: objects, components and the
// transform hierarchy, written from what the game's scripts and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// No == operator is defined here, so a destroyed object still compares unequal to null. In
        /// Unity, a destroyed object compares equal to null.
        /// </summary>
        internal bool destroyed;

        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original) =>
            World.Clone(original, original.transform.position, original.transform.rotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            World.Clone(original, position, rotation);

        // The object goes at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj != null) World.pending.Add(obj);
        }

        public static T[] FindObjectsOfType<T>() => World.Live().SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool started; // has been through a frame's Start step: physics sees it from then on

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            World.objects.Add(this);
        }

        public Transform transform { get; }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws for a tag not defined
        /// in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy =>
            !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            World.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            World.AwakeTree(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components.OfType<T>()) return c;
            return default;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            World.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public static GameObject Find(string name) => World.Live().FirstOrDefault(g => g.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) => World.Live().Where(g => g.tag == tag).ToArray();

        public static GameObject FindGameObjectWithTag(string tag) => World.Live().FirstOrDefault(g => g.tag == tag);
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();

        // What the engine itself moves on in a frame (particles, nav-mesh agents).
        internal virtual void Advance() { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) World.coroutines.Add((this, routine, World.frame));
            return new Coroutine();
        }
    }

    public sealed class Coroutine
    {
        internal Coroutine() { }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        Transform up_;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent => up_;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 at = position;
            Quaternion turn = rotation;
            up_?.children.Remove(this);
            up_ = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = at;
                rotation = turn;
            }
        }

        public Vector3 position
        {
            // The transform has no scale, so parent scale plays no part in positions here. Unity's
            // world position also applies each parent's scale.
            get => up_ == null ? localPosition : up_.position + up_.rotation * localPosition;
            set => localPosition = up_ == null ? value : Quaternion.Inverse(up_.rotation) * (value - up_.position);
        }

        public Quaternion rotation
        {
            get => up_ == null ? localRotation : up_.rotation * localRotation;
            set => localRotation = up_ == null ? value : Quaternion.Inverse(up_.rotation) * value;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        public void Rotate(Vector3 axis, float angle) => localRotation *= Quaternion.AngleAxis(angle, axis);

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);
            else rotation = Quaternion.Euler(xAngle, yAngle, zAngle) * rotation;
        }
    }
}
