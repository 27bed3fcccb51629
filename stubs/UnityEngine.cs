// Stand-in for the game engine (UnityEngine). It is not the engine: it holds the members that the
// scene's scripts call, and Engine, what a host needs to run a scene built in code frame by frame.
// There is no renderer: positions and shapes exist only for the aim ray and the melee probe.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side: the scene's objects, its coroutines and one call a frame.</summary>
    public static class Engine
    {
        internal const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static readonly List<GameObject> objects = new List<GameObject>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator body;
            public double resumeAt;
            public int frame;
            public bool endOfFrame;
        }

        internal static readonly List<Routine> routines = new List<Routine>();
        internal static double time;

        /// <summary>Empties the scene and the saved and recorded state, as a fresh start does.</summary>
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            time = 0;
            Time.frameCount = 0;
            PlayerPrefs.values.Clear();
            Application.requestedLevel = -1;
            GUI.drawn.Clear();
        }

        /// <summary>
        /// One frame: Start on behaviours that have not started, Update, waiting coroutines,
        /// OnGUI, then coroutines waiting for the end of the frame.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            Time.deltaTime = seconds;
            Time.frameCount++;
            time += seconds;
            // Only Start, Update and OnGUI are sent: unlike Unity, there is no FixedUpdate or
            // LateUpdate, and SetActive or enabled sends no OnEnable or OnDisable.
            Each("Start");
            Each("Update");
            Resume(false);
            GUI.drawn.Clear();
            Each("OnGUI");
            Resume(true);
        }

        static void Each(string message)
        {
            bool starting = message == "Start";
            foreach (GameObject gameObject in objects.ToArray())
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour == null || !behaviour.enabled || !gameObject.activeInHierarchy
                        || !gameObject.components.Contains(behaviour) || behaviour.started == starting)
                    {
                        continue;
                    }
                    behaviour.started = true;
                    if (Call(behaviour, message, null) is IEnumerator routine)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
        }

        internal static object Call(MonoBehaviour behaviour, string method, object[] args)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, Any);
            if (info == null)
            {
                return null;
            }
            return info.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null,
                info.GetParameters().Length == 0 ? null : args, null);
        }

        internal static void Awaken(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake", null);
                }
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Awaken(child.gameObject);
            }
        }

        internal static void Run(Routine routine)
        {
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            object wait = routine.body.Current;
            routine.resumeAt = time + (wait is WaitForSeconds seconds ? seconds.seconds : 0);
            routine.endOfFrame = wait is WaitForEndOfFrame;
            routine.frame = Time.frameCount;
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Routine routine in routines.ToArray())
            {
                // A routine runs on whether or not its owner is still active or in the scene,
                // unlike Unity, which stops a GameObject's coroutines when it is deactivated or
                // destroyed.
                if (routines.Contains(routine) && routine.endOfFrame == endOfFrame
                    && (endOfFrame || (routine.frame < Time.frameCount && time >= routine.resumeAt)))
                {
                    Step(routine);
                }
            }
        }
    }

    /// <summary>Only DontRequireReceiver is used: a message that nothing takes is silent.</summary>
    public enum SendMessageOptions { DontRequireReceiver }

    public class Object
    {
        public string name;

        /// <summary>The scene's prefabs are blank placeholders: a copy takes the name, tag and layer.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Unity copies every component and child of the original; this copy has only its
            // Transform, and an original that is not a GameObject throws InvalidCastException.
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object target)
        {
            // Removal is immediate, where Unity destroys at the end of the frame; and a reference
            // to a destroyed object is still not null here, where Unity's compares equal to null.
            if (target is Component component)
            {
                component.gameObject.components.Remove(component);
                return;
            }
            GameObject gameObject = (GameObject)target;
            gameObject.transform.parent = null;
            gameObject.SetActive(false);
            Remove(gameObject.transform);
        }

        static void Remove(Transform transform)
        {
            Engine.objects.Remove(transform.gameObject);
            foreach (Transform child in transform.children)
            {
                Remove(child);
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Awake runs on behaviours that become active for the first time.</summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Awaken(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Engine.Awaken(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>Inactive objects take no messages; any behaviour with the method does, private ones too.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    Engine.Call(behaviour, methodName, new[] { value });
                }
            }
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, options);
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.BroadcastMessage(methodName, options);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => gameObject.BroadcastMessage(methodName, options);
    }

    /// <summary>Position and rotation are kept in world space; a parent's move does not carry its children.</summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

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

        public int childCount => children.Count;
        public Quaternion localRotation { set => rotation = parent == null ? value : parent.rotation * value; }
        public Vector3 up => rotation * new Vector3(0f, 1f, 0f);
        public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs to the first yield at once.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Run(new Engine.Routine { owner = this, body = routine });
        }

        public void StartCoroutine(string methodName)
        {
            Engine.Run(new Engine.Routine { owner = this, name = methodName, body = (IEnumerator)Engine.Call(this, methodName, null) });
        }

        public void StopCoroutine(string methodName)
        {
            Engine.routines.RemoveAll(routine => routine.owner == this && routine.name == methodName);
        }
    }

    public class Camera : Behaviour
    {
        const float fieldOfView = 60f;

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject gameObject in Engine.objects)
                {
                    Camera camera = gameObject.GetComponent<Camera>();
                    if (camera != null && camera.enabled && gameObject.tag == "MainCamera" && gameObject.activeInHierarchy)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float scale = System.MathF.Tan(fieldOfView * 0.5f * System.MathF.PI / 180f) / (Screen.height * 0.5f);
            Vector3 local = new Vector3((position.x - Screen.width * 0.5f) * scale, (position.y - Screen.height * 0.5f) * scale, 1f);
            // The ray starts at the camera's position with a fixed 60° vertical field of view,
            // where Unity starts it on the near clip plane and uses the camera's own settings; the
            // screen centre (640, 360) gives local (0, 0, 1), straight ahead.
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>Every clip played, for the host to show.</summary>
        public readonly List<AudioClip> played = new List<AudioClip>();

        public void Play()
        {
            // The clip never ends: isPlaying stays true until Pause, where Unity's turns false
            // once the clip has played through.
            isPlaying = true;
            played.Add(clip);
        }

        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }

    public class Animator : Behaviour { }
    public class Rigidbody : Component { }
    public class AudioClip : Object { }
    public class Texture2D : Object { }

    /// <summary>A sphere round its object's position.</summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>The nearest hit within maxDistance on a layer that the mask lets through.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            foreach (Collider collider in Colliders())
            {
                Vector3 toCentre = collider.transform.position - ray.origin;
                float along = Vector3.Dot(toCentre, ray.direction);
                float missSquared = Vector3.Dot(toCentre, toCentre) - along * along;
                float radiusSquared = collider.radius * collider.radius;
                if ((layerMask & (1 << collider.gameObject.layer)) == 0 || missSquared > radiusSquared)
                {
                    continue;
                }
                float distance = along - System.MathF.Sqrt(radiusSquared - missSquared);
                if (distance >= 0f && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hitInfo.point = ray.GetPoint(distance);
                    hitInfo.collider = collider;
                }
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().FindAll(collider => (collider.transform.position - position).magnitude <= radius + collider.radius).ToArray();
        }

        static List<Collider> Colliders()
        {
            List<Collider> colliders = new List<Collider>();
            foreach (GameObject gameObject in Engine.objects)
            {
                Collider collider = gameObject.GetComponent<Collider>();
                if (collider != null && gameObject.activeInHierarchy)
                {
                    colliders.Add(collider);
                }
            }
            return colliders;
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static int frameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, where Unity reports the real screen or window size.
        /// </summary>
        public static readonly int width = 1280;
        public static readonly int height = 720;
    }

    public static class SystemInfo
    {
        /// <summary>There is no renderer.</summary>
        public static readonly bool supportsImageEffects = false;
    }

    /// <summary>Kept in memory; a key never set gives 0.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public static float GetFloat(string key) => values.TryGetValue(key, out float value) ? value : 0f;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static int GetInt(string key) => (int)GetFloat(key);
        /// <summary>
        /// Ints are kept as floats, so one above 16777216 can come back changed, where Unity stores
        /// it exactly.
        /// </summary>
        public static void SetInt(string key, int value) => values[key] = value;
    }

    public static class Application
    {
        /// <summary>The level asked for, -1 while none is: the host loads it.</summary>
        public static int requestedLevel = -1;

        public static void LoadLevel(int index) => requestedLevel = index;
    }

    public static class Resources
    {
        /// <summary>
        /// Does nothing; Unity unloads unused assets and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class GUI
    {
        /// <summary>The rectangles drawn in this frame's OnGUI, for the host to show.</summary>
        public static readonly List<Rect> drawn = new List<Rect>();

        public static void DrawTexture(Rect position, Texture2D image) => drawn.Add(position);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static int Range(int min, int max) => generator.Next(min, max);
        /// <summary>
        /// The float form never returns max, where Unity's includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int FloorToInt(float value) => (int)System.MathF.Floor(value);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame { }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public override string ToString() => $"({x:0.#}, {y:0.#})";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        internal float magnitude => System.MathF.Sqrt(Dot(this, this));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 axis = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 twice = Vector3.Cross(axis, point) * 2f;
            return point + twice * rotation.w + Vector3.Cross(axis, twice);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction * (1f / direction.magnitude);
        }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString() => $"({x:0.#}, {y:0.#}, {width:0.#}, {height:0.#})";
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float value;
    }
}
