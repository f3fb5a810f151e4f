/*
 * Puts the rigidbody's center of mass at the object's pivot on start.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

[Serializable]
public class AlignCenterOfMassToPivot : MonoBehaviour {
	public virtual void Start () {
		rigidbody.centerOfMass = Vector3.zero;
	}
}
