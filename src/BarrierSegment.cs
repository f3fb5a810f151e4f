/*
 * When its joint breaks, reports its segment id, set earlier through SetSegmentId, to the Barrier
 * on its grandparent transform.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

[Serializable]
[AddComponentMenu("Hero/Barrier segment")]
public class BarrierSegment : MonoBehaviour {
	private Tentacle barrier;
	private int segmentId;

	public virtual void SetSegmentId(int id)
	{
		this.segmentId = id;
	}

    public virtual void OnJointBreak(float bForce)
    {
		Barrier barrier = (Barrier)transform.parent.parent.GetComponent(typeof(Barrier));
		if(barrier != null) barrier.Broke(this.segmentId);
    }
}
