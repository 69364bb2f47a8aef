/*
 * Builds one networked player, three grabbable items and a grapple anchor, and registers each
 * input action under a short name in Inputs so the console loop can press it. Everything is made
 * inside Host.Load, so Add sets every serialized field before any Awake runs. The constructor then
 * runs one frame, so each Start, including the input binding, happens before the caller's first
 * command. A child is always made after its parent, because Make copies the parent's layer at
 * creation.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Plays the host's part: builds one player for a client id and the items around it, setting their
/// serialized fields as the prefabs would, and runs its first frame.
/// </summary>
public class Scene
{
    /// <summary>
    /// Keys are the names given to Input: "switch", plus "grab", "use" and "pocket", each followed
    /// by "left" or "right".
    /// </summary>
    public readonly Dictionary<string, InputAction> Inputs = new Dictionary<string, InputAction>();
    public Transform Root, Pelvis, UpperHalf, LeftPocket, RightPocket;
    public Camera Camera;
    public GrabHand Left, Right;
    public PhysicsGrabbable Box, Ball;
    public Grabbable Lever;
    public GrappleRelative Anchor;
    public Light Light;
    public Image Badge, Trim;

    public Scene(ulong clientId = 0)
    {
        // Drops the objects of any earlier Scene, so Frame runs only this one's behaviours.
        Host.Clear();
        Host.Load(() =>
        {
            BuildPlayer(clientId);
            BuildItems();
        });
        Host.Frame();
    }

    /// <summary>
    /// A new array on each read, in the order box, ball, lever.
    /// </summary>
    public Grabbable[] Items => new Grabbable[] { Box, Ball, Lever };

    /// <summary>
    /// Turns the upper half (yaw) and the camera toward a world point, as the player's look does.
    /// </summary>
    public void Aim(Vector3 point)
    {
        Vector3 look = point - Camera.transform.position;
        // Only the horizontal part of the look turns the upper half, so it yaws but never pitches;
        // for a point at (1, 0.8, 1) seen from a camera at (0, 0.8, 0), that is a 45 degree yaw.
        UpperHalf.rotation = Quaternion.LookRotation(new Vector3(look.x, 0f, look.z));
        // The camera is aimed after its parent has turned, because turning the parent afterwards
        // would carry the camera off the point.
        Camera.transform.LookAt(point, Vector3.up);
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Frame();
        }
    }

    private void BuildPlayer(ulong clientId)
    {
        GameObject root = Make("player", null, Vector3.zero);
        // Set before any child is made, because Make gives each child its parent's layer at
        // creation; this puts the whole player on the Player layer.
        root.layer = LayerMask.NameToLayer("Player");
        Root = root.transform;
        // Makes clientId the owner that every network behaviour below the root reads through
        // GetComponentInParent.
        root.AddComponent<NetworkObject>().SpawnAsPlayerObject(clientId);
        root.AddComponent<CharacterController>().radius = 0.4f;
        LeftPocket = Make("left pocket", Root, new Vector3(-0.3f, -0.1f, 0f)).transform;
        RightPocket = Make("right pocket", Root, new Vector3(0.3f, -0.1f, 0f)).transform;
        Add<PlayerMovement>(root, "_switchInput", Input("switch"));
        Add<ParentFollower>(root);
        Add<ItemSystem>(root, "_leftPocket", LeftPocket, "_rightPocket", RightPocket);
        // Its Awake looks up PlayerMovement and ItemSystem on this object; the order of adding
        // does not matter, because Load runs all Awakes after the build.
        Add<PlayerComponents>(root);

        GameObject pelvis = Make("pelvis", Root, Vector3.zero);
        Pelvis = pelvis.transform;
        UpperHalf = Make("upper half", Pelvis, new Vector3(0f, 0.3f, 0f)).transform;
        Add<PelvisControl>(pelvis, "_upperHalf", UpperHalf,
            "_torso", Make("torso", UpperHalf, new Vector3(0f, 0.2f, 0f)).transform,
            "_leftConnector", Make("left connector", Pelvis, new Vector3(-0.1f, 0f, 0f)).transform,
            "_rightConnector", Make("right connector", Pelvis, new Vector3(0.1f, 0f, 0f)).transform,
            "_pelvisWidth", 0.2f, "_maxAngle", 60f, "_walkingMaxAngle", 20f, "_realignSpeed", 5f);
        Camera = Make("camera", UpperHalf, new Vector3(0f, 0.5f, 0f)).AddComponent<Camera>();
        // The hands are children of UpperHalf, so they turn with Aim.
        Left = BuildHand(true);
        Right = BuildHand(false);

        GameObject light = Make("light", UpperHalf, new Vector3(0f, 0.2f, 0.3f));
        Light = light.AddComponent<Light>();
        Add<IdentityLight>(light);
        GameObject badge = Make("badge", UpperHalf, new Vector3(0f, 0.2f, 0.3f));
        Badge = badge.AddComponent<Image>();
        Add<IdentityRecolor>(badge);
        GameObject trim = Make("trim", UpperHalf, new Vector3(0f, 0.2f, 0.3f));
        Trim = trim.AddComponent<Image>();
        // The trim differs from the badge only in that _isPrimary is false.
        Add<IdentityRecolor>(trim, "_isPrimary", false);
    }

    private GrabHand BuildHand(bool isLeft)
    {
        string side = isLeft ? "left" : "right";
        // The left and right hands mirror each other on x.
        float x = isLeft ? -0.3f : 0.3f;
        GameObject hand = Make(side + " hand", UpperHalf, new Vector3(x, 0.2f, 0.4f));
        hand.AddComponent<SphereCollider>().radius = 0.1f;
        hand.AddComponent<Rigidbody>();
        SpringJoint joint = hand.AddComponent<SpringJoint>();
        joint.spring = 50f;
        joint.damper = 5f;
        Add<HandReturn>(hand, "_detectionMax", 2f);
        Add<BigFingers>(hand, "_fingers", new[]
        {
            Make(side + " thumb", hand.transform, new Vector3(0f, 0.05f, 0.05f)).transform,
            Make(side + " finger", hand.transform, new Vector3(0f, 0f, 0.1f)).transform,
        });
        // Five positions in the order of GestureTarget.Gesture; the first, Default, equals the
        // spot where the hand was made, so the hand starts where it already is.
        GestureTarget gestures = Add<GestureTarget>(hand, "_gesturePositions", new[]
        {
            new Vector3(x, 0.2f, 0.4f), new Vector3(x, 0.4f, 0.9f), new Vector3(x, 0.2f, 0.6f),
            new Vector3(x, 0.5f, 0.5f), new Vector3(x, 0.8f, 0.9f),
        });
        // GrappleHand shares the same GestureTarget with GrabHand.
        Add<GrappleHand>(hand, "_gestureSystem", gestures, "_grappleLength", 20f, "_grappleRadius", 0.3f);
        return Add<GrabHand>(hand, "IsLeft", isLeft, "GestureSystem", gestures, "_grabRange", 3f,
            "_grabInput", Input("grab " + side), "_useInput", Input("use " + side), "_pocketInput", Input("pocket " + side));
    }

    private void BuildItems()
    {
        // PhysicsGrabbable requires a Rigidbody, so AddComponent adds one to the box and the ball
        // first; the lever, a plain Grabbable, gets none.
        Box = Item<PhysicsGrabbable>("box", new Vector3(0f, 0.8f, 2f));
        Ball = Item<PhysicsGrabbable>("ball", new Vector3(1.5f, 0.8f, 1.5f));
        Lever = Item<Grabbable>("lever", new Vector3(-1.5f, 0.8f, 1.5f));
        // The anchor has no Grabbable, so it is not part of Items.
        GameObject anchor = Make("anchor", null, new Vector3(0f, 6f, 4f));
        anchor.AddComponent<SphereCollider>().radius = 0.5f;
        anchor.AddComponent<NetworkObject>();
        Anchor = anchor.AddComponent<GrappleRelative>();
    }

    /// <summary>
    /// Using the item turns its light on; stopping turns it off.
    /// </summary>
    private static T Item<T>(string name, Vector3 position) where T : Grabbable
    {
        GameObject item = Make(name, null, position);
        item.AddComponent<SphereCollider>().radius = 0.2f;
        item.AddComponent<NetworkObject>();
        Light light = item.AddComponent<Light>();
        light.enabled = false;
        var onUse = new UnityEvent();
        onUse.AddListener(() => light.enabled = true);
        var onStopUse = new UnityEvent();
        onStopUse.AddListener(() => light.enabled = false);
        // Two finger rotations, matching the thumb and finger that BuildHand gives each hand;
        // BigFingers pairs them by index.
        return Add<T>(item, "GrabAnchor", new Vector3(0f, 0f, 0.15f), "_onUse", onUse, "_onStopUse", onStopUse,
            "FingerRotations", new[] { Quaternion.Euler(0f, 0f, 30f), Quaternion.Euler(60f, 0f, 0f) });
    }

    /// <summary>
    /// Registers a fresh action under the name, replacing any earlier action with the same name,
    /// and wraps it in a reference for a serialized field.
    /// </summary>
    private InputActionReference Input(string name) => InputActionReference.Create(Inputs[name] = new InputAction());

    /// <summary>
    /// A child takes its parent's layer.
    /// </summary>
    private static GameObject Make(string name, Transform parent, Vector3 localPosition)
    {
        // The layer is copied once, so a later change to the parent's layer does not reach
        // children that already exist.
        var made = new GameObject(name) { layer = parent == null ? 0 : parent.gameObject.layer };
        made.transform.SetParent(parent);
        // Set after SetParent, which keeps the fresh object's world pose at the origin, so the
        // offset is taken relative to the parent.
        made.transform.localPosition = localPosition;
        return made;
    }

    /// <summary>
    /// Adds a component and sets its serialized fields from name and value pairs.
    /// </summary>
    private static T Add<T>(GameObject target, params object[] fields) where T : Component
    {
        T added = target.AddComponent<T>();
        // Fields come as name and value pairs; a name that no class up the chain declares makes
        // Host.Set throw MissingFieldException.
        for (int i = 0; i < fields.Length; i += 2)
        {
            Host.Set(added, (string)fields[i], fields[i + 1]);
        }
        return added;
    }
}
