/*
 * Covers the swing mode toggled by the switch input: what happens to a held item when it starts,
 * and how the left hand's grapple and lock-on latch onto targets, follow them and let go. Target
 * makes an object with a sphere collider. LatchAndMove grapples the object and then lifts it one
 * unit, so a test can see whether the hand follows. Expected hand positions are half a unit before
 * the target's centre along the camera's forward direction.
 */
using UnityEngine;
using Xunit;
using static GestureTarget.Gesture;

public class SwingTests : SceneTests
{
    private LockOnHand _lockOn => _scene.Left.GetComponent<LockOnHand>();
    private GrappleHand _grapple => _scene.Left.GetComponent<GrappleHand>();

    private static GameObject Target(Vector3 position)
    {
        var target = new GameObject("target");
        target.transform.position = position;
        target.AddComponent<SphereCollider>();
        return target;
    }

    [Fact]
    public void SwingingPocketsAPhysicsItemUntilTheSwingEndsAndDropsALockOnItem()
    {
        Grab(_scene.Box);
        Assert.False(_grapple.enabled);
        // Turning the swing on pockets a held physics item and enables the grapple; turning it off
        // returns the item to the hand in Hold and disables the grapple.
        Press("switch");
        Assert.Same(_scene.LeftPocket, _scene.Box.transform.parent);
        Assert.True(_grapple.enabled);
        Press("switch");
        Assert.Same(_scene.Left.transform, _scene.Box.transform.parent);
        Assert.Equal(Hold, _scene.Left.GestureSystem.CurrentGesture);
        Assert.False(_grapple.enabled);
        // The grab button is still down from Grab, so this tap drops the box; switching with the
        // lever held then drops it outright and leaves every finger at identity.
        Tap("grab left");
        Grab(_scene.Lever);
        Press("switch");
        Assert.Null(_scene.Lever.GrabbedBy);
        Assert.False(_lockOn.IsLocked);
        Assert.All(Fingers(_scene.Left), finger => Assert.Equal(Quaternion.identity, finger));
    }

    [Fact]
    public void TheGrappleLatchesOntoTheAnchorAndFollowsItUntilReleased()
    {
        var joint = _scene.Left.GetComponent<SpringJoint>();
        Press("switch");
        Transform anchor = _scene.Anchor.transform;
        _scene.Aim(anchor.position);
        Vector3 aim = _scene.Camera.transform.forward, hit = anchor.position - aim * 0.5f;
        // Run twice to show that latching works again after a release: spring 50 and damper 5
        // while grappled, both 0 once let go.
        for (int press = 0; press < 2; press++)
        {
            Press("grab left");
            _scene.Frames(2);
            Assert.True(_grapple.IsGrappled && _lockOn.IsLocked);
            Assert.Equal((50f, 5f), (joint.spring, joint.damper));
            Assert.True(_scene.Left.transform.position == hit);
            Release("grab left");
            Assert.Equal((0f, 0f), (joint.spring, joint.damper));
            Assert.False(_grapple.IsGrappled || _lockOn.IsLocked);
        }
        Press("grab left");
        _scene.Frames(1);
        // Moving the anchor one unit right moves the hand by the same unit, while the hand keeps
        // facing the original aim.
        anchor.position += Vector3.right;
        _scene.Frames(1);
        Assert.True(_scene.Left.transform.position == hit + Vector3.right);
        Assert.True(_scene.Left.transform.forward == aim);
    }

    [Fact]
    public void TheGrappleLatchesOnceAPressInANetworkObjectsSpaceOrInWorldSpace()
    {
        GameObject crate = Target(new Vector3(3f, 0.8f, 0.5f)), wall = Target(new Vector3(-3f, 0.8f, 0.5f));
        // Only the crate carries a NetworkObject, so the hand must rise with it after the lift,
        // while on the wall the hand must stay at the first hit.
        crate.AddComponent<Unity.Netcode.NetworkObject>();
        Press("switch");
        Vector3 onCrate = LatchAndMove(crate);
        _scene.Frames(1);
        Assert.True(_scene.Left.transform.position == onCrate + Vector3.up);
        Release("grab left");
        Vector3 onWall = LatchAndMove(wall);
        // The grab is still held from LatchAndMove, so aiming at the crate must not latch again
        // within the same press.
        _scene.Aim(crate.transform.position);
        _scene.Frames(2);
        Assert.True(_scene.Left.transform.position == onWall);
    }

    /// <summary>
    /// Grapples the middle of the target, then moves the target up; returns the point hit.
    /// </summary>
    private Vector3 LatchAndMove(GameObject target)
    {
        _scene.Aim(target.transform.position);
        Vector3 hit = target.transform.position - _scene.Camera.transform.forward * 0.5f;
        Press("grab left");
        _scene.Frames(1);
        target.transform.position += Vector3.up;
        return hit;
    }

    [Fact]
    public void ALockOnWhoseTargetIsDestroyedFreezesTheHandUntilUnlocked()
    {
        Grab(_scene.Lever);
        Vector3 held = _scene.Left.transform.position;
        // After the lever is destroyed, the lock stays on and the hand stays frozen where it was
        // until switching unlocks it and turns HandReturn on.
        Object.Destroy(_scene.Lever.gameObject);
        _scene.Frames(2);
        Assert.True(_lockOn.IsLocked && _scene.Left.transform.position == held);
        Press("switch");
        Assert.True(_scene.Left.GetComponent<HandReturn>().enabled);
    }

    [Fact]
    public void UnlockingRestoresTheIgnoredCollisionsAndHandReturn()
    {
        Collider hand = _scene.Left.GetComponent<Collider>(), lever = _scene.Lever.GetComponent<Collider>();
        Grab(_scene.Lever);
        // Locking onto the lever makes physics ignore hand-lever collisions and disables
        // HandReturn; the tap unlocks and reverses both.
        Assert.True(Physics.GetIgnoreCollision(hand, lever));
        Assert.False(_scene.Left.GetComponent<HandReturn>().enabled);
        Tap("grab left");
        Assert.False(Physics.GetIgnoreCollision(hand, lever));
        Assert.True(_scene.Left.GetComponent<HandReturn>().enabled);
    }
}
