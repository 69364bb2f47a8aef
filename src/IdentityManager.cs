using UnityEngine;

/// <summary>
/// One entry per player in each palette; both palettes have the same length.
/// </summary>
public static class IdentityManager
{
    public static readonly Color[] PalettePrimary =
    {
        new Color(0.9f, 0.2f, 0.2f),
        new Color(0.2f, 0.4f, 0.9f),
        new Color(0.2f, 0.8f, 0.3f),
        new Color(0.9f, 0.8f, 0.2f),
    };
    public static readonly Color[] PaletteSecondary =
    {
        new Color(0.5f, 0.1f, 0.1f),
        new Color(0.1f, 0.2f, 0.5f),
        new Color(0.1f, 0.4f, 0.15f),
        new Color(0.5f, 0.45f, 0.1f),
    };
}
