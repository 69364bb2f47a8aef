using UnityEngine;

/// <summary>
/// Because the character controller acts like the player is inside of the child to relative objects, fix it sloppily
/// by forcing it to check moving objects for collision against the player (all props to Unity for this one).
/// </summary>
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(PlayerMovement))]
public class ParentFollower : MonoBehaviour
{
    private CharacterController _followingControl;
    private PlayerMovement _movement;

    private Vector3 _previousParental;

    void Start()
    {
        _followingControl = GetComponent<CharacterController>();
        _movement = GetComponent<PlayerMovement>();

        // Only the local player's controller is corrected.
        if (!_movement.IsLocalPlayer) { enabled = false; }
    }

    void FixedUpdate()
    {
        if (transform.parent != null)
        {
            // Turning the CharacterController off and on makes it pick up the parent's movement
            // since the last step. It is skipped while swinging. _previousParental starts at zero,
            // so the first step under a parent away from the origin also toggles it.
            if (!_movement.IsSwinging && (_previousParental != transform.parent.position))
            {
                _followingControl.enabled = false;
                _followingControl.enabled = true;
            }
            // The position is recorded even while swinging, so ending a swing does not trigger a
            // toggle.
            _previousParental = transform.parent.position;
        }
    }
}
