/*
 * Trigger volume that tells a hero inside it, every physics step, that it is in semi-foam, and
 * tells it on exit that it left foam.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

[Serializable]
[AddComponentMenu("Hero/Antifollowers boundary")]
public class AntifollowersBoundary : MonoBehaviour {

	public virtual void OnTriggerStay (Collider other) {
		HeroController hero = (HeroController)other.GetComponent(typeof(HeroController));
		if(hero != null) hero.InSemiFoam();
	}

	public virtual void OnTriggerExit (Collider other) {
		HeroController hero = (HeroController)other.GetComponent(typeof(HeroController));
		if(hero != null) hero.LeftFoam();
	}
}
