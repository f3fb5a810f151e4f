/*
 * Tells a HeroController when its collider is inside or leaves this trigger volume. Colliders
 * without a HeroController are ignored.
 */
using System;

using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Foam")]
public class Foam : MonoBehaviour {
	public virtual void OnTriggerStay(Collider other) {
		// Runs every physics step while the collider overlaps, so InFoam is called over and over.
		HeroController hero =
			(HeroController)other.GetComponent(typeof(HeroController));
		if (hero != null)
			hero.InFoam();
	}

	public virtual void OnTriggerExit(Collider other) {
		HeroController hero =
			(HeroController)other.GetComponent(typeof(HeroController));
		if (hero != null)
			hero.LeftFoam();
	}
}
