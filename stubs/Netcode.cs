// Stand-in for Netcode for GameObjects. This process is the host: client 0, which is also the
// server. An RPC is an ordinary call that runs here at once; there are no other peers.
using System;
using UnityEngine;

namespace Unity.Netcode;

public enum SendTo { Server, Everyone }

[AttributeUsage(AttributeTargets.Method)]
public class RpcAttribute : Attribute
{
    public RpcAttribute(SendTo target) { }
}

public class NetworkObject : MonoBehaviour
{
    public ulong OwnerClientId { get; private set; }
    public bool IsPlayerObject { get; private set; }

    public void SpawnAsPlayerObject(ulong clientId)
    {
        OwnerClientId = clientId;
        IsPlayerObject = true;
    }
}

public class NetworkBehaviour : MonoBehaviour
{
    public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
    public ulong OwnerClientId => NetworkObject.OwnerClientId;
    public bool IsOwner => OwnerClientId == 0;
    public bool IsOwnedByServer => OwnerClientId == 0;
    public bool IsLocalPlayer => IsOwner && NetworkObject.IsPlayerObject;
}

public struct NetworkBehaviourReference
{
    private NetworkBehaviour _behaviour;

    public static implicit operator NetworkBehaviourReference(NetworkBehaviour behaviour) => new NetworkBehaviourReference { _behaviour = behaviour };
    public static implicit operator NetworkBehaviour(NetworkBehaviourReference reference) => reference._behaviour;
}

public struct NetworkObjectReference
{
    private NetworkObject _object;

    public static implicit operator NetworkObjectReference(NetworkObject networkObject) => new NetworkObjectReference { _object = networkObject };
    public static implicit operator GameObject(NetworkObjectReference reference) => reference._object.gameObject;
}

public class NetworkTransform : NetworkBehaviour
{
    // Whether a copy that follows the synced pose blends toward it.
    public bool Interpolate = true;

    protected virtual bool OnIsServerAuthoritative() => true;
}
