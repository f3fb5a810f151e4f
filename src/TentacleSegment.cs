/*
 * Passes collisions with edible objects to the owning tentacle script along with this segment's
 * index, and forwards shrink requests to it. SetTentacleScript and SetSegmentId must be called
 * before any collision.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Tentacle segment")]
public class TentacleSegment : MonoBehaviour
{
	string[] canEat = new string[] {"Meat", "Follower", "Antifollower", "Hero"};
	Tentacle tentacle;
	int segmentId;
	Tentacle tentacleScript;

	public virtual void SetTentacleScript (Tentacle ts)
	{
		tentacleScript = ts;
	}

	public virtual void SetSegmentId (int id)
	{
		segmentId = id;
	}

	public virtual void OnCollisionEnter (Collision collision)
	{
		if(CanEat(collision.transform.tag))
		   tentacleScript.Eat(collision.rigidbody, segmentId);
	}

	/// <summary>
	/// The match against the four tags in canEat is exact and case-sensitive.
	/// </summary>
	public virtual bool CanEat (System.String tag)
	{
		foreach(var t in canEat)
			if(t == tag) return true;
		return false;
	}

	public virtual void ShrinkTentacle ()
	{
		tentacleScript.Shrink();
	}
}
