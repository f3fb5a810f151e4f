/*
 * Per-door settings for a timed pose change: a main duration, an optional return duration, an
 * easing flag and a relative target pose.
 */
using System;
[Serializable]
public class C_TransformChangeOverTime : object
{
	[DoNotSerialize]
	public float transformDuration = 3;
	[DoNotSerialize]
	public float secondaryDuration;
	[SerializeThis]
	[DoNotSerialize]
	public bool easing;
	[DoNotSerialize]
	public C_SimpleTransform targetTransform = new C_SimpleTransform();
}
