// Stand-in for the Unity engine: objects, components, messages, coroutines and the frame loop.
// Only what the game's scripts and the start call; the Engine class is the host's side of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            return a is null ? b.destroyed : b is null && a.destroyed;
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, parent, map);
            foreach (var pair in map)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// The rotation argument is ignored here, whereas Unity applies it to the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject copy = Instantiate(original, parent);
            copy.transform.position = position;
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name, original.transform.GetType());
            copy.tag = original.tag;
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent, false);
            map[original.transform] = copy.transform;
            foreach (Component component in original.components.Skip(1))
            {
                map[component] = copy.AddComponent(component.GetType());
            }
            foreach (Transform child in original.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        /// <summary>
        /// Copies the fields Unity serializes: public ones and [SerializeField] ones. References into
        /// the copied hierarchy point at the copies; lists and arrays become new copies.
        /// </summary>
        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(to, Remap(field.GetValue(from), map));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case GameObject gameObject when map.ContainsKey(gameObject.transform):
                    return ((Transform)map[gameObject.transform]).gameObject;
                case Object o when map.ContainsKey(o):
                    return map[o];
                case Array array:
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(Remap(array.GetValue(i), map), i);
                    }
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(Remap(item, map));
                    }
                    return newList;
                default:
                    return value;
            }
        }

        public static void Destroy(Object o)
        {
            Engine.doomed.Add(o);
        }

        public static void DontDestroyOnLoad(Object o)
        {
            Engine.kept.Add(o is Component c ? c.gameObject : (GameObject)o);
        }

        public static T FindObjectOfType<T>()
        {
            return Engine.Live<T>().FirstOrDefault();
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            Object[] found = Engine.Live<Object>().Where(type.IsInstanceOfType).ToArray();
            Array typed = Array.CreateInstance(type, found.Length);
            Array.Copy(found, typed, found.Length);
            return (Object[])typed;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public string name;
        public string tag = "Untagged";

        /// <summary>
        /// Joins the scene as a root object; a RectTransform among the types replaces the Transform.
        /// </summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            AddComponent(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (Type type in types.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes and no OnEnable or OnDisable is sent, whereas Unity calls them
        /// when the object's active state changes.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// The component is built by its constructor alone. Unity calls Awake, and OnEnable on an
        /// active object, straight away, while this stub never calls either.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.owner = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Calls the method of that name on every enabled behaviour of an active object.
        /// </summary>
        public void SendMessage(string methodName)
        {
            // A behaviour without the method is skipped silently, whereas Unity's SendMessage with
            // default options logs an error when nothing receives it.
            Engine.Send(this, methodName);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public string tag => owner.tag;

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        /// <summary>
        /// The engine's own work for this component, once a frame after the coroutines.
        /// </summary>
        internal virtual void Tick()
        {
        }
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
            var coroutine = new Coroutine { routine = routine, owner = this };
            Engine.Step(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            coroutine.stopped = true;
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class Transform : Component
    {
        [SerializeField]
        private Vector3 local;
        [SerializeField]
        private Vector3 euler;
        [SerializeField]
        private Vector3 scale = new Vector3(1, 1, 1);
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => local; set => local = value; }

        public Vector3 position
        {
            // The world position is the parent's position plus the local one, with no parent
            // rotation or scale applied, unlike Unity.
            get => parentTransform is null ? local : parentTransform.position + local;
            set => local = parentTransform is null ? value : value - parentTransform.position;
        }

        public Vector3 eulerAngles { get => euler; set => euler = value; }

        public Vector3 localScale { get => scale; set => scale = value; }

        public Transform parent => parentTransform;

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        /// <summary>
        /// Moves along the world axes.
        /// </summary>
        public void Translate(float x, float y, float z)
        {
            // Unity's three-float Translate defaults to the object's own space, so there the move
            // turns with the rotation; here eulerAngles never affects it.
            position += new Vector3(x, y, z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal double until;
        internal int frame;
        internal bool stopped;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step serves every frame and FixedUpdate alike, so 50 frames make one second. In
        /// Unity, deltaTime varies from frame to frame, and FixedUpdate may run zero or several
        /// times per frame.
        /// </summary>
        public static float deltaTime => 0.02f;

        public static float time => (float)Engine.now;
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.Quitting = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>
    /// The host's side of the engine: scene builders by build index, the frame loop and what it has
    /// seen go wrong.
    /// </summary>
    public static class Engine
    {
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        public static bool Quitting;
        /// <summary>
        /// Exceptions thrown by the scripts; as in Unity, each is logged and the frame goes on.
        /// </summary>
        public static int Exceptions;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static double now;
        private static int frame;
        private static int sceneToLoad = -1;

        /// <summary>
        /// Empties the world and loads scene 0, as a fresh start of the program.
        /// </summary>
        public static void Reset()
        {
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            kept.Clear();
            coroutines.Clear();
            Physics2D.pairs.Clear();
            Input.Reset();
            doomed.Clear();
            sceneToLoad = -1;
            Quitting = false;
            Exceptions = 0;
            LoadScene(0);
        }

        internal static void LoadScene(int index)
        {
            foreach (GameObject root in objects.Where(o => o.transform.parent is null && !kept.Contains(o)).ToList())
            {
                Kill(root);
            }
            Scenes[index]();
        }

        internal static void RequestScene(int index)
        {
            sceneToLoad = index;
        }

        /// <summary>
        /// Every live object, roots in order of creation, each followed by its children.
        /// </summary>
        public static IEnumerable<GameObject> Hierarchy()
        {
            return objects.Where(o => o.transform.parent is null).ToList().SelectMany(Tree);
        }

        private static IEnumerable<GameObject> Tree(GameObject root)
        {
            return new[] { root }.Concat(root.transform.children.ToList().SelectMany(child => Tree(child.gameObject)));
        }

        /// <summary>
        /// The components of type T on active objects.
        /// </summary>
        public static IEnumerable<T> Live<T>()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
        }

        private static IEnumerable<MonoBehaviour> Running()
        {
            return Live<MonoBehaviour>().Where(b => b.enabled && b.started);
        }

        /// <summary>
        /// Calls Start on each enabled behaviour of an active object that has not had it yet.
        /// </summary>
        public static void RunStarts()
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>().Where(b => b.enabled && !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !Quitting; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frame++;
            now += Time.deltaTime;
            RunStarts();
            Input.NextFrame();
            foreach (MonoBehaviour behaviour in Running())
            {
                Call(behaviour, "FixedUpdate");
            }
            Physics2D.Step();
            foreach (MonoBehaviour behaviour in Running())
            {
                Call(behaviour, "Update");
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.frame < frame && Ready(coroutine))
                {
                    Step(coroutine);
                }
            }
            foreach (Behaviour behaviour in Live<Behaviour>().Where(b => b.enabled))
            {
                behaviour.Tick();
            }
            EndFrame();
        }

        private static bool Ready(Coroutine coroutine)
        {
            switch (coroutine.wait)
            {
                case WaitForSeconds _:
                    return now >= coroutine.until - 1e-6;
                case WaitUntil waitUntil:
                    return waitUntil.predicate();
                default:
                    return true;
            }
        }

        internal static void Step(Coroutine coroutine)
        {
            coroutines.Remove(coroutine);
            bool more;
            try
            {
                more = !coroutine.stopped && coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (more && !coroutine.stopped && !coroutine.owner.destroyed)
            {
                coroutine.wait = coroutine.routine.Current;
                coroutine.until = now + ((coroutine.wait as WaitForSeconds)?.seconds ?? 0);
                coroutine.frame = frame;
                coroutines.Add(coroutine);
            }
        }

        internal static void Send(GameObject target, string methodName, object argument = null)
        {
            if (!target.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
            {
                Call(behaviour, methodName, argument);
            }
        }

        private static void Call(MonoBehaviour behaviour, string methodName, object argument = null)
        {
            if (behaviour.destroyed)
            {
                return;
            }
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, methodName), out MethodInfo method))
            {
                method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(type, methodName)] = method;
            }
            try
            {
                method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        private static void Report(Exception e)
        {
            Exceptions++;
            Debug.Log(e);
        }

        private static void EndFrame()
        {
            foreach (Object o in doomed.ToList())
            {
                if (o is GameObject gameObject)
                {
                    Kill(gameObject);
                }
                else if (o is Component component)
                {
                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                }
            }
            doomed.Clear();
            if (sceneToLoad >= 0)
            {
                int index = sceneToLoad;
                sceneToLoad = -1;
                LoadScene(index);
            }
        }

        private static void Kill(GameObject gameObject)
        {
            if (gameObject.destroyed)
            {
                return;
            }
            foreach (GameObject child in Tree(gameObject).ToList())
            {
                child.destroyed = true;
                child.components.ForEach(c => c.destroyed = true);
                objects.Remove(child);
            }
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            coroutines.RemoveAll(c => c.owner.destroyed);
        }
    }
}
