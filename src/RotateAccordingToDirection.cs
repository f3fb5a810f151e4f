/*
 * Each frame, eases the target's local rotation toward rotRight or rotLeft, depending on which
 * side this object's up vector leans on X. By default the two differ by 180 degrees about Y.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Rotate according to direction")]
public partial class RotateAccordingToDirection : MonoBehaviour
{
    [DoNotSerialize] public Transform targetObject;
    [DoNotSerialize] public float lerpKoef;
    [DoNotSerialize] public Vector3 rotLeft;
    [DoNotSerialize] public Vector3 rotRight;

    private Rigidbody myRigidbody;
    private Transform myTransform;

    public RotateAccordingToDirection()
    {
        lerpKoef = 0.075f;
        rotLeft = new Vector3(0, 0, 0);
        rotRight = new Vector3(0, 180, 0);
    }

    public virtual void Start()
    {
        myRigidbody = rigidbody;
        myTransform = transform;
        // Without a target, the object rotates itself.
        if (targetObject == null) targetObject = transform;
    }

    public virtual void Update()
    {
        // An up.x above zero picks rotRight; zero or below picks rotLeft.
        if (myTransform.up.x > 0)
        {
            // Each frame covers 7.5% of the remaining angle by default, so the turn slows as it
            // nears the goal.
            targetObject.localRotation = Quaternion.Slerp(targetObject.localRotation, Quaternion.Euler(rotRight), lerpKoef);
        }
        else
        {
            targetObject.localRotation = Quaternion.Slerp(targetObject.localRotation, Quaternion.Euler(rotLeft), lerpKoef);
        }
    }
}
