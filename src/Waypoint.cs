/*
 * Marks a point on the z = 0 plane that a mover may leave once it is within distToMoveOn and
 * timeToMoveOn seconds have passed since a given time.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Waypoint")]
public class Waypoint : MonoBehaviour
{
	[DoNotSerialize]
	public float distToMoveOn;
	[DoNotSerialize]
	public float timeToMoveOn;
	[DoNotSerialize]
	public float speedKoef;
	float distToMoveOnSq;

	public Waypoint ()
	{
		distToMoveOn = 2;
		speedKoef = 0.5f;
		distToMoveOnSq = distToMoveOn * distToMoveOn;
	}

	public virtual void Start ()
	{
		var tp = transform.position;
		tp.z = 0;
		transform.position = tp;
		// Recomputed here so that a distToMoveOn set after construction is used.
		distToMoveOnSq = distToMoveOn*distToMoveOn;
	}

	public virtual bool IsNearby (Vector3 pos)
	{
		// The comparison uses squared distance: with distToMoveOn 2, a point 1.5 away gives 2.25,
		// which is at most 4, so it counts as near.
		return Vector3.SqrMagnitude(pos - transform.position) <= distToMoveOnSq;
	}

	public virtual bool CanMoveOn (Vector3 pos, float sinceTime)
	{
		var result = IsNearby(pos);
		if(result) {
			result = sinceTime + timeToMoveOn <= Time.time;
		}
		return result;
	}
}
