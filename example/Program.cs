/*
 * Reads commands from standard input until it ends and uses them to drive one Scene. A command can
 * press or release a named input action, aim at a point, or wait some frames. After each accepted
 * command it prints each hand's state and then the player's state. Any other line prints only the
 * usage.
 */
using System;
using System.Linq;
using UnityEngine;

const string Usage = "usage: press|release grab|use|pocket left|right, press|release switch, aim X Y Z, wait N";
var scene = new Scene();
Console.WriteLine($"light {scene.Light.color}, badge {scene.Badge.color}, trim {scene.Trim.color}");
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Every word after the first becomes a number, or NaN when it does not parse, so aim rejects a
    // bad coordinate with one check; "aim 1 x 2" gives [1, NaN, 2].
    float[] numbers = words.Skip(1).Select(word => float.TryParse(word, out float number) ? number : float.NaN).ToArray();
    // The rest of the line, joined by single spaces, must be a key of Inputs, such as "grab left"
    // or "switch"; repeated spaces in the input collapse away.
    if (words.Length > 1 && (words[0] == "press" || words[0] == "release")
        && scene.Inputs.TryGetValue(string.Join(' ', words.Skip(1)), out var action))
    {
        if (words[0] == "press") action.Press(); else action.Release();
        // Two host frames let FixedUpdate and Update react to the change before the report reads
        // it.
        scene.Frames(2);
    }
    else if (words.Length == 4 && words[0] == "aim" && !numbers.Any(float.IsNaN))
    {
        scene.Aim(new Vector3(numbers[0], numbers[1], numbers[2]));
        scene.Frames(2);
    }
    else if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out int frames) && frames >= 0)
    {
        scene.Frames(frames);
    }
    else
    {
        Console.WriteLine(Usage);
        continue;
    }
    foreach (GrabHand hand in new[] { scene.Left, scene.Right })
    {
        var joint = hand.GetComponent<SpringJoint>();
        Console.WriteLine($"{hand.name}: {hand.GestureSystem.CurrentGesture}, holds {Find(item => item.GrabbedBy == hand)}, "
            + $"gestures {OnOff(hand.GestureSystem.enabled)}, locked {OnOff(hand.GetComponent<LockOnHand>().IsLocked)}, "
            + $"grappled {OnOff(hand.GetComponent<GrappleHand>().IsGrappled)}, spring {joint.spring}/{joint.damper}, "
            + $"collider {OnOff(hand.GetComponent<Collider>().enabled)}");
    }
    Console.WriteLine($"player: {(scene.Root.GetComponent<PlayerMovement>().IsSwinging ? "swinging" : "walking")}, "
        + $"left pocket {Find(item => item.transform.parent == scene.LeftPocket)}, "
        + $"right pocket {Find(item => item.transform.parent == scene.RightPocket)}, "
        + $"pelvis yaw {scene.Pelvis.rotation.eulerAngles.y:0}, lit {Find(item => item.GetComponent<Light>().enabled)}");
}

// Names the first of box, ball and lever that passes the test, or "nothing".
string Find(Func<Grabbable, bool> test) => scene.Items.FirstOrDefault(test)?.name ?? "nothing";
static string OnOff(bool on) => on ? "on" : "off";
