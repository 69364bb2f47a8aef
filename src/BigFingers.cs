/*
 * Saves the fingers' local rotations at Awake, lets a held item force rotations onto them by
 * index, and restores the saved pose.
 */
using System.Linq;
using UnityEngine;

public class BigFingers : MonoBehaviour
{
    [SerializeField]
    private Transform[] _fingers = new Transform[0];
    private Quaternion[] _restRotations;

    void Awake()
    {
        _restRotations = _fingers.Select(finger => finger.localRotation).ToArray();
    }

    public void ForceRotation(Quaternion[] rotations)
    {
        // Stops at the shorter array, leaving any extra fingers untouched.
        for (int i = 0; i < _fingers.Length && i < rotations.Length; i++)
        {
            _fingers[i].localRotation = rotations[i];
        }
    }

    public void ResetForceRotation()
    {
        ForceRotation(_restRotations);
    }
}
