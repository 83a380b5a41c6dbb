// Stand-in for Unity's UnityEngine. The engine itself is not rebuilt: this holds only the members the game's
// scripts and the example host call. GameObjects form a scene, Instantiate clones a hierarchy, FrameLoop runs
// Unity's messages in Unity's order, PlayerPrefs are kept in a file, and a Rigidbody only integrates the forces
// it is given (no collisions, no gravity). Nothing is drawn; sounds, opened URLs and quitting print a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // Unity's null test: a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Compares references only, so a destroyed object does not equal null through Equals here.
        /// Unity's Equals applies the same null test as ==.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Clones the original's whole GameObject and returns the clone's matching object.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            // The copy's root keeps the source's name, where Unity's Instantiate adds "(Clone)". A
            // Find by the plain name can therefore match a clone here.
            GameObject copy = source.CloneTree(map);
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(c, CopyValue(f.GetValue(c), map));
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            FrameLoop.Awaken(copy);
            return map[original];
        }

        // References inside the cloned hierarchy point at the clones; arrays and serializable classes are copied
        // as Unity's serializer copies them.
        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object clone) ? clone : o;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value == null || value is string || value is Delegate || !value.GetType().IsClass || !value.GetType().IsDefined(typeof(SerializableAttribute), false))
            {
                return value;
            }
            object item = Activator.CreateInstance(value.GetType());
            foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                f.SetValue(item, CopyValue(f.GetValue(value), map));
            }
            return item;
        }

        public static void Destroy(Object obj)
        {
            // Kills at once, so the object tests as null straight after the call. Unity delays the
            // destruction to the end of the current frame.
            obj.Kill();
        }

        public static void Destroy(Object obj, float t)
        {
            FrameLoop.doomed.Add(Tuple.Create(obj, Time.time + t));
        }

        internal virtual void Kill()
        {
            destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        /// <summary>
        /// Any string is accepted here, whereas Unity rejects a tag that is not defined in its tag
        /// list.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            FrameLoop.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only activeSelf changes and Awake is run. Unity also calls OnEnable or OnDisable on
            // the behaviours whose active state flips.
            activeSelf = value;
            FrameLoop.Awaken(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake is called here; it waits for the next Step or SetActive. Unity calls Awake
            // inside AddComponent when the object is active.
            var c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>The first active GameObject of that name, or null.</summary>
        public static GameObject Find(string name)
        {
            // Matches the whole name only. Unity's Find also accepts a path through the hierarchy
            // separated by '/'.
            return FrameLoop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>Calls the method on every MonoBehaviour of this object that has it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // With no receiver nothing happens here, whereas Unity's default SendMessage logs an
            // error when no behaviour has the method.
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                b.Call(methodName, value);
            }
        }

        internal IEnumerable<GameObject> Tree()
        {
            return new[] { this }.Concat(transform.children.ToList().SelectMany(t => t.gameObject.Tree()));
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                var clone = (Component)c.MemberwiseCopy();
                clone.gameObject = copy;
                if (clone is MonoBehaviour b) b.awoken = b.started = false;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CloneTree(map).transform.Attach(copy.transform);
            }
            return copy;
        }

        internal override void Kill()
        {
            // No OnDisable or OnDestroy is called on the behaviours here, unlike Unity.
            foreach (GameObject g in Tree().ToList())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                FrameLoop.objects.Remove(g);
            }
            transform.Attach(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal object MemberwiseCopy()
        {
            return MemberwiseClone();
        }

        internal override void Kill()
        {
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    /// <summary>Position and rotation are kept local to the parent; the parent's scale is not applied.</summary>
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>Setting the parent keeps the world pose, as in Unity.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 pos = position;
                Quaternion rot = rotation;
                Attach(value);
                position = pos;
                rotation = rot;
            }
        }

        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

        /// <summary>Runs the routine to its first yield now; FrameLoop resumes it after each Update.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            FrameLoop.Resume(Tuple.Create(this, routine));
        }

        internal void Call(string method, object arg = null)
        {
            var key = Tuple.Create(GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                methods[key] = m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                // A Start written as an IEnumerator only builds its iterator here, so none of its
                // body runs. Unity runs such a Start as a coroutine.
                m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    /// <summary>
    /// The stand-in's hook for the host, which runs the loop that Unity runs itself: each Step wakes new objects,
    /// then runs Start, FixedUpdate, the rigidbodies, Update, the coroutines and the timed Destroy calls.
    /// </summary>
    public static class FrameLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Tuple<Object, float>> doomed = new List<Tuple<Object, float>>();
        static readonly List<Tuple<MonoBehaviour, IEnumerator, float>> routines = new List<Tuple<MonoBehaviour, IEnumerator, float>>();

        /// <summary>Destroys the whole scene, so a new one can be built.</summary>
        public static void Reset()
        {
            objects.Where(g => g.transform.parent == null).ToList().ForEach(g => g.Kill());
            doomed.Clear();
            routines.Clear();
            Time.time = 0;
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            objects.Where(g => g.transform.parent == null).ToList().ForEach(Awaken);
            foreach (MonoBehaviour b in Running().Where(b => !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            // FixedUpdate runs once per Step, with Time.deltaTime equal to the step. Unity runs it
            // on its fixed timestep, zero or more times per frame.
            foreach (MonoBehaviour b in Running().Where(b => b.started)) b.Call("FixedUpdate");
            foreach (Rigidbody r in objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null).ToList())
            {
                r.Step(deltaTime);
            }
            // There is no LateUpdate pass, unlike Unity, so a LateUpdate method is never called.
            foreach (MonoBehaviour b in Running().Where(b => b.started)) b.Call("Update");
            foreach (var r in routines.ToList())
            {
                routines.Remove(r);
                if (r.Item1 != null && r.Item1.gameObject.activeInHierarchy)
                {
                    if (Time.time + 1e-4f >= r.Item3) Resume(Tuple.Create(r.Item1, r.Item2));
                    else routines.Add(r);
                }
            }
            foreach (var d in doomed.Where(d => Time.time + 1e-4f >= d.Item2).ToList())
            {
                doomed.Remove(d);
                if (d.Item1 != null) d.Item1.Kill();
            }
        }

        // Active, enabled behaviours, each checked again just before its call.
        static IEnumerable<MonoBehaviour> Running()
        {
            return objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())
                .Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy);
        }

        /// <summary>Awake for every component of the now active objects under root that has not had it.</summary>
        internal static void Awaken(GameObject root)
        {
            foreach (MonoBehaviour b in root.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()))
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    b.Call("Awake");
                }
            }
        }

        internal static void Resume(Tuple<MonoBehaviour, IEnumerator> routine)
        {
            if (routine.Item2.MoveNext())
            {
                // Only WaitForSeconds delays. Any other yielded value, a nested IEnumerator
                // included, resumes on the next Step, where Unity waits for a nested routine to
                // finish.
                float wait = routine.Item2.Current is WaitForSeconds w ? w.seconds : 0;
                routines.Add(Tuple.Create(routine.Item1, routine.Item2, Time.time + wait));
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is ignored and nothing is added. Unity adds the missing component when
        /// the script is added.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double half = angle * Mathf.Deg2Rad / 2;
            Vector3 v = axis.normalized * (float)Math.Sin(half);
            return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
        }

        /// <summary>Degrees, applied about z, then x, then y, as in Unity.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }
        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        /// <summary>The rotation whose forward is the given direction, with no roll.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            return Euler((float)-Math.Asin(f.y) * Mathf.Rad2Deg, (float)Math.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180), Rad2Deg = (float)(180 / Math.PI);

        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Max(params float[] values) { return values.Max(); }
        public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
        public static int Clamp(int value, int min, int max) { return Math.Min(Math.Max(value, min), max); }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();
        /// <summary>
        /// Gives values in [0, 1), while Unity's value can also be exactly 1.
        /// </summary>
        public static float value { get { return (float)source.NextDouble(); } }
    }

    public static class Time
    {
        public static float deltaTime, time;
    }

    /// <summary>Set by the host: the device's tilt.</summary>
    public static class Input
    {
        public static Vector3 acceleration;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("log: " + message); }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            Console.WriteLine("application: quit");
            quitting?.Invoke();
        }

        public static void OpenURL(string url) { Console.WriteLine("open URL: " + url); }
    }

    /// <summary>Kept as key=value lines in playerprefs.txt in the working folder, written on every set.</summary>
    public static class PlayerPrefs
    {
        const string path = "playerprefs.txt";

        static Dictionary<string, string> Read()
        {
            return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Read().TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value.ToString(CultureInfo.InvariantCulture);
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    /// <summary>Forces change the velocity at the next step; the velocity moves the body unless it is kinematic.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag, angularDrag = 0.05f;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;
        Vector3 force, torque;

        public void AddForce(Vector3 force) { this.force += force; }
        public void AddTorque(Vector3 torque) { this.torque += torque; }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity = (velocity + force / mass * dt) * Math.Max(0, 1 - drag * dt);
                // Torque is divided by mass here. Unity turns torque into angular acceleration
                // through the body's inertia tensor.
                angularVelocity = (angularVelocity + torque / mass * dt) * Math.Max(0, 1 - angularDrag * dt);
                transform.position += velocity * dt;
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            }
            force = torque = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class MeshCollider : Collider { }

    /// <summary>size is the stand-in's mesh size; bounds scale it by the object's own scale and turn it with the
    /// object, giving the box that holds it in world axes.</summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public Vector3 size = Vector3.one;

        public Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.localScale);
                Quaternion r = transform.rotation;
                Vector3 x = r * new Vector3(s.x, 0, 0), y = r * new Vector3(0, s.y, 0), z = r * new Vector3(0, 0, s.z);
                return new Bounds(transform.position, new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                    Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Texture2D mainTexture;
    }

    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() { Console.WriteLine("sound: " + (clip != null ? clip.name : name)); }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    /// <summary>Plays nothing: triggers are accepted and dropped.</summary>
    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
    }
}
