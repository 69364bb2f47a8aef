// Stand-in for the Unity engine's physics queries, over the sphere colliders of live objects. There
// are no dynamics: no forces and no contacts.
using System;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine;

public struct RaycastHit
{
    public Collider collider { get; internal set; }
    public Transform transform => collider.transform;
    public Vector3 point { get; internal set; }
    // Points out of the surface.
    public Vector3 normal { get; internal set; }
}

public static class LayerMask
{
    /// <summary>
    /// Only Default is defined here, so a built-in name such as UI gets a new layer from 8 instead
    /// of its fixed one, and an unknown name never gives -1 as it does in Unity.
    /// </summary>
    private static readonly Dictionary<string, int> _layers = new Dictionary<string, int> { ["Default"] = 0 };

    // A name first seen takes the next free layer from 8, as the project's layer settings would.
    public static int NameToLayer(string layerName) =>
        _layers.TryGetValue(layerName, out int layer) ? layer : _layers[layerName] = _layers.Count + 7;

    public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, layerName) => mask | 1 << NameToLayer(layerName));
}

public static class Physics
{
    private static readonly HashSet<(Collider, Collider)> _ignored = new HashSet<(Collider, Collider)>();

    /// <summary>
    /// In this stub the default mask of -1 takes in every layer, while Unity's default,
    /// Physics.DefaultRaycastLayers, leaves out the Ignore Raycast layer.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1) =>
        SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);

    // The nearest collider that the swept sphere meets, leaving out those it starts inside.
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
    {
        hitInfo = default;
        N.Vector3 ahead = N.Vector3.Normalize(direction);
        foreach (Collider collider in Colliders(layerMask))
        {
            N.Vector3 fromCentre = origin - collider.transform.position;
            float reach = collider.Radius + radius, along = N.Vector3.Dot(fromCentre, ahead);
            float outside = fromCentre.LengthSquared() - reach * reach, square = along * along - outside;
            if (outside <= 0f || square < 0f) continue;
            float distance = -along - MathF.Sqrt(square);
            if (distance < 0f || distance > maxDistance) continue;
            maxDistance = distance;
            N.Vector3 normal = (fromCentre + ahead * distance) / reach;
            hitInfo = new RaycastHit { collider = collider, normal = normal, point = collider.transform.position + (Vector3)normal * collider.Radius };
        }
        return hitInfo.collider != null;
    }

    public static bool CheckSphere(Vector3 position, float radius, int layerMask = -1) =>
        Colliders(layerMask).Any(collider => N.Vector3.Distance(position, collider.transform.position) < collider.Radius + radius);

    public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
    {
        // Unity throws for a destroyed collider.
        if (collider1 == null || collider2 == null) throw new ArgumentNullException();
        _ignored.Remove((collider2, collider1));
        if (ignore) _ignored.Add((collider1, collider2));
        else _ignored.Remove((collider1, collider2));
    }

    public static bool GetIgnoreCollision(Collider collider1, Collider collider2) =>
        _ignored.Contains((collider1, collider2)) || _ignored.Contains((collider2, collider1));

    private static IEnumerable<Collider> Colliders(int layerMask) => GameObject.live
        .Where(made => (layerMask & 1 << made.layer) != 0)
        .SelectMany(made => made.components).OfType<Collider>().Where(collider => collider.enabled);
}
