// Stand-in for Unity's input system: actions that the host presses and releases like buttons.
using System;

namespace UnityEngine.InputSystem;

public class InputAction
{
    public struct CallbackContext { }

    public bool enabled { get; private set; }
    public event Action<CallbackContext> performed;
    public event Action<CallbackContext> canceled;

    public void Enable() => enabled = true;
    public void Disable() => enabled = false;

    // The host's button press; it fires performed only while the action is enabled.
    public void Press()
    {
        if (enabled) performed?.Invoke(default);
    }

    public void Release()
    {
        if (enabled) canceled?.Invoke(default);
    }
}

public class InputActionReference : Object
{
    public InputAction action { get; private set; }

    public static InputActionReference Create(InputAction action) => new InputActionReference { action = action };
}
