// Stand-in for the Unity engine: the built-in components that the game uses. Nothing is drawn and
// no body moves by itself; colliders are spheres for the physics queries.
using System.Linq;

namespace UnityEngine;

public abstract class Collider : Component
{
    public bool enabled { get; set; } = true;
    internal abstract float Radius { get; }
}

public class SphereCollider : Collider
{
    public float radius { get; set; } = 0.5f;
    internal override float Radius => radius;
}

public class CharacterController : Collider
{
    public float radius { get; set; } = 0.5f;
    internal override float Radius => radius;
}

public class Rigidbody : Component
{
    public bool isKinematic { get; set; }
}

public class SpringJoint : Component
{
    public float spring { get; set; }
    public float damper { get; set; }
}

public class Light : Behaviour
{
    public Color color { get; set; }
}

public class Camera : Behaviour
{
    // The first enabled camera.
    public static Camera main => GameObject.live.Select(made => made.GetComponent<Camera>())
        .FirstOrDefault(camera => camera != null && camera.enabled);
}
