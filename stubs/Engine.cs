// Stand-in for the Unity engine's player loop (not the engine itself): the host registers its
// scenes and calls Frame once a frame; messages, Invoke, falling bodies, trigger overlaps,
// deferred destroys and scene loads run here.
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        const float gravity = 9.81f;

        // Builds a scene's objects, by the scene's name.
        public static readonly Dictionary<string, Action> scenes = new();
        public static readonly List<GameObject> objects = new();
        public static string scene;
        public static bool quit;

        internal static double time;
        internal static string sceneToLoad;
        internal static readonly List<Object> toDestroy = new();
        internal static readonly List<(MonoBehaviour behaviour, string method, double due)> invokes = new();
        static HashSet<(Collider2D, Collider2D)> overlaps = new();

        internal static void Call(Component target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

        static List<T> Active<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToList();

        /// <summary>
        /// Boxes here are axis-aligned and ignore rotation, and every pair of active colliders is
        /// tested. Unity instead turns a box collider with its transform, and sends trigger
        /// messages only when a collider is a trigger and a Rigidbody2D takes part.
        /// </summary>
        static bool Overlap(Transform a, Transform b) =>
            Math.Abs(a.position.x - b.position.x) * 2 < a.localScale.x + b.localScale.x
            && Math.Abs(a.position.y - b.position.y) * 2 < a.localScale.y + b.localScale.y;

        // Sends the message to the behaviours of both objects, each with the other's collider.
        static void Touch(string message, Collider2D a, Collider2D b)
        {
            foreach (var behaviour in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(behaviour, message, b);
            foreach (var behaviour in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(behaviour, message, a);
        }

        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            foreach (var behaviour in Active<MonoBehaviour>())
            {
                if (!behaviour.gameObject.activeInHierarchy) continue;
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
                Call(behaviour, "Update");
            }
            foreach (var invoke in invokes.Where(i => i.due <= time).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.behaviour.destroyed) Call(invoke.behaviour, invoke.method);
            }
            foreach (var body in Active<Rigidbody2D>())
            {
                body.fallSpeed += gravity * body.gravityScale * dt;
                body.transform.position = body.transform.position + new Vector3(0, -body.fallSpeed * dt, 0);
            }
            var colliders = Active<Collider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (Overlap(colliders[i].transform, colliders[j].transform)) now.Add((colliders[i], colliders[j]));
            foreach (var (a, b) in now.Except(overlaps)) Touch("OnTriggerEnter2D", a, b);
            foreach (var (a, b) in overlaps.Except(now).Where(p => colliders.Contains(p.Item1) && colliders.Contains(p.Item2)))
                Touch("OnTriggerExit2D", a, b);
            overlaps = now;
            foreach (var obj in toDestroy.ToList()) obj.Kill();
            toDestroy.Clear();
            Input.keysDown.Clear();
            time += dt;
            if (sceneToLoad == null) return;
            foreach (var obj in objects.ToList()) obj.Kill();
            scene = sceneToLoad;
            sceneToLoad = null;
            scenes[scene]();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Carried out at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}
