using UnityEngine;

public class WalkLegs : MonoBehaviour
{
    /// <summary>
    /// Seconds for which this object has not moved; 0 on a step in which it moved.
    /// </summary>
    public float StandTime { get; private set; }
    private Vector3 _lastPosition;

    void Start()
    {
        _lastPosition = transform.position;
    }

    void FixedUpdate()
    {
        StandTime = transform.position == _lastPosition ? StandTime + Time.fixedDeltaTime : 0f;
        _lastPosition = transform.position;
    }
}
