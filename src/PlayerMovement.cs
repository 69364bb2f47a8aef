/*
 * When the bound switch action is performed, an RPC sent to everyone flips IsSwinging on each copy
 * of the player and raises OnSwitched, so listeners then read the new mode.
 */
using System;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerMovement : NetworkBehaviour, IBindable
{
    [SerializeField]
    private InputActionReference _switchInput;

    public bool IsSwinging { get; private set; }
    /// <summary>
    /// Raised after IsSwinging flips.
    /// </summary>
    public event Action OnSwitched;

    public void Bind()
    {
        _switchInput.action.Enable();
        _switchInput.action.performed += OnSwitchInput;
    }

    public void Unbind()
    {
        _switchInput.action.Disable();
        // Unsubscribing means a later Bind adds just one handler instead of a second one.
        _switchInput.action.performed -= OnSwitchInput;
    }

    private void OnSwitchInput(InputAction.CallbackContext _)
    {
        SwitchRPC();
    }

    [Rpc(SendTo.Everyone)]
    private void SwitchRPC()
    {
        IsSwinging = !IsSwinging;
        OnSwitched?.Invoke();
    }
}
