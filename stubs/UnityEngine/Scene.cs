// Stand-in for the Unity engine, which these machines lack: the scene, its objects and components,
// behaviours with their coroutines, and the host side (PlayerLoop) that plays Unity's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Only a null check here; Unity's version also gives false for a destroyed object.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new();
        internal readonly List<Component> components = new();

        // Host side: Unity's editor builds the scene; here the host creates each object under its parent.
        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            scene.Add(this);
            transform = (Transform)AddComponent(typeof(Transform));
            if (parent != null)
            {
                transform.parentTransform = parent.transform;
                parent.transform.children.Add(transform);
            }
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Animation animation => GetComponent<Animation>();

        public static GameObject Find(string name) => scene.Find(o => o.name == name && o.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here; Unity also sends OnEnable or OnDisable to the object's
        /// enabled behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Renderer renderer => gameObject.GetComponent<Renderer>();

        public Component GetComponent(Type type) => gameObject.components.FirstOrDefault(type.IsInstanceOfType);
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new();

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get
            {
                if (parent == null) return localPosition;
                Vector3 offset = Quaternion.Apply(parent.rotation, localPosition), origin = parent.position;
                return new Vector3(origin.x + offset.x, origin.y + offset.y, origin.z + offset.z);
            }
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : Quaternion.Multiply(parent.rotation, localRotation);
            set => localRotation = parent == null ? value : Quaternion.Multiply(Quaternion.Inverse(parent.rotation), value);
        }

        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z, Space.Self);

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(xAngle, yAngle, zAngle, Space.Self);

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            var turn = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self)
                localRotation = Quaternion.Multiply(localRotation, turn);
            else
                rotation = Quaternion.Multiply(turn, rotation);
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        sealed class Routine
        {
            public IEnumerator body;
            public float due;
        }

        readonly List<Routine> routines = new();
        internal bool started;

        // Runs the routine up to its first yield at once.
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Routine { body = routine };
            routines.Add(r);
            Advance(r);
        }

        public void StopAllCoroutines() => routines.Clear();

        void Advance(Routine r)
        {
            if (!r.body.MoveNext())
                routines.Remove(r);
            else
                r.due = Time.time + (r.body.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        internal void ResumeCoroutines()
        {
            // A routine that StopAllCoroutines removed while this frame ran is not resumed.
            foreach (var r in routines.ToArray())
                if (routines.Contains(r) && Time.time >= r.due)
                    Advance(r);
        }

        internal void Call(string message)
        {
            var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null)
                ((Action)Delegate.CreateDelegate(typeof(Action), this, method))();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 1 here; in Unity it can be set.
        /// </summary>
        public static float timeScale => 1;
    }

    /// <summary>
    /// Only the three keys the exhibit reads; Unity's KeyCode has many more.
    /// </summary>
    public enum KeyCode { F, PageUp, PageDown }

    public static class Input
    {
        internal static KeyCode[] keysDown = Array.Empty<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => Array.IndexOf(keysDown, key) >= 0;

        public static bool GetKeyDown(string name) => GetKeyDown(Enum.Parse<KeyCode>(name, true));
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // Host side, not Unity's API: what the Unity player does with the scene.
    public static class PlayerLoop
    {
        public static void Clear()
        {
            GameObject.scene.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
        }

        // One frame: time advances, new behaviours start, every active behaviour updates, coroutines
        // whose wait is over resume, and playing animation states move on.
        public static void Step(float deltaTime, params KeyCode[] keysDown)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.keysDown = keysDown;
            var behaviours = GameObject.scene.SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
            foreach (var b in behaviours.Where(b => !b.started && b.gameObject.activeInHierarchy))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (var b in behaviours.Where(b => b.started && b.gameObject.activeInHierarchy))
                b.Call("Update");
            foreach (var b in behaviours)
                b.ResumeCoroutines();
            foreach (var o in GameObject.scene.Where(o => o.activeInHierarchy && o.animation))
                o.animation.Advance(deltaTime);
        }
    }
}
