/*
 * Makes a healing pickup drift toward the nearest hero within reach and, on touching a tagged
 * collector with a HealthController, heal it and remove itself. Without a Rigidbody the pickup
 * eases back to its spawn point when no hero is near; with one, distances are measured from
 * wherever physics has moved it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Powerup25")]
[System.Serializable]
public class Powerup_25 : MonoBehaviour
{
	[DoNotSerialize]
	public PowerupType type = PowerupType.heroHeal;
	[DoNotSerialize]
	public float powerupValue = 1;
	[DoNotSerialize]
	public AudioClip[] sounds;
	
	Vector3 defaultPos;
	float collectRadius = 2;
	float collectRadiusSq;
	string[] collectorsTags = new string[] { "Hero", "AllyHero" };
	
	Transform myTransform;
	Rigidbody myRigidbody;
	
	public virtual void Awake ()
	{
		myTransform = transform;
		myRigidbody = rigidbody;
	}
	
	
	public virtual void Start ()
	{
		defaultPos = transform.position;
		collectRadiusSq = collectRadius * collectRadius;
	}
	
	public virtual void Update ()
	{
		Transform target = GetNearestCollector();
		// Per frame it closes 5% of the gap to the hero, or 1.25% of the gap back home.
		if (target != null)
			myTransform.position = Vector3.Lerp(myTransform.position, target.position, 0.05f);
		else
		if (myRigidbody == null)
			myTransform.position = Vector3.Lerp(myTransform.position, defaultPos, 0.0125f);
	}
	
	public virtual Transform GetNearestCollector()
	{
		float nearestDist = Mathf.Infinity;
		Transform nearestTransform = null;
		foreach (Transform heroTransform in GlobalUpdater.heroes)
		{
			if (heroTransform == null)
				continue;
			
			if (myRigidbody != null)
				defaultPos = myTransform.position;
			
			float newDist = Vector3.SqrMagnitude(defaultPos - heroTransform.position);
			// With collectRadius 2 a hero counts when its squared distance is at most 4, or at
			// most 8 unless the pickup sits exactly on it.
			if (newDist > collectRadiusSq && (newDist > collectRadius * 4 || Vector3.SqrMagnitude(myTransform.position - heroTransform.position) == 0))
				continue;
			
			if (newDist < nearestDist)
			{
				nearestDist = newDist;
				nearestTransform = heroTransform;
			}
		}
		
		return nearestTransform;
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
		// Only heal pickups react, and only to colliders tagged Hero or AllyHero.
		if (type == PowerupType.heroHeal && new ArrayList(collectorsTags).Contains(other.tag))
		{
			HealthController healthController = (HealthController) other.transform.GetComponent(typeof(HealthController));
			if (healthController != null)
			{
				//Collect
				if (sounds != null && sounds.Length > 0)
					AudioSource.PlayClipAtPoint(sounds[Random.Range(0, sounds.Length)], myTransform.position);
				healthController.IncreaseHp(powerupValue);
				//Effect
				ParticleSystem pSystem = (ParticleSystem) GetComponentInChildren(typeof(ParticleSystem));
				// The effect is unparented and left to expire over startLifetime, since destroying
				// the pickup would also destroy its children.
				if (pSystem != null)
				{
					DelayedDestroy ds = (DelayedDestroy) pSystem.gameObject.AddComponent(typeof(DelayedDestroy));
					ds.delay = pSystem.startLifetime;
					pSystem.enableEmission = false;
					pSystem.transform.parent = null;
				}
				
				Destroy(gameObject);
			}
		}
	}
}
