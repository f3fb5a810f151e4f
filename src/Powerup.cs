/*
 * Makes a healing pickup that drifts toward the nearest hero within reach each frame. When it
 * touches a Hero or AllyHero that has a HealthController, it heals them and destroys itself. With
 * no hero in reach, a powerup without a rigidbody drifts back to where it started, and one with a
 * rigidbody is left to physics. On pickup its particle system is detached so that particles
 * already emitted can finish.
 */
using System;
using UnityEngine;

[AddComponentMenu("Hero/Powerup")]
[System.Serializable]
public class Powerup : MonoBehaviour
{
	private Vector3 defaultPos;
	/// <summary>
	/// Start squares this value for distance checks, so the default of 2 becomes 4.
	/// </summary>
	private float collectRadius = 2; // default is 2 for falling powerups
	private float collectRadiusSq;
	private string[] collectorsTags = {"Hero", "AllyHero"};
	
	// transform cache for gerformance reason
	private Transform myTransform;
	private Rigidbody myRigidbody;
	
	public PowerupType type = PowerupType.heroHeal;
	// for type == heroHeal
	public float powerupValue = 1;
	public AudioClip[] sounds;
	
	public void Awake()
	{
		myTransform = transform;
		myRigidbody = rigidbody;
	}
	
	public void Start()
	{
		defaultPos = transform.position;
		collectRadiusSq = collectRadius * collectRadius;
	}
	
	public void Update()
	{
		Transform t = GetNearestCollector();
		if (t != null)
			myTransform.position = Vector3.Lerp(myTransform.position, t.position, 0.05f);
		else if (myRigidbody == null)
			myTransform.position = Vector3.Lerp(myTransform.position, defaultPos, 0.0125f);
	}

	public Transform GetNearestCollector()
	{
		float opt_d = float.PositiveInfinity;
		Transform opt_targetT = null;
		float d;
		
		foreach (Transform targetT in GlobalUpdater.heroes)
		{
			if( targetT != null )
			{
				// For rigidbody powerups the home position follows the current position, so
				// distance is measured from where the powerup is now.
				if (myRigidbody != null) defaultPos = myTransform.position;
				d = Vector3.SqrMagnitude( defaultPos - targetT.position );
				// Accepts a hero whose squared distance is at most the squared radius (4 by
				// default), or at most collectRadius*4 (8 by default) when the powerup isn't
				// exactly on the hero's position.
				if( d <= collectRadiusSq || (d <= collectRadius * 4 && Vector3.SqrMagnitude( myTransform.position - targetT.position ) != 0) ) // third condition is for stack fix
					if( d < opt_d )
					{
						opt_d = d;
						opt_targetT = targetT;
					}
			}
		}
		return opt_targetT;
	}

	// for collectibles we need OnTriggerEnter becuase OnTrutgerStay is called too often
	public void OnTriggerEnter (Collider other)
	{
		switch( type )
		{
		case PowerupType.heroHeal:
			if( other.tag == "Hero" || other.tag == "AllyHero" )
			{
				HealthController h = (HealthController)other.transform.GetComponent(typeof(HealthController));
				if( h != null )
				{
					if(sounds != null && sounds.Length > 0)
						AudioSource.PlayClipAtPoint( sounds[UnityEngine.Random.Range(0,sounds.Length)], myTransform.position );
					
					h.IncreaseHp( powerupValue );
					
					// particles
					ParticleSystem ps = (ParticleSystem)GetComponentInChildren(typeof(ParticleSystem));
					if (ps != null) {
						// The detached particle object gets a DelayedDestroy lasting one particle
						// lifetime, and emission stops, so it outlives the powerup's Destroy.
						DelayedDestroy psdd = (DelayedDestroy)ps.gameObject.AddComponent(typeof(DelayedDestroy));
						psdd.delay = ps.startLifetime;
						ps.enableEmission = false;
						ps.transform.parent = null;
					}
					
					Destroy( gameObject );
				}
			}
			break;
		default: break;
		}
	}
}
