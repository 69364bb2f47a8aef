/*
 * Marker that makes GrappleHand lock relative to this object first.
 */
using Unity.Netcode;
using UnityEngine;

public class GrappleRelative : NetworkBehaviour
{
    
}
