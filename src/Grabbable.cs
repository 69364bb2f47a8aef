using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An item a hand can hold. The hand locks onto it, unless it is a PhysicsGrabbable, which rides
/// the hand.
/// </summary>
public class Grabbable : NetworkBehaviour
{
    public GrabHand GrabbedBy { get; set; }
    public virtual bool CanBeGrabbed => GrabbedBy == null;
    [field: SerializeField] public Vector3 GrabAnchor { get; private set; }
    [field: SerializeField] public Quaternion GrabRotation { get; private set; } = Quaternion.identity;
    /// <summary>
    /// One local rotation per finger of the holding hand.
    /// </summary>
    [field: SerializeField] public Quaternion[] FingerRotations { get; private set; } = new Quaternion[0];
    [SerializeField]
    private UnityEvent _onUse = new UnityEvent();
    [SerializeField]
    private UnityEvent _onStopUse = new UnityEvent();

    public virtual void OnGrabLocal() { }

    public virtual void OnGrab() { }

    public virtual void OnDrop(bool verified) { }

    public virtual void OnUse()
    {
        _onUse.Invoke();
    }

    public virtual void OnStopUse()
    {
        _onStopUse.Invoke();
    }
}
