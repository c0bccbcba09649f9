// Stand-in for the Unity engine, which can't be had here: the members that the add-ons in src/ call,
// written from those calls, and what the host in FlightScene.cs needs to run them. Vectors keep
// doubles, since the home body's centre lies 600 km from the vessel.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public double x, y, z;
        public Vector3(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public static readonly Vector3 up = new Vector3(0, 1, 0);
        public double this[int i] => i == 0 ? x : i == 1 ? y : z;
        public double magnitude => Math.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// A zero vector gives NaN parts here, while Unity's normalized gives the zero vector for
        /// very small magnitudes.
        /// </summary>
        public Vector3 normalized => this * (1 / magnitude);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator *(Vector3 a, double d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(double d, Vector3 a) => a * d;
        public static double Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public override string ToString() => $"{x:0.00} {y:0.00} {z:0.00}";
    }

    public struct Quaternion
    {
        public double x, y, z, w;
        public Quaternion(double x, double y, double z, double w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(double angle, Vector3 axis)
        {
            var half = angle * Math.PI / 360;
            var a = axis.normalized * Math.Sin(half);
            return new Quaternion(a.x, a.y, a.z, Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        /// <summary>The rotation whose forward is along forward and whose up lies towards upwards.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            var f = forward.normalized;
            var r = Vector3.Cross(upwards, f);
            if (r.magnitude < 1e-9) r = Vector3.Cross(new Vector3(1, 0, 0), f);
            r = r.normalized;
            var u = Vector3.Cross(f, r);
            // The rotation matrix has the columns r, u and f.
            if (r.x + u.y + f.z > 0)
            {
                var s = Math.Sqrt(1 + r.x + u.y + f.z) * 2;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
            }
            if (r.x > u.y && r.x > f.z)
            {
                var s = Math.Sqrt(1 + r.x - u.y - f.z) * 2;
                return new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                var s = Math.Sqrt(1 + u.y - r.x - f.z) * 2;
                return new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            var t = Math.Sqrt(1 + f.z - r.x - u.y) * 2;
            return new Quaternion((f.x + r.z) / t, (f.y + u.z) / t, t / 4, (r.y - u.x) / t);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var axis = new Vector3(q.x, q.y, q.z);
            var t = 2 * Vector3.Cross(axis, v);
            return v + q.w * t + Vector3.Cross(axis, t);
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
    }

    public class Object
    {
        public string name;

        /// <summary>Takes a component off its object, or an object out of the scene, at once.</summary>
        public static void Destroy(Object obj)
        {
            // Unity destroys after the current Update loop and calls OnDestroy first; here the
            // removal is at once, nothing is called, and a removed object's child objects stay in
            // the scene.
            if (obj is Component component) component.gameObject.components.Remove(component);
            else GameObject.scene.Remove((GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        /// <summary>The objects of the loaded scene, in the order they were made.</summary>
        public static readonly List<GameObject> scene = new List<GameObject>();
        public readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        /// <summary>
        /// Only the flag changes: Unity also calls OnEnable or OnDisable and deactivates the
        /// children, which stay active here.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public Component AddComponent(Type componentType)
        {
            // Unity runs Awake and OnEnable inside AddComponent; nothing is called here.
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() where T : Component => GetComponent<T>() ?? scene
            .Where(child => child.transform.parent == transform)
            .Select(child => child.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>A pose relative to the parent; a child moves and turns with its parent.</summary>
    public class Transform : Component
    {
        private Transform _parent;
        /// <summary>
        /// No scale is kept, unlike Unity's Transform.
        /// </summary>
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>Setting the parent keeps the world pose.</summary>
        public Transform parent
        {
            get => _parent;
            set { var p = position; var r = rotation; _parent = value; position = p; rotation = r; }
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * new Vector3(0, 0, 1);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
    }

    public enum KeyCode { LeftShift, LeftControl }

    /// <summary>The player's input, set by the host for one frame and cleared after it.</summary>
    public static class Input
    {
        public static readonly HashSet<int> mouseButtons = new HashSet<int>();
        public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static bool GetMouseButton(int button) => mouseButtons.Contains(button);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        /// <summary>
        /// Any axis not set this frame reads 0, while Unity throws for a name missing from its
        /// input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0f;
        internal static void Clear() { mouseButtons.Clear(); keysUp.Clear(); axes.Clear(); }
    }

    /// <summary>A box of the given size, centred on its object and lined up with the world's axes.</summary>
    public class BoxCollider : Component
    {
        public Vector3 size;
    }

    public static class Physics
    {
        /// <summary>True when the ray meets an active box collider within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            var d = direction.normalized;
            foreach (var box in GameObject.scene.Where(g => g.activeSelf).Select(g => g.GetComponent<BoxCollider>()).Where(b => b != null))
            {
                // enter starts at 0, so a ray starting inside a box counts as a hit, which Unity's
                // Raycast does not report.
                double enter = 0, exit = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    double from = origin[i] - box.transform.position[i], half = box.size[i] / 2;
                    if (d[i] == 0) { if (Math.Abs(from) > half) exit = -1; continue; }
                    double t1 = (-half - from) / d[i], t2 = (half - from) / d[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter <= exit) return true;
            }
            return false;
        }
    }

    /// <summary>No physics is integrated: the last force is kept so that it can be shown.</summary>
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 lastForce;
        /// <summary>
        /// Each call replaces the last force, while Unity adds up the forces of a step and also
        /// turns the body by their torque.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { lastForce = force; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black => new Color(0, 0, 0, 1);
        public override string ToString() => $"({r}, {g}, {b}, {a})";
    }

    public enum FogMode { ExponentialSquared }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor;
        public static float fogDensity;
        public static float fogStartDistance;
        public static float fogEndDistance;
        public static FogMode fogMode;
    }

    public enum CameraClearFlags { Skybox, Depth }

    public class Camera : Component
    {
        /// <summary>
        /// Set by the host, where Unity's Camera.main finds the enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main;
        public CameraClearFlags clearFlags;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
