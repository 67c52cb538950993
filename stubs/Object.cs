// Stand-in for the Unity engine (not the engine itself): objects, components and the scene graph,
// holding only the members that src/ calls.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj != null) Engine.toDestroy.Add(obj);
        }

        internal virtual void Kill() => destroyed = true;

        /// <summary>
        /// The rotation argument is ignored, and the copy keeps the original's angles; Unity gives
        /// the copy that rotation.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Instantiate(original, null);
            copy.transform.position = position;
            return copy;
        }

        // Copies the hierarchy; fields that pointed into the original's hierarchy point into the copy's.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = Copy(original, map);
            copy.transform.parent = parent;
            foreach (var component in map.Values.OfType<Component>())
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out var own))
                            field.SetValue(component, own);
            return copy;
        }

        /// <summary>
        /// Clones are added without calling Awake, whereas Unity runs Awake on the components of an
        /// active copy.
        /// </summary>
        static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.position = original.transform.position;
            copy.transform.eulerAngles = original.transform.eulerAngles;
            copy.transform.localScale = original.transform.localScale;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                clone.started = false;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in original.transform)
                Copy(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here. Unity also runs Awake on components when an object first
        /// becomes active, so in this stub a component added while inactive never gets Awake.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (activeInHierarchy) Engine.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        internal override void Kill()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToList()) child.gameObject.Kill();
            foreach (var component in components.ToList()) component.Kill();
            transform.parent = null;
            Engine.objects.Remove(this);
            base.Kill();
        }
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        internal override void Kill()
        {
            gameObject.components.Remove(this);
            base.Kill();
        }
    }

    public class MonoBehaviour : Component
    {
        // Calls the method by name after the given seconds, unless this behaviour is destroyed first.
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Engine.time + time));
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new();
        Transform parentTransform;

        /// <summary>
        /// A plain world value here: children do not move with their parent, unlike Unity.
        /// </summary>
        public Vector3 position;
        public Vector3 eulerAngles;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 right => new Vector3(MathF.Cos(eulerAngles.z * MathF.PI / 180), MathF.Sin(eulerAngles.z * MathF.PI / 180), 0);

        public void Rotate(Vector3 eulers) => eulerAngles = eulerAngles + eulers;

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class Rigidbody2D : Component
    {
        internal float fallSpeed;

        public float gravityScale = 1;
    }

    // A box of the transform's position and scale; the engine sends its trigger messages.
    public class Collider2D : Component
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
