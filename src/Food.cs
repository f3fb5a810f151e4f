/*
 * Food that takes part in play only while on screen: becoming visible tags it "Food", enables its
 * collider and registers it with GlobalUpdater, becoming invisible undoes all three, and any
 * touching follower or antifollower bites it on every collision-stay step.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using System;

[System.Serializable]
[AddComponentMenu("Hero/Food")]
[RequireComponent (typeof (MeshRenderer))]
public class Food : MonoBehaviour {

	private HealthController healthController;

        public Food()
        {
        }

	/// Start this instance.
	public virtual void Start()
	{
		healthController = (HealthController)GetComponent(typeof(HealthController));

		// Food that starts off screen gets no visibility change event, so it is switched off here
		// by hand.
		if (!renderer.isVisible) 
			OnBecameInvisible();
	}

	/// registered menaging of foods by GlobalUpdater to get better optimisation
	public virtual void OnBecameInvisible()
	{
		tag = "Untagged";
		collider.enabled = false;

		GlobalUpdater.UnregisterFood(transform);
	}

	public virtual void OnBecameVisible()
	{
		tag = "Food";
		collider.enabled = true;
	
		GlobalUpdater.RegisterFood(transform);
	}

	/// Raises the collision stay event.
	public virtual void OnCollisionStay(Collision collision)
	{
	
		Transform collTransform = collision.transform;

		if (collTransform.tag == "Follower" || collTransform.tag == "Antifollower") {
		
			var follCtrl = collTransform.GetComponent(typeof(FollowerController)) as FollowerController;
			// An object tagged as a follower may still lack a FollowerController; such objects are
			// skipped.
			if (follCtrl != null)
				follCtrl.Bite(transform);
		}
	}

} // Class: Food
