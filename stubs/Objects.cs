// Stand-in for the Unity engine: objects, components and the transform hierarchy. Scale is always one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute
{
    public readonly Type[] Types;

    public RequireComponent(params Type[] types)
    {
        Types = types;
    }
}

public class Object
{
    internal bool destroyed;
    public string name { get; set; }

    // A destroyed object equals null.
    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    // Destroys a GameObject with all that is below it.
    public static void Destroy(Object target)
    {
        // Unity destroys at the end of the frame, but this stub marks the object and everything
        // below it as destroyed at once, so it equals null and gets OnDisable immediately.
        // OnDestroy is never called. Passing a component throws on this cast, whereas Unity would
        // remove just that component.
        var made = (GameObject)target;
        foreach (Component component in made.transform.GetComponentsInChildren<Component>())
        {
            component.destroyed = component.gameObject.destroyed = true;
            if (component is Behaviour behaviour) Host.Refresh(behaviour);
        }
        made.transform.parent?.children.Remove(made.transform);
    }
}

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new List<GameObject>();
    internal static IEnumerable<GameObject> live => all.Where(made => !made.destroyed);
    internal readonly List<Component> components = new List<Component>();
    public int layer { get; set; }
    public Transform transform { get; }

    public GameObject(string name = null)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        all.Add(this);
    }

    // Adds the RequireComponent types that are missing first. Awake, then OnEnable, run at once,
    // or at the end of Host.Load.
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
        {
            foreach (Type needed in required.Types.Where(needed => !components.Any(needed.IsInstanceOfType)))
            {
                AddComponent(needed);
            }
        }
        var added = (Component)Activator.CreateInstance(type);
        added.name = name;
        added.gameObject = this;
        components.Add(added);
        if (added is Behaviour behaviour) Host.Wake(behaviour);
        return added;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    // Looks on this object, then on each parent up to the root.
    public T GetComponentInParent<T>()
    {
        for (Transform here = transform; here != null; here = here.parent)
        {
            if (here.GetComponent<T>() is { } found) return found;
        }
        return default;
    }

    /// <summary>
    /// includeInactive is ignored, since nothing in this stub can be inactive.
    /// </summary>
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
        Below(transform).SelectMany(below => below.gameObject.components.OfType<T>()).ToArray();

    private static IEnumerable<Transform> Below(Transform top) => top.children.SelectMany(Below).Prepend(top);
}

public class Behaviour : Component
{
    private bool _enabled = true;
    internal bool awake, live, started;

    // After Awake, a change runs OnEnable or OnDisable.
    public bool enabled
    {
        get => _enabled;
        set
        {
            _enabled = value;
            Host.Refresh(this);
        }
    }
}

public class MonoBehaviour : Behaviour { }

public class Transform : Component
{
    internal readonly List<Transform> children = new List<Transform>();
    public Transform parent { get; private set; }
    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.TransformPoint(localPosition);
        set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward => rotation * Vector3.forward;

    // Keeps the world pose.
    public void SetParent(Transform newParent)
    {
        Vector3 worldPosition = position;
        Quaternion worldRotation = rotation;
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
        SetPositionAndRotation(worldPosition, worldRotation);
    }

    public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
    {
        position = newPosition;
        rotation = newRotation;
    }

    public void SetLocalPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
    {
        localPosition = newPosition;
        localRotation = newRotation;
    }

    public Vector3 TransformPoint(Vector3 point) => rotation * point + position;
    public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);
    public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
    public void LookAt(Vector3 worldPoint, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPoint - position, worldUp);

    // Turns in local space.
    public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers.x, eulers.y, eulers.z);
}
