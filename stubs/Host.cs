// Stand-in for the Unity engine: the host's own part, which the example and the tests play. It loads
// objects as a scene or prefab does, runs the player loop and sets serialized fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Host
{
    private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    private static List<Behaviour> _loading;

    // Runs build, then Awake and OnEnable for what it added, so that Awake sees the fields that
    // build set, as when a prefab is loaded.
    public static void Load(Action build)
    {
        _loading = new List<Behaviour>();
        build();
        List<Behaviour> loaded = _loading;
        _loading = null;
        loaded.ForEach(Wake);
    }

    // One frame: Start for each behaviour that has not started, then FixedUpdate, then Update.
    public static void Frame()
    {
        List<Behaviour> behaviours = GameObject.live.SelectMany(made => made.components).OfType<Behaviour>().ToList();
        foreach (Behaviour behaviour in behaviours.Where(behaviour => behaviour.live && !behaviour.started))
        {
            behaviour.started = true;
            Call(behaviour, "Start");
        }
        foreach (string message in new[] { "FixedUpdate", "Update" })
        {
            foreach (Behaviour behaviour in behaviours.Where(behaviour => behaviour.live))
            {
                Call(behaviour, message);
            }
        }
    }

    // Sets a field by the name the inspector shows; a [field: SerializeField] property goes by
    // its own name.
    public static void Set(object target, string name, object value)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, Declared) ?? type.GetField($"<{name}>k__BackingField", Declared);
            if (field == null) continue;
            field.SetValue(target, value);
            return;
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    // Forgets every object, as loading a new scene does.
    public static void Clear() => GameObject.all.Clear();

    internal static void Wake(Behaviour behaviour)
    {
        if (_loading != null)
        {
            _loading.Add(behaviour);
            return;
        }
        behaviour.awake = true;
        Call(behaviour, "Awake");
        Refresh(behaviour);
    }

    // Runs OnEnable or OnDisable where being enabled and alive has changed.
    internal static void Refresh(Behaviour behaviour)
    {
        bool live = behaviour.awake && behaviour.enabled && !behaviour.destroyed;
        if (live == behaviour.live) return;
        behaviour.live = live;
        Call(behaviour, live ? "OnEnable" : "OnDisable");
    }

    // Message methods are private, so they are looked up by name on each class up the chain.
    private static void Call(Behaviour behaviour, string message)
    {
        MethodInfo method = null;
        for (Type type = behaviour.GetType(); method == null && type != typeof(Behaviour); type = type.BaseType)
        {
            method = type.GetMethod(message, Declared, Type.EmptyTypes);
        }
        method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}

public static class Time
{
    public static float fixedDeltaTime => 0.02f;
}
