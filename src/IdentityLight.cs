/*
 * Tints this Light with the primary palette entry at the nearest IPaletteSource's PaletteID.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class IdentityLight : MonoBehaviour
{
    void Start()
    {
        int index = GetComponentInParent<IPaletteSource>().PaletteID;
        GetComponent<Light>().color = IdentityManager.PalettePrimary[index];
    }
}
