/*
 * Animates this object's local position, rotation and scale from one C_SimpleTransform to another
 * over a set duration, optionally eased. SetProperties starts an animation and destroys any other
 * instance of this component on the object, so only one drives the transform. Update then
 * interpolates every frame until the elapsed time passes the duration, and then disables itself.
 */
using System;
using UnityEngine;

[Serializable]
public class TransformChangeOverTime : MonoBehaviour
{
	[DoNotSerialize]
	public float transformDuration;
	[DoNotSerialize]
	public C_SimpleTransform startTransform;
	[DoNotSerialize]
	public C_SimpleTransform targetTransform;
	[DoNotSerialize]
	public bool easing;
	[DoNotSerialize]
	public bool affectPosition;
	[DoNotSerialize]
	private float actDuration;
	[DoNotSerialize]
	private bool done;

	public TransformChangeOverTime ()
	{
		// A negative duration keeps Update idle until SetProperties supplies a real one.
		transformDuration = -1;
		affectPosition = true;
		done = true;
	}

	public virtual void SetProperties (float td, bool esng, C_SimpleTransform st, C_SimpleTransform tt)
	{
		var tscList = gameObject.GetComponents<TransformChangeOverTime>();
		foreach(var item in tscList)
			if(item != this) Destroy(item);
		actDuration = 0f;
		transformDuration = td;
		easing = esng;
		startTransform = st;
		targetTransform = tt;
		done = false;
		enabled = true;
	}

	public virtual void Update ()
	{
		if(transformDuration < 0) return;
		actDuration += Time.deltaTime;
		if(easing)
		{
			// SmoothStep eases in and out: a quarter of the way through, t is about 0.156, and
			// halfway it is 0.5.
			float t = Mathf.SmoothStep(0, 1, actDuration/transformDuration);
			if(affectPosition) transform.localPosition = Vector3.Lerp(startTransform.position, targetTransform.position, t);
			// Rotation interpolates Euler angles one component at a time, so going from 350 to 10
			// degrees turns through 180 rather than 20.
			transform.localRotation = Quaternion.Euler(Vector3.Lerp(startTransform.rotation, targetTransform.rotation, t));
			transform.localScale = Vector3.Lerp(startTransform.scale, targetTransform.scale, t);
		}
		else
		{
			if(affectPosition) transform.localPosition = Vector3.Lerp(startTransform.position, targetTransform.position, actDuration/transformDuration);
			transform.localRotation = Quaternion.Euler(Vector3.Lerp(startTransform.rotation, targetTransform.rotation, actDuration/transformDuration));
			transform.localScale = Vector3.Lerp(startTransform.scale, targetTransform.scale, actDuration/transformDuration);
		}
		// Lerp clamps t at 1, so the frame that ends the animation leaves the transform exactly on
		// the target.
		if(actDuration > transformDuration)
		{
			done = true;
			enabled = false;
		}
	}
}
