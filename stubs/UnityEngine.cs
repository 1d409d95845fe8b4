// Stand-in for the Unity engine's API, which can't run here: only the members that the project's code
// and the example call, with the plain behaviour that ../shared/DESIGN.md gives them. Not the engine.
namespace UnityEngine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Base of all that the engine holds.
    /// </summary>
    public class Object
    {
        /// <summary>
        /// Every object keeps its own name in this stub, unlike Unity, where a component's name is
        /// the name of its game object.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// A component leaves its object; a game object leaves the world with its children.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Removal takes effect at once in this stub, unlike Unity, which destroys objects only
            // after the current Update loop. A destroyed component here also doesn't compare equal
            // to null as in Unity, so callers must look it up again with GetComponent.
            Component component = obj as Component;
            if (component != null)
            {
                component.gameObject.m_components.Remove(component);
                return;
            }

            Transform transform = ((GameObject)obj).transform;
            GameObject.m_world.Remove(transform.gameObject);
            foreach (GameObject child in GameObject.m_world.Where(o => o.transform.parent == transform).ToList())
            {
                Destroy(child);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class GameObject : Object
    {
        /// <summary>
        /// The live game objects: the one world of this process.
        /// </summary>
        internal static readonly List<GameObject> m_world = new List<GameObject>();

        internal readonly List<Component> m_components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            m_components.Add(transform);
            m_world.Add(this);
        }

        public int layer { get; set; }

        public Transform transform { get; }

        /// <summary>
        /// Adds a component and calls its Awake, if it has one.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            T component = Activator.CreateInstance<T>();
            component.gameObject = this;
            m_components.Add(component);
            // Only Awake is called in this stub, unlike Unity, which also calls OnEnable at once
            // and Start before the component's first Update.
            Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Calls the method, public or not, on each component that has it.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in m_components.ToList())
            {
                // When no component has the method, nothing happens in this stub, while Unity's
                // SendMessage by default logs an error when nothing receives the message.
                Call(component, methodName);
            }
        }

        private static void Call(Component component, string methodName)
        {
            component.GetType()
                .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, Type.EmptyTypes, null)
                ?.Invoke(component, null);
        }
    }

    /// <summary>
    /// Place and turn of an object: rotation about z only, no scale.
    /// </summary>
    public sealed class Transform : Component
    {
        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Vector3 localEulerAngles { get; set; }

        public Vector3 position => parent == null ? localPosition : parent.position + Turn(localPosition, parent.Angle);

        private float Angle => localEulerAngles.z + (parent == null ? 0f : parent.Angle);

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            float worldAngle = Angle;
            this.parent = parent;
            if (worldPositionStays)
            {
                float parentAngle = parent == null ? 0f : parent.Angle;
                localPosition = Turn(parent == null ? worldPosition : worldPosition - parent.position, -parentAngle);
                localEulerAngles = new Vector3(localEulerAngles.x, localEulerAngles.y, worldAngle - parentAngle);
            }
        }

        private static Vector3 Turn(Vector3 vector, float degrees)
        {
            double radians = degrees * Math.PI / 180;
            return new Vector3((float)(vector.x * Math.Cos(radians) - vector.y * Math.Sin(radians)),
                (float)(vector.x * Math.Sin(radians) + vector.y * Math.Cos(radians)), vector.z);
        }
    }

    /// <summary>
    /// An orthographic, unrotated camera looking along +z, a hundred pixels a unit.
    /// </summary>
    public sealed class Camera : Component
    {
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            return new Vector3((position.x - camera.x) * 100f, (position.y - camera.y) * 100f, position.z - camera.z);
        }
    }

    /// <summary>
    /// An axis-aligned box at the object's position plus its center.
    /// </summary>
    public sealed class BoxCollider : Component
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Gets whether the ray meets the box, and how far from its origin.
        /// </summary>
        internal bool Meets(Vector3 origin, Vector3 direction, out float distance)
        {
            Vector3 min = transform.position + center - size / 2f;
            Vector3 max = min + size;
            float far = float.MaxValue;
            distance = 0f;
            return Slab(origin.x, direction.x, min.x, max.x, ref distance, ref far)
                && Slab(origin.y, direction.y, min.y, max.y, ref distance, ref far)
                && Slab(origin.z, direction.z, min.z, max.z, ref distance, ref far);
        }

        private static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (direction == 0f)
            {
                return origin >= min && origin <= max;
            }

            float first = (min - origin) / direction;
            float second = (max - origin) / direction;
            near = Math.Max(near, Math.Min(first, second));
            far = Math.Min(far, Math.Max(first, second));
            return near <= far;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hitInfo;
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>
        /// Finds the nearest live box on a layer in the mask that the ray meets within the distance.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            foreach (GameObject gameObject in GameObject.m_world.Where(o => (layerMask & (1 << o.layer)) != 0))
            {
                BoxCollider box = gameObject.GetComponent<BoxCollider>();
                float distance;
                // A ray that starts inside a box meets it at distance 0 in this stub, unlike
                // Unity, whose raycasts don't detect colliders that contain their origin.
                if (box != null && box.Meets(origin, direction, out distance) && distance <= nearest)
                {
                    nearest = distance;
                    hitInfo.transform = gameObject.transform;
                }
            }

            return hitInfo.transform != null;
        }
    }

    public struct LayerMask
    {
        private int m_value;

        public static implicit operator int(LayerMask mask) => mask.m_value;

        public static implicit operator LayerMask(int value) => new LayerMask { m_value = value };
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 one => new Vector2(1f, 1f);

        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public Vector2 normalized => magnitude > 1E-05f ? this / magnitude : new Vector2();

        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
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

        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public Vector3 normalized => magnitude > 1E-05f ? this / magnitude : new Vector3();

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        public static float Sign(float f) => f >= 0f ? 1f : -1f;

        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
    }

    /// <summary>
    /// deltaTime can be set and starts at a fixed sixtieth of a second in this stub, unlike Unity,
    /// where it is read-only and measured by the engine each frame.
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// The frame's time in seconds; the host sets it.
        /// </summary>
        public static float deltaTime { get; set; } = 1f / 60f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private UnityAction m_listeners;

        public void AddListener(UnityAction call) => m_listeners += call;

        public void Invoke() => m_listeners?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> m_listeners;

        public void AddListener(UnityAction<T0> call) => m_listeners += call;

        public void Invoke(T0 arg0) => m_listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.Networking
{
    /// <summary>
    /// Placeholder: the code names this namespace and calls nothing in it.
    /// </summary>
    public sealed class UnityWebRequest
    {
    }
}
