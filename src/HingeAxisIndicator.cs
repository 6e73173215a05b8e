/*
 * Shows the state physically: on frees rotation and sets the hinge to onAxis; off freezes
 * rotation, restores offAxis and can snap the object back to identity rotation.
 */
using UnityEngine;

/// <summary>
/// Modifies a hinge joint.
/// </summary>
[RequireComponent(typeof(HingeJoint))]
[RequireComponent(typeof(Rigidbody))]
public class HingeAxisIndicator : BaseIndicator
{
    private HingeJoint _joint;

    public Vector3 onAxis;
    public Vector3 offAxis;

    public bool falseStateRotationReset;
    
    private Rigidbody _rigidbody;

    public override void Awake()
    {
        _joint = GetComponent<HingeJoint>();
        _rigidbody = GetComponent<Rigidbody>();
    }

    public override void Start()
    {
        base.Start();
        // Starts in the off pose whatever the stored state, until the first state change.
        _joint.axis = offAxis;
        _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        _joint.connectedMassScale = 0;
    }

    override protected void SetStateOn()
    {
        base.SetStateOn();
        _rigidbody.constraints = RigidbodyConstraints.None;
        _joint.axis = onAxis;
    }

    override protected void SetStateOff()
    {
        base.SetStateOff();
        _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        _joint.axis = offAxis;

        if (falseStateRotationReset)
        {
            // Resets this object's own local rotation, since the joint sits on this object.
            _joint.transform.localRotation = Quaternion.identity;   
        }
    }
}
