using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's world is static, so one test runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTests
{
    protected readonly Scene _scene = new Scene();

    protected static Quaternion[] Fingers(GrabHand hand) =>
        hand.GetComponentsInChildren<Transform>().Skip(1).Take(2).Select(finger => finger.localRotation).ToArray();

    protected void Press(string input) => _scene.Inputs[input].Press();
    protected void Release(string input) => _scene.Inputs[input].Release();

    protected void Tap(string input)
    {
        Press(input);
        Release(input);
    }

    /// <summary>
    /// Aims at the item and presses grab; the button stays down.
    /// </summary>
    protected void Grab(Component item, string hand = "left")
    {
        _scene.Aim(item.transform.position);
        Press("grab " + hand);
        _scene.Frames(1);
    }
}
