/// <summary>
/// Picks the entry of IdentityManager's palettes that colours this object.
/// </summary>
public interface IPaletteSource
{
    int PaletteID { get; }
}
