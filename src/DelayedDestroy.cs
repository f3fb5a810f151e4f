/*
 * Destroys its own GameObject once delay seconds, 1 unless changed, have passed since Start.
 */
using UnityEngine;

[AddComponentMenu("Hero/Delayed destroy")]
public class DelayedDestroy : MonoBehaviour {
	[DoNotSerialize] public float delay;
	float timeCreated;
	
	public DelayedDestroy(){ delay = 1; }
	
	public virtual void Start () {
		timeCreated = Time.time;
	}
	
	public virtual void Update () {
		if (timeCreated + delay < Time.time && gameObject != null)
			Destroy(gameObject);
	}
}
