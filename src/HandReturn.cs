using UnityEngine;

/// <summary>
/// For any hands of the player, make it phase through the player object so it can return from whatever it's held.
/// </summary>
[RequireComponent(typeof(Collider))]
public class HandReturn : MonoBehaviour
{
    private Collider _handCollider;

    private PlayerComponents _componentSet;
    [SerializeField]
    private float _detectionMax;

    void Start()
    {
        _handCollider = GetComponent<Collider>();
        _componentSet = GetComponentInParent<PlayerComponents>();
    }

    /// <summary>
    /// An enabled collider stays on only while a ray toward the player within _detectionMax hits
    /// the Player layer first. Once off, it comes back only when no non-Player collider lies within
    /// 0.05 units, so it never switches on inside geometry.
    /// </summary>
    void Update()
    {
        if (_handCollider.enabled)
        {
            _handCollider.enabled = Physics.Raycast(transform.position, _componentSet.transform.position - transform.position,
                out RaycastHit hit, _detectionMax) && hit.transform.gameObject.layer == LayerMask.NameToLayer("Player");
        }
        else
        {
            _handCollider.enabled = !Physics.CheckSphere(transform.position, 0.05f, ~LayerMask.GetMask("Player"));
        }
    }
}
