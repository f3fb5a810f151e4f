/*
 * Each frame forces chosen axes of this object's local scale to fixed values, and leaves alone any
 * axis whose configured value is negative infinity.
 */
using System;
using UnityEngine;

[Serializable]
public class  FixedScale : MonoBehaviour
{
	[DoNotSerialize]public Vector3 scale;
	private Transform myTransform;
	
	public FixedScale()
	{
		// Negative infinity marks an axis as unset, so by default no axis is overridden.
		scale = new Vector3(Mathf.NegativeInfinity, Mathf.NegativeInfinity, Mathf.NegativeInfinity);
	}
	
	public virtual void Start()
	{
		myTransform = transform;
	}
	
	public virtual void Update()
	{
		if (scale.x != Mathf.NegativeInfinity)
		{
			float xScale = scale.x;
			var xScaleVector = myTransform.localScale;
			xScaleVector.x = xScale;
			myTransform.localScale = xScaleVector;
		}
			
		if (scale.y != Mathf.NegativeInfinity)
		{
			float yScale = scale.y;
			var yScaleVector = myTransform.localScale;
			yScaleVector.y = yScale;
			myTransform.localScale = yScaleVector;
		}
		
		if (scale.z != Mathf.NegativeInfinity)
		{
			float zScale = scale.z;
			var zScaleVector = myTransform.localScale;
			zScaleVector.z = zScale;
			myTransform.localScale = zScaleVector;
		}
	}
}
