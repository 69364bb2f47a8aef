/*
 * Exercises grabbing, using, pocketing and dropping items through named inputs on the left and
 * right hands. Each result is read from the item's GrabbedBy, parent and layer, and from the
 * hand's gesture and finger rotations. Grab aims at the item and leaves the button down, so a test
 * releases before the next grab or drop. A scene built for owner 1 stands for a remote player.
 */
using UnityEngine;
using Xunit;
using static GestureTarget.Gesture;

public class HandTests : SceneTests
{
    [Fact]
    public void GrabbingAPhysicsItemHoldsItInTheHand()
    {
        Grab(_scene.Box);
        Assert.Same(_scene.Left, _scene.Box.GrabbedBy);
        Assert.Same(_scene.Left.transform, _scene.Box.transform.parent);
        Assert.Equal(Hold, _scene.Left.GestureSystem.CurrentGesture);
        Assert.Equal(_scene.Box.FingerRotations, Fingers(_scene.Left));
        // A held item moves to the Player layer; the drop test expects it back on layer 0.
        Assert.Equal(LayerMask.NameToLayer("Player"), _scene.Box.gameObject.layer);
    }

    [Fact]
    public void GrabbingALockOnItemLocksTheHandToIt()
    {
        // The lever is given a 90-degree yaw as its grab rotation before the grab; the hand must
        // then lock, turn its gesture system off, and place the lever at the hand's GrabAnchor
        // point.
        Host.Set(_scene.Lever, "GrabRotation", Quaternion.Euler(0f, 90f, 0f));
        Grab(_scene.Lever);
        Assert.True(_scene.Left.GetComponent<LockOnHand>().IsLocked);
        Assert.False(_scene.Left.GestureSystem.enabled);
        Assert.True(_scene.Lever.transform.position == _scene.Left.transform.TransformPoint(_scene.Lever.GrabAnchor));
    }

    [Fact]
    public void GrabbingNothingReachesAndReleasingRetracts()
    {
        // Pressing grab while aiming where no item is placed gives Reach, and releasing returns
        // the hand to Default.
        _scene.Aim(new Vector3(0f, 0.8f, -5f));
        Press("grab left");
        Assert.Equal(Reach, _scene.Left.GestureSystem.CurrentGesture);
        Release("grab left");
        Assert.Equal(Default, _scene.Left.GestureSystem.CurrentGesture);
    }

    [Fact]
    public void ASecondPressAndReleaseDropsTheItem()
    {
        Quaternion[] rest = Fingers(_scene.Left);
        Grab(_scene.Box);
        // The release after Grab keeps the box; only the following full press and release drop it,
        // and the fingers must return to the rotations captured before the grab.
        Release("grab left");
        Tap("grab left");
        Assert.Null(_scene.Box.GrabbedBy);
        Assert.Null(_scene.Box.transform.parent);
        Assert.Equal(0, _scene.Box.gameObject.layer);
        Assert.Equal(Default, _scene.Left.GestureSystem.CurrentGesture);
        Assert.Equal(rest, Fingers(_scene.Left));
    }

    [Fact]
    public void UsingAHeldItemRunsItsUseAndStopUseEvents()
    {
        Grab(_scene.Box);
        Press("use left");
        Assert.True(_scene.Box.GetComponent<Light>().enabled);
        Release("use left");
        Assert.False(_scene.Box.GetComponent<Light>().enabled);
    }

    [Fact]
    public void PocketStoresTheHeldItemAndAnEmptyHandRetrievesIt()
    {
        Grab(_scene.Box);
        Tap("pocket left");
        Assert.Same(_scene.LeftPocket, _scene.Box.transform.parent);
        Assert.Null(_scene.Box.GrabbedBy);
        Assert.Equal(Default, _scene.Left.GestureSystem.CurrentGesture);
        Tap("pocket left");
        Assert.Same(_scene.Left.transform, _scene.Box.transform.parent);
        Assert.Equal(Hold, _scene.Left.GestureSystem.CurrentGesture);
    }

    [Fact]
    public void AFullPocketRefusesAndAnEmptyOneRetrievesNothing()
    {
        // A pocket tap with nothing held and nothing pocketed must leave every item unheld.
        Tap("pocket left");
        Assert.DoesNotContain(_scene.Items, item => item.GrabbedBy != null);
        Grab(_scene.Box);
        // With the box pocketed, the pocket refuses the ball, so the ball stays in the hand.
        Tap("pocket left");
        Release("grab left");
        Grab(_scene.Ball);
        Tap("pocket left");
        Assert.Same(_scene.Left.transform, _scene.Ball.transform.parent);
        Assert.Same(_scene.LeftPocket, _scene.Box.transform.parent);
    }

    [Fact]
    public void AGrabIsRefusedForAnItemHeldElsewhereOutOfRangeOrOnThePlayerLayer()
    {
        Grab(_scene.Box);
        // The right hand cannot take the box from the left and stays in Reach.
        Grab(_scene.Box, "right");
        Assert.Same(_scene.Left, _scene.Box.GrabbedBy);
        Assert.Equal(Reach, _scene.Right.GestureSystem.CurrentGesture);
        Release("grab right");
        // At z = -4 the ball is expected to be out of range; at -2 it is in range but on the
        // Player layer, and both grabs are refused.
        _scene.Ball.transform.position = new Vector3(0f, 0.8f, -4f);
        Grab(_scene.Ball, "right");
        Assert.Null(_scene.Ball.GrabbedBy);
        Release("grab right");
        _scene.Ball.transform.position = new Vector3(0f, 0.8f, -2f);
        _scene.Ball.gameObject.layer = LayerMask.NameToLayer("Player");
        Grab(_scene.Ball, "right");
        Assert.Null(_scene.Ball.GrabbedBy);
        Assert.Equal(Reach, _scene.Right.GestureSystem.CurrentGesture);
    }

    [Fact]
    public void UnboundAndRemoteHandsIgnoreTheirInputs()
    {
        // An unbound hand ignores grab, and in the remote scene neither grab nor switch has any
        // effect, so the player never swings.
        _scene.Left.Unbind();
        Grab(_scene.Box);
        Assert.Null(_scene.Box.GrabbedBy);
        var remote = new Scene(1);
        Grab(remote.Box);
        remote.Inputs["switch"].Press();
        Assert.Null(remote.Box.GrabbedBy);
        Assert.False(remote.Root.GetComponent<PlayerMovement>().IsSwinging);
    }
}
