using UnityEngine;

/// <summary>
/// Holds the hand at the local position of the current gesture while enabled. The hand code
/// disables it whenever the lock-on places the hand instead.
/// </summary>
public class GestureTarget : MonoBehaviour
{
    public enum Gesture { Default, Reach, Hold, Grapple, GrappleReach }

    public Gesture CurrentGesture { get; set; }
    /// <summary>
    /// One local position per gesture, in the order of Gesture.
    /// </summary>
    [SerializeField]
    private Vector3[] _gesturePositions = new Vector3[5];

    void Update()
    {
        transform.localPosition = _gesturePositions[(int)CurrentGesture];
    }
}
