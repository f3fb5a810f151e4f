using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Mine")]
public class Mine : MonoBehaviour {
	[DoNotSerialize]
	public int maxDamage = 3;
	[DoNotSerialize]
	public float maxRadius = 5;
	[DoNotSerialize]
	public GameObject shockwavePrefab;
	bool exploded;

	/// <summary>
	/// Any collision at all sets the mine off.
	/// </summary>
	public virtual void OnCollisionEnter (Collision other) {
		Explode();
	}

	public virtual void Explode () {
		// Destroy waits for the end of the frame, so later collisions in the same step are
		// ignored here.
		if (exploded)
			return;
		exploded = true;
		if (shockwavePrefab != null) {
			// The shockwave receives this mine's damage and radius. The prefab must carry a
			// Shockwave component.
			Shockwave shockwave = (Shockwave) ((GameObject) Instantiate(shockwavePrefab, transform.position, transform.rotation)).GetComponent(typeof(Shockwave));
			shockwave.maxDamage = maxDamage;
			shockwave.maxRadius = maxRadius;
		}
		Destroy(gameObject);
	}

	public virtual void Main () {
	}
}
