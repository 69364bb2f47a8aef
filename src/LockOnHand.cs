/*
 * Pins a hand to a pose, either relative to a target transform or fixed in world space, and holds
 * it there every physics step. The ObjectLockedRPC overloads resolve a network reference on each
 * peer and pass it to ObjectLockedLocal. That method stores the pose, stops collisions with the
 * target's colliders and disables HandReturn. UnlockLocal reverses all three.
 */
using System;
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(HandReturn))]
public class LockOnHand : DesyncNetworkTransform
{
    public bool IsLocked { get; private set; }
    private Transform _lockTarget;
    private Vector3 _lockPosition;
    private Quaternion _lockRotation;

    /// <summary>
    /// Starts empty so UnlockLocal does nothing harmful before any lock.
    /// </summary>
    private Collider[] _ignoring = Array.Empty<Collider>();
    private Collider _lockOnCollider;

    private HandReturn _returner;

    private void Start()
    {
        _lockOnCollider = GetComponent<Collider>();
        _returner = GetComponent<HandReturn>();
    }

    void FixedUpdate()
    {
        if (IsLocked)
        {
            if (_lockTarget != null)
            {
                transform.SetPositionAndRotation(_lockTarget.TransformPoint(_lockPosition), _lockTarget.rotation * _lockRotation);
            }
            else
            {
                // A destroyed target compares equal to null through Unity's operator but not by
                // reference. The hand then keeps its current world pose instead of jumping to the
                // stored local offsets.
                if (!ReferenceEquals(_lockTarget, null))
                {
                    _lockPosition = transform.position;
                    _lockRotation = transform.rotation;
                }
                transform.SetPositionAndRotation(_lockPosition, _lockRotation);
            }
        }
    }

    [Rpc(SendTo.Everyone)]
    public void ObjectLockedRPC(NetworkBehaviourReference target, Vector3 sentPos, Quaternion sentRot)
    {
        // Each peer turns the reference back into its own copy of the object, so the local offsets
        // line up across peers.
        ObjectLockedLocal(((NetworkBehaviour)target).transform, sentPos, sentRot);
    }
    [Rpc(SendTo.Everyone)]
    public void ObjectLockedRPC(NetworkObjectReference target, Vector3 sentPos, Quaternion sentRot)
    {
        ObjectLockedLocal(((GameObject)target).transform, sentPos, sentRot);
    }
    [Rpc(SendTo.Everyone)]
    public void ObjectLockedRPC(Vector3 sentPos, Quaternion sentRot)
    {
        ObjectLockedLocal(null, sentPos, sentRot);
    }

    public void ObjectLockedLocal(Transform target, Vector3 localPos, Quaternion localRot)
    {
        IsLocked = true;
        _lockTarget = target;
        _lockPosition = localPos;
        _lockRotation = localRot;
        if (target != null)
        {
            // The list is kept so UnlockLocal can restore exactly these collider pairs.
            _ignoring = target.GetComponentsInChildren<Collider>();
            foreach (Collider collider in _ignoring)
            {
                Physics.IgnoreCollision(_lockOnCollider, collider);
            }
        }
        _returner.enabled = false;
        if (!IsOwner)
        {
            AllowDesync();
        }
    }

    [Rpc(SendTo.Everyone)]
    public void UnlockRPC()
    {
        UnlockLocal();
    }

    public void UnlockLocal()
    {
        IsLocked = false;
        foreach (Collider collider in _ignoring)
        {
            // A collider destroyed while locked has nothing to restore.
            if (collider != null)
            {
                Physics.IgnoreCollision(_lockOnCollider, collider, false);
            }
        }
        _ignoring = Array.Empty<Collider>();
        _returner.enabled = true;
        if (IsOwner)
        {
            Interpolate = false;
        }
    }
    /// <summary>
    /// Reports the transform as not server-authoritative, so the owner drives it.
    /// </summary>
    protected override bool OnIsServerAuthoritative()
    {
        return false;
    }
}
