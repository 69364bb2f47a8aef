/*
 * Tints this UI Image with the primary or secondary palette entry picked by the first
 * IPaletteSource found on it or its parents.
 */
using UnityEngine;
using UnityEngine.UI;

public class IdentityRecolor : MonoBehaviour
{
    [SerializeField]
    private bool _isPrimary = true;
    void Start()
    {
        int index = GetComponentInParent<IPaletteSource>().PaletteID;
        if (_isPrimary)
        {
            GetComponent<Image>().color = IdentityManager.PalettePrimary[index];
        }
        else
        {
            GetComponent<Image>().color = IdentityManager.PaletteSecondary[index];
        }
    }
}
