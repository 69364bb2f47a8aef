/*
 * Casts a grapple from the main camera, pins this hand through LockOnHand to whatever it hits,
 * then lets the SpringJoint pull. Grapple sets a flag and broadcasts the reach gesture. While that
 * flag is set, FixedUpdate casts every physics step until something is hit. It then locks the hand
 * and broadcasts SyncGrappleRPC(true), which restores the joint. Ungrapple broadcasts
 * SyncGrappleRPC(false), which unlocks the hand and slackens the joint.
 */
using UnityEngine;
using Unity.Netcode;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SpringJoint))]
[RequireComponent(typeof(LockOnHand))]
public class GrappleHand : NetworkBehaviour
{
    private LockOnHand _lockOn;
    [SerializeField]
    private GestureTarget _gestureSystem;

    [SerializeField]
    private float _grappleLength;
    [SerializeField]
    private float _grappleRadius;

    private SpringJoint _grappleJoint;
    private float _grappleSpring;
    private float _grappleDamper;

    public bool IsGrappled { get; private set; }
    private bool _isGrappling;

    void Awake()
    {
        _lockOn = GetComponent<LockOnHand>();
        _grappleJoint = GetComponent<SpringJoint>();
        // The inspector's spring and damper are saved here, because the joint runs at zero
        // strength until a hit and SyncGrappleRPC copies these values back.
        _grappleSpring = _grappleJoint.spring;
        _grappleDamper = _grappleJoint.damper;
        enabled = false;
    }
    void OnEnable()
    {
        _lockOn.UnlockLocal();
        _gestureSystem.enabled = true;
        _gestureSystem.CurrentGesture = GestureTarget.Gesture.Grapple;
    }
    void OnDisable()
    {
        _grappleJoint.spring = 0f;
        _grappleJoint.damper = 0f;
        _isGrappling = false;
        IsGrappled = false;
    }

    public void Grapple()
    {
        _isGrappling = true;
        ReachHandRPC();
    }
    public void Ungrapple()
    {
        _isGrappling = false;
        SyncGrappleRPC(false);
    }

    void FixedUpdate()
    {
        if (_isGrappling)
        {
            // The thin ray is tried first, and the sphere cast of _grappleRadius only when the ray
            // misses; both ignore the Player layer. With no hit the flag stays set and the cast
            // repeats next step.
            if (Physics.Raycast(Camera.main.transform.position, 
                Camera.main.transform.forward, out RaycastHit hit, _grappleLength, ~LayerMask.GetMask("Player")) || Physics.SphereCast(Camera.main.transform.position, _grappleRadius,
                Camera.main.transform.forward, out hit, _grappleLength, ~LayerMask.GetMask("Player")))
            {
                // A GrappleRelative parent wins over a NetworkObject parent. Either way, the hit
                // point and a rotation facing into the surface are sent in that object's local
                // space so each peer can follow it.
                NetworkBehaviour relativeObject = hit.transform.GetComponentInParent<GrappleRelative>();
                if (relativeObject != null)
                {
                    _lockOn.ObjectLockedRPC(relativeObject, relativeObject.transform.InverseTransformPoint(hit.point),
                        Quaternion.LookRotation(relativeObject.transform.InverseTransformDirection(-hit.normal), Vector3.up));
                }
                else
                {
                    NetworkObject networkedObject = hit.transform.GetComponentInParent<NetworkObject>();
                    if (networkedObject != null)
                    {
                        _lockOn.ObjectLockedRPC(networkedObject, networkedObject.transform.InverseTransformPoint(hit.point),
                            Quaternion.LookRotation(networkedObject.transform.InverseTransformDirection(-hit.normal), Vector3.up));
                    }
                    else
                    {
                        // Nothing networked was hit, so the world-space point and rotation are
                        // sent.
                        _lockOn.ObjectLockedRPC(hit.point, Quaternion.LookRotation(-hit.normal));
                    }
                }
                // Cleared before the broadcast so the cast stops after one lock.
                _isGrappling = false;
                SyncGrappleRPC(true);
            }
        }
    }

    [Rpc(SendTo.Everyone)]
    private void ReachHandRPC()
    {
        _gestureSystem.CurrentGesture = GestureTarget.Gesture.GrappleReach;
    }

    [Rpc(SendTo.Everyone)]
    private void SyncGrappleRPC(bool nowGrappled)
    {
        IsGrappled = nowGrappled;
        _gestureSystem.enabled = !nowGrappled;
        _gestureSystem.CurrentGesture = GestureTarget.Gesture.Grapple;
        if (nowGrappled)
        {
            _grappleJoint.spring = _grappleSpring;
            _grappleJoint.damper = _grappleDamper;
        }
        else
        {
            _lockOn.UnlockLocal();
            _grappleJoint.spring = 0f;
            _grappleJoint.damper = 0f;
        }
    }
}
