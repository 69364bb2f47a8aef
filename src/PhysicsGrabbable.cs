using UnityEngine;

/// <summary>
/// Kinematic while held, so it rides the hand or the pocket.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class PhysicsGrabbable : Grabbable
{
    private Rigidbody _body;

    void Awake()
    {
        _body = GetComponent<Rigidbody>();
    }

    public override void OnGrabLocal()
    {
        _body.isKinematic = true;
    }

    public override void OnDrop(bool verified)
    {
        _body.isKinematic = false;
    }
}
