using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

[Serializable]
[AddComponentMenu("Hero/Beacon")]
public class Beacon : MonoBehaviour {

	/// <summary>
	/// Any tentacle segment that touches this trigger makes its tentacle shrink.
	/// </summary>
	public virtual void OnTriggerEnter(Collider other) {
		TentacleSegment ts = (TentacleSegment)other.GetComponent(typeof(TentacleSegment));
		if(ts != null) ts.ShrinkTentacle();
	}
}
