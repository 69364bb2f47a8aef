using UnityEngine;

/// <summary>
/// One pocket a side, each holding one item.
/// </summary>
public class ItemSystem : MonoBehaviour
{
    [SerializeField]
    private Transform _leftPocket;
    [SerializeField]
    private Transform _rightPocket;
    private PhysicsGrabbable _leftItem;
    private PhysicsGrabbable _rightItem;

    /// <summary>
    /// A temporary item sits in the pocket without becoming its own: while swinging, the hand still
    /// owns it and takes it back itself.
    /// </summary>
    public bool TryPocketItem(bool isLeft, PhysicsGrabbable item, bool isTemporary)
    {
        if ((isLeft ? _leftItem : _rightItem) != null) { return false; }
        item.transform.SetParent(isLeft ? _leftPocket : _rightPocket);
        item.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
        if (!isTemporary)
        {
            if (isLeft) { _leftItem = item; } else { _rightItem = item; }
        }
        return true;
    }

    public bool TryRetrieveItem(bool isLeft, out PhysicsGrabbable item)
    {
        item = isLeft ? _leftItem : _rightItem;
        if (isLeft) { _leftItem = null; } else { _rightItem = null; }
        return item != null;
    }
}
