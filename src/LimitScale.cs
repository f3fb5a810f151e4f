/*
 * Each frame clamps every axis of this object's local scale between a per-axis minimum and
 * maximum.
 */
using System;
using UnityEngine;

[Serializable]
public class LimitScale : MonoBehaviour
{
	[DoNotSerialize] public Vector3 minScale;
	[DoNotSerialize] public Vector3 maxScale;
	
	private Transform myTransform;
	
	public LimitScale()
	{
		// Infinite bounds by default, so an axis stays free until limits are set for it.
		minScale = new Vector3(Mathf.NegativeInfinity, Mathf.NegativeInfinity, Mathf.NegativeInfinity);
		maxScale = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
	}
	
	public virtual void Start()
	{
		myTransform = transform;
	}
	
	public virtual void Update()
	{
		// With min 0.5 and max 2, a scale of 3 becomes 2 and a scale of 0.2 becomes 0.5.
		float xScale = Mathf.Clamp(myTransform.localScale.x, minScale.x, maxScale.x);
		var xScaleVector = myTransform.localScale;
		xScaleVector.x = xScale;
		myTransform.localScale = xScaleVector;
			
		float yScale = Mathf.Clamp(myTransform.localScale.y, minScale.y, maxScale.y);
		var yScaleVector = myTransform.localScale;
		yScaleVector.y = yScale;
		myTransform.localScale = yScaleVector;
		
		float zScale = Mathf.Clamp(myTransform.localScale.z, minScale.z, maxScale.z);
		var zScaleVector = myTransform.localScale;
		zScaleVector.z = zScale;
		myTransform.localScale = zScaleVector;
	}
}
