using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Sits on the player's root and hands its parts to the scripts below it.
/// </summary>
public class PlayerComponents : NetworkBehaviour, IPaletteSource
{
    public PlayerMovement Movement { get; private set; }
    public ItemSystem ItemSystem { get; private set; }
    public int PaletteID => (int)(OwnerClientId % (ulong)IdentityManager.PalettePrimary.Length);

    void Awake()
    {
        Movement = GetComponent<PlayerMovement>();
        ItemSystem = GetComponent<ItemSystem>();
    }

    /// <summary>
    /// Nothing else binds controls, so other players' copies never take this player's input.
    /// </summary>
    void Start()
    {
        if (IsLocalPlayer)
        {
            foreach (IBindable bindable in GetComponentsInChildren<IBindable>())
            {
                bindable.Bind();
            }
        }
    }
}
