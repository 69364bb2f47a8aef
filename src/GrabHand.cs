/*
 * Runs one networked player hand that grabs, uses, pockets and retrieves items, and grapples
 * instead while the player swings. Input handlers run on the local client. A grab casts a ray from
 * the camera, claims the item at once, then asks the server to confirm. The server then broadcasts
 * the grab to every peer, taking the item from any hand that already holds it. _grabbedItem and
 * _grabVerified carry the held state across the handlers and RPCs. OnDisable assumes Start has
 * already stored the component set.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(GrappleHand), typeof(LockOnHand), typeof(BigFingers))]
public class GrabHand : NetworkBehaviour, IBindable {
	private PlayerComponents _componentSet;
	private LockOnHand _lockOn;
	private BigFingers _fingers;
	private GrappleHand _grapple;
	/// <summary>
	/// Picks which pocket slot ItemSystem uses for this hand.
	/// </summary>
	[field: SerializeField] public bool IsLeft { get; private set; }
	[field: SerializeField] public GestureTarget GestureSystem { get; private set; }
	[SerializeField] private InputActionReference _grabInput;
	[SerializeField] private InputActionReference _useInput;
	[SerializeField] private InputActionReference _pocketInput;
	[SerializeField] private float _grabRange;
	/// <summary>
	/// On the grabbing client this is set before the server confirms; it is null when the hand is
	/// empty.
	/// </summary>
	private Grabbable _grabbedItem;
	public bool IsGrabbed => _grabbedItem != null;

	private void Start() {
		_componentSet = GetComponentInParent<PlayerComponents>();
		// Subscribed so that starting or stopping a swing can drop, pocket or re-attach the held
		// item.
		_componentSet.Movement.OnSwitched += OnSwitchMovement;
		_lockOn = GetComponent<LockOnHand>();
		_fingers = GetComponent<BigFingers>();
		_grapple = GetComponent<GrappleHand>();
	}

	private void OnDisable() {
		_componentSet.Movement.OnSwitched -= OnSwitchMovement;
	}

	/// <summary>
	/// Pair each Bind with one Unbind, since a second Bind adds every handler again.
	/// </summary>
	public void Bind() {
		_grabInput.action.Enable();
		_grabInput.action.performed += OnGrabInput;
		_grabInput.action.canceled += OnRetractInput;

		_useInput.action.Enable();
		_useInput.action.performed += OnUseItem;
		_useInput.action.canceled += OnStopUseItem;

		_pocketInput.action.Enable();
		_pocketInput.action.performed += OnPocketItem;
	}

	public void Unbind() {
		_grabInput.action.Disable();
		_grabInput.action.performed -= OnGrabInput;
		_grabInput.action.canceled -= OnRetractInput;

		_useInput.action.Disable();
		_useInput.action.performed -= OnUseItem;
		_useInput.action.canceled -= OnStopUseItem;

		_pocketInput.action.Disable();
		_pocketInput.action.performed -= OnPocketItem;
	}
	
	/// <summary>
	/// While swinging, a grab press grapples. With an item already held, it only reaches. Otherwise
	/// it raycasts for a new item.
	/// </summary>
	public void OnGrabInput(InputAction.CallbackContext _) {
		if (!_componentSet.Movement.IsSwinging) {
			if (_grabbedItem != null) {
				ReachHandRPC();
				return;
			}

			// The mask leaves out the Player layer, so the player's own body and a held item
			// cannot block the ray.
			if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out var hit, _grabRange, ~LayerMask.GetMask("Player"))) {
				if (hit.collider.GetComponentInParent<Grabbable>() is { } newItem && newItem.CanBeGrabbed) {
					// The true argument includes inactive children, so the whole item moves to the
					// Player layer and later rays pass through it.
					foreach (var part in newItem.GetComponentsInChildren<Transform>(true)) {
						part.gameObject.layer = LayerMask.NameToLayer("Player");
					}
					_grabbedItem = newItem;
					// Blocks use and pocket until SyncGrabRPC comes back to this client.
					_grabVerified = false;
					newItem.GrabbedBy = this;
					newItem.OnGrabLocal();
					ShowInHand(newItem);
					VerifySyncGrabRPC(_grabbedItem);
					return;
				}
				// Hitting something that cannot be grabbed still plays the reach gesture, just as
				// a miss does.
				ReachHandRPC();
				return;
			}
			ReachHandRPC();
		} else {
			_grapple.Grapple();
		}
	}

	/// <summary>
	/// A press that picks up an item never sets Reach, so releasing it keeps the item. The next
	/// press reaches, and releasing that press drops the item.
	/// </summary>
	public void OnRetractInput(InputAction.CallbackContext _) {
		if (_componentSet.Movement.IsSwinging) {
			_grapple.Ungrapple();
			return;
		}

		if (GestureSystem.CurrentGesture == GestureTarget.Gesture.Reach) { // Reaching
			RetractHandRPC();
			if (_grabbedItem != null) { // Release
				// Cleared so a use-release still pending does not call OnStopUse on a later item.
				_wasUsing = false;
				SyncDropRPC();
			}
		}
	}

	/// <summary>
	/// False only while a local grab waits for the server's reply.
	/// </summary>
	private bool _grabVerified = true;
	
	[Rpc(SendTo.Server)]
	private void VerifySyncGrabRPC(NetworkBehaviourReference grabbedRef) {
		var grabbedItem = (Grabbable)grabbedRef;

		// If neither condition holds, no reply is sent and the requester's _grabVerified stays
		// false.
		if (IsOwnedByServer || grabbedItem.CanBeGrabbed) SyncGrabRPC(grabbedItem);
	}

	[Rpc(SendTo.Everyone)]
	private void SyncGrabRPC(NetworkBehaviourReference grabbedRef) {
		var grabbedItem = (Grabbable)grabbedRef;
		
		// On the requesting client the item is already held, so only OnGrab and the confirmation
		// remain.
		if (_grabbedItem == grabbedItem) {
			grabbedItem.OnGrab();
			_grabVerified = true;
			return;
		}
		// Another hand held the item, so that hand is reset to empty before this one takes it.
		if (grabbedItem.GrabbedBy != null) {
			grabbedItem.OnDrop(false);
			grabbedItem.GrabbedBy._grabbedItem = null;
			grabbedItem.GrabbedBy._grabVerified = true;
			grabbedItem.GrabbedBy._lockOn.UnlockLocal();
			grabbedItem.GrabbedBy.GestureSystem.enabled = true;
			grabbedItem.GrabbedBy.GestureSystem.CurrentGesture = GestureTarget.Gesture.Default;
			grabbedItem.GrabbedBy._fingers.ResetForceRotation();
			grabbedItem.GrabbedBy = null;
		}
		_grabbedItem = grabbedItem;
		grabbedItem.GrabbedBy = this;
		grabbedItem.OnGrabLocal();
		grabbedItem.OnGrab();
		foreach (var part in grabbedItem.GetComponentsInChildren<Transform>(true)) {
			// Peers put the item on OtherPlayer, while the grabbing client keeps it on Player.
			part.gameObject.layer = LayerMask.NameToLayer("OtherPlayer");
		}
		ShowInHand(grabbedItem);
	}

	/// <summary>
	/// Physics items snap the hand to the item's anchor pose and become children of the hand. Other
	/// items lock the hand to the item through LockOnHand and disable gestures.
	/// </summary>
	private void ShowInHand(Grabbable inHand) {
		if (inHand is PhysicsGrabbable) {
			transform.SetPositionAndRotation(
				inHand.transform.TransformPoint(inHand.GrabAnchor),
				inHand.transform.rotation * inHand.GrabRotation);
			inHand.transform.SetParent(transform);
			inHand.transform.SetLocalPositionAndRotation(inHand.GrabAnchor, inHand.GrabRotation);
			GestureSystem.CurrentGesture = GestureTarget.Gesture.Hold;
		} else { // IK
			_lockOn.ObjectLockedLocal(inHand.transform, Quaternion.Inverse(inHand.GrabRotation) * -inHand.GrabAnchor, Quaternion.Inverse(inHand.GrabRotation));
			GestureSystem.enabled = false;
		}
		_fingers.ForceRotation(inHand.FingerRotations);
	}
	
	[Rpc(SendTo.Everyone)]
	private void SyncDropRPC() {
		if (_grabbedItem != null) {
			foreach (var part in _grabbedItem.GetComponentsInChildren<Transform>(true)) {
				part.gameObject.layer = 0;
			}
			// The confirmation state is passed to OnDrop before it resets to true.
			_grabbedItem.OnDrop(_grabVerified);
			_grabVerified = true;
			// Only physics items were parented under the hand.
			if (_grabbedItem is PhysicsGrabbable) _grabbedItem.transform.SetParent(null);
			_grabbedItem.GrabbedBy = null;
			_grabbedItem = null;
			_lockOn.UnlockLocal();
			GestureSystem.enabled = true;
			GestureSystem.CurrentGesture = GestureTarget.Gesture.Default;
			_fingers.ResetForceRotation();
		}
	}
	
	[Rpc(SendTo.Everyone)]
	private void ReachHandRPC() {
		GestureSystem.CurrentGesture = GestureTarget.Gesture.Reach;
	}

	[Rpc(SendTo.Everyone)]
	private void RetractHandRPC() {
		GestureSystem.CurrentGesture = GestureTarget.Gesture.Default;
	}

	/// <summary>
	/// When a swing starts, a physics item is pocketed with the last argument true. Any other item,
	/// or a failed pocket, is dropped on this client only, with no RPC. When the swing stops, the
	/// hand returns to normal and an item still held is attached again.
	/// </summary>
	private void OnSwitchMovement() {
		if (_componentSet.Movement.IsSwinging) { // Started swinging
			if (_grabbedItem != null) {
				if (_grabbedItem is not PhysicsGrabbable grabbed || !_componentSet.ItemSystem.TryPocketItem(IsLeft, grabbed, true)) {
					foreach (var part in _grabbedItem.GetComponentsInChildren<Transform>(true)) {
						part.gameObject.layer = 0;
					}
					_grabbedItem.OnDrop(_grabVerified);
					if (_grabbedItem is PhysicsGrabbable) _grabbedItem.transform.SetParent(null);
					_grabbedItem.GrabbedBy = null;
					_grabbedItem = null;
					_grabVerified = true;
					_fingers.ResetForceRotation();
				} else {
					transform.SetPositionAndRotation(
						_grabbedItem.transform.TransformPoint(_grabbedItem.GrabAnchor),
						_grabbedItem.transform.rotation * _grabbedItem.GrabRotation);
				}
			}
		} else { // Stopped swinging
			_lockOn.UnlockLocal();
			GestureSystem.enabled = true;
			GestureSystem.CurrentGesture = GestureTarget.Gesture.Default;
			
			if (_grabbedItem != null) {
				transform.SetPositionAndRotation(
					_grabbedItem.transform.TransformPoint(_grabbedItem.GrabAnchor),
					_grabbedItem.transform.rotation * _grabbedItem.GrabRotation);
				_grabbedItem.transform.SetParent(transform);
				_grabbedItem.transform.SetLocalPositionAndRotation(_grabbedItem.GrabAnchor, _grabbedItem.GrabRotation);
				GestureSystem.CurrentGesture = GestureTarget.Gesture.Hold;
			}
		}
		// The grapple component is active only while swinging.
		_grapple.enabled = _componentSet.Movement.IsSwinging;
	}

	private bool _wasUsing;
	
	private void OnUseItem(InputAction.CallbackContext _) {
		// Requires a confirmed grab, so an item awaiting the server cannot be used.
		if (!_componentSet.Movement.IsSwinging && _grabVerified && _grabbedItem != null) {
			_wasUsing = true;
			UseItemRPC();
		}
	}

	private void OnStopUseItem(InputAction.CallbackContext _) {
		if (!_componentSet.Movement.IsSwinging && _grabVerified && _grabbedItem != null && _wasUsing) {
			StopUseItemRPC();
		}
	}
	
	[Rpc(SendTo.Everyone)]
	private void UseItemRPC() {
		_grabbedItem.OnUse();
	}

	[Rpc(SendTo.Everyone)]
	private void StopUseItemRPC() {
		_grabbedItem.OnStopUse();
	}

	private void OnPocketItem(InputAction.CallbackContext _) {
		if (!_componentSet.Movement.IsSwinging && _grabVerified) {
			if (_grabbedItem != null) {
				// Only physics items can be pocketed; an empty hand retrieves instead.
				if (_grabbedItem is PhysicsGrabbable) PocketItemRPC();
			} else {
				RetrieveItemRPC();
			}
		}
	}
	
	[Rpc(SendTo.Everyone)]
	private void PocketItemRPC() {
		// OnPocketItem sends this only while a PhysicsGrabbable is held.
		if (_componentSet.ItemSystem.TryPocketItem(IsLeft, (PhysicsGrabbable)_grabbedItem, false)) {
			_grabbedItem.GrabbedBy = null;
			_grabbedItem = null;
			_lockOn.UnlockLocal();
			GestureSystem.enabled = true;
			GestureSystem.CurrentGesture = GestureTarget.Gesture.Default;
			_fingers.ResetForceRotation();
		}
	}

	[Rpc(SendTo.Everyone)]
	private void RetrieveItemRPC() {
		// On success the item attaches like the physics branch of ShowInHand. Unlike that path, it
		// calls OnGrab with no layer change or server check.
		if (_componentSet.ItemSystem.TryRetrieveItem(IsLeft, out var item)) {
			_grabbedItem = item;
			item.GrabbedBy = this;
			item.OnGrab();
			transform.SetPositionAndRotation(
				item.transform.TransformPoint(item.GrabAnchor),
				item.transform.rotation * item.GrabRotation);
			item.transform.SetParent(transform);
			item.transform.SetLocalPositionAndRotation(item.GrabAnchor, item.GrabRotation);
			GestureSystem.CurrentGesture = GestureTarget.Gesture.Hold;
			_fingers.ForceRotation(item.FingerRotations);
		}
	}
}
