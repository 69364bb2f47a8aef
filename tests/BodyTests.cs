/*
 * Checks body behaviour in a test scene by driving it through frames and reading back component
 * state. It covers a hand collider that switches off while an obstacle overlaps it, owner colours,
 * which player's ParentFollower stays on, and how the pelvis follows the upper half's yaw.
 */
using UnityEngine;
using Xunit;

public class BodyTests : SceneTests
{

    [Fact]
    public void AHandPhasesThroughAnObstacleAndComesBackOnceClear()
    {
        Collider hand = _scene.Left.GetComponent<Collider>();
        var obstacle = new GameObject("obstacle");
        obstacle.AddComponent<SphereCollider>().radius = 0.05f;
        // At 0.7 of the hand's position the obstacle lies on the line from the world origin to the
        // hand, and one frame must be enough to turn the hand's collider off.
        obstacle.transform.position = hand.transform.position * 0.7f;
        _scene.Frames(1);
        Assert.False(hand.enabled);
        obstacle.transform.position = hand.transform.position;
        _scene.Frames(1);
        Assert.False(hand.enabled);
        Object.Destroy(obstacle);
        _scene.Frames(1);
        Assert.True(hand.enabled);
    }

    [Fact]
    public void IdentityColoursTakeTheOwnersPaletteEntry()
    {
        // A scene built for owner 1 must show index 1 of each palette on its light, badge and
        // trim.
        var remote = new Scene(1);
        Assert.Equal(IdentityManager.PalettePrimary[1], remote.Light.color);
        Assert.Equal(IdentityManager.PalettePrimary[1], remote.Badge.color);
        Assert.Equal(IdentityManager.PaletteSecondary[1], remote.Trim.color);
    }

    [Fact]
    public void OnlyTheLocalPlayersParentFollowerStaysOn()
    {
        _scene.Root.SetParent(new GameObject("platform").transform);
        _scene.Frames(2);
        Assert.True(_scene.Root.GetComponent<ParentFollower>().enabled);
        Assert.False(new Scene(1).Root.GetComponent<ParentFollower>().enabled);
    }

    private void Twist(float yaw) => _scene.UpperHalf.rotation = Quaternion.Euler(0f, yaw, 0f);
    private float PelvisYaw => _scene.Pelvis.rotation.eulerAngles.y;

    [Fact]
    public void ThePelvisClampsTheTwistThenRealignsInSteps()
    {
        Twist(40f);
        _scene.Frames(3);
        Assert.Equal(0f, PelvisYaw, 2);
        // The pelvis stays at 0 while the root is still, then moves 5 degrees a frame once the
        // root moves, so it reaches 40 within ten frames.
        _scene.Root.position += Vector3.right;
        _scene.Frames(1);
        Assert.Equal(5f, PelvisYaw, 2);
        _scene.Frames(10);
        Assert.Equal(40f, PelvisYaw, 2);
        // The expected 75 after twisting to 130 means the gap is cut to 55 degrees, and steps of 5
        // then carry the pelvis from 80 to 130 in ten of the twelve frames, leaving the upper
        // half's local yaw at 0.
        Twist(130f);
        _scene.Frames(1);
        Assert.Equal(75f, PelvisYaw, 2);
        _scene.Frames(1);
        Assert.Equal(80f, PelvisYaw, 2);
        _scene.Frames(12);
        Assert.Equal(130f, PelvisYaw, 2);
        Assert.Equal(0f, _scene.UpperHalf.localRotation.eulerAngles.y, 2);
    }
}
