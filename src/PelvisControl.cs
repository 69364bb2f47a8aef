/*
 * Keeps the pelvis yaw within a limit of the upper half's yaw. Once the limit is crossed, it turns
 * the pelvis back under the upper half a step at a time. It then aims the two leg connectors at
 * points on either side of the torso.
 */
using UnityEngine;

[RequireComponent(typeof(WalkLegs))]
public class PelvisControl : MonoBehaviour
{
    private WalkLegs _legController;
    [SerializeField]
    private Transform _upperHalf;
    [SerializeField]
    private Transform _torso;
    [SerializeField]
    private Transform _leftConnector;
    [SerializeField]
    private Transform _rightConnector;
    [SerializeField]
    private float _pelvisWidth;
    [SerializeField]
    private float _maxAngle;
    [SerializeField]
    private float _walkingMaxAngle;
    [SerializeField]
    private float _realignSpeed;
    public bool Realigning { get; private set; }
    void Start()
    {
        _legController = GetComponent<WalkLegs>();
    }
    void FixedUpdate()
    {
        float angle = _upperHalf.localRotation.eulerAngles.y;
        // Wraps the local yaw into -180..180 so its sign tells which way the upper half is
        // twisted.
        if (angle > 180f) { angle -= 360f; }
        float currentMaximum = _legController.StandTime > 0f ? _maxAngle : _walkingMaxAngle;
        if (Mathf.Abs(angle) > currentMaximum)
        {
            Realigning = true;
            Quaternion oldRotation = _upperHalf.rotation;
            if (Mathf.Abs(angle) > _maxAngle)
            {
                // Places the pelvis exactly _maxAngle short of the upper half, then puts back the
                // upper half's world rotation. For example, a twist of 100 with a limit of 60
                // leaves 60.
                transform.rotation = Quaternion.Euler(0f,
                    _upperHalf.rotation.eulerAngles.y + (angle < 0f ? _maxAngle : -_maxAngle)
                    , 0f);
            }
            _upperHalf.rotation = oldRotation;
        }
        if (Realigning)
        {
            if (Mathf.Abs(angle) < _realignSpeed)
            {
                Realigning = false;
                transform.rotation = Quaternion.Euler(0f, _upperHalf.rotation.eulerAngles.y, 0f);
                _upperHalf.localRotation = Quaternion.identity;
            }
            else if (angle < 0)
            {
                // The pelvis turns toward the upper half while the upper half turns back, keeping
                // its facing. The twist shrinks by twice _realignSpeed each step, so -30 with a
                // speed of 5 becomes -20.
                transform.Rotate(Vector3.down * _realignSpeed);
                _upperHalf.Rotate(Vector3.up * _realignSpeed);
            }
            else
            {
                transform.Rotate(Vector3.up * _realignSpeed);
                _upperHalf.Rotate(Vector3.down * _realignSpeed);
            }
        }
        _leftConnector.LookAt(_torso.TransformPoint(Vector3.left * _pelvisWidth), -_torso.forward);
        _rightConnector.LookAt(_torso.TransformPoint(Vector3.right * _pelvisWidth), -_torso.forward);
        // Afterwards each connector's local y axis points at its side point.
        _leftConnector.localRotation *= Quaternion.Euler(90f, 0f, 0f);
        _rightConnector.localRotation *= Quaternion.Euler(90f, 0f, 0f);
    }
}
