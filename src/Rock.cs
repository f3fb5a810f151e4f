/*
 * Gives a physics rock sounds and effects when it hits or scrapes the terrain layer or other
 * objects tagged "Rock". Start picks one impact clip set from the rigidbody's mass. Each
 * qualifying impact plays a random one-shot clip scaled by the impact speed, reports the impact to
 * CameraMovement and spawns dust. Sliding against terrain starts a slide clip on the rock's own
 * AudioSource and raises its volume, while FixedUpdate fades that volume and stops the clip at
 * zero. The impactOccuredNow counter links the two paths by muting slide volume for a few contact
 * steps after each impact.
 */
using System;
using UnityEngine;

[AddComponentMenu("Hero/Rock")]
[RequireComponent (typeof(AudioSource))]
[Serializable]
public class Rock : MonoBehaviour
{
	[DoNotSerialize]
	public AudioClip[] impactSoundsLight;
	[DoNotSerialize]
	public AudioClip[] impactSoundsMedium;
	[DoNotSerialize]
	public AudioClip[] impactSoundsHeavy;
	[DoNotSerialize]
	public AudioClip[] slideSounds;
	[DoNotSerialize]
	public GameObject dust;
	[DoNotSerialize]
	public float impactSoundVolume = 1.0f;
	[DoNotSerialize]
	public float slideSoundVolume = 1.0f;
	[NonSerialized]
	public static float minImpactSqRelativeVelocity = 3.0f;
	[NonSerialized]
	public static float maxImpactSqRelativeVelocity = 20.0f;
	[NonSerialized]
	public static float minSlideSqRelativeVelocity = 12.0f;
	[NonSerialized]
	public static float maxSlideSqRelativeVelocity = 20.0f;

	[NonSerialized]
public static int terrainLayerId;

	private AudioClip[] impactSounds;

	private AudioSource myAudio;

	/// <summary>
	/// Starts at 20 so the first 20 terrain contact steps are muted even before any impact; each
	/// impact resets it to 5.
	/// </summary>
	private int impactOccuredNow = 20;

	public virtual void  Start ()
	{
		terrainLayerId = LayerMask.NameToLayer("Terrain");
		
		myAudio = audio;

		if (rigidbody != null)
		{
			// Mass bands: up to 200 uses light clips, up to 350 medium, above that heavy; for
			// example a mass of 250 picks the medium set.
			if(rigidbody.mass <= 200)
				impactSounds = impactSoundsLight;
			else if(rigidbody.mass <= 350)
				impactSounds = impactSoundsMedium;
			else
				impactSounds = impactSoundsHeavy;

			// While a saved level is loading, collisions are switched off so restored rocks don't
			// play impacts; OnDeserialized switches them back on.
			if(LevelSerializer.IsDeserializing)
				rigidbody.detectCollisions = false;
		}
		
		// Normalising an empty set to null lets later code test null alone.
		if(impactSounds == null || impactSounds.Length == 0)
			impactSounds = null;
	}

	public virtual void  OnDeserialized ()
	{
		if(rigidbody != null)
			rigidbody.detectCollisions = true;
	}

	public virtual void  OnCollisionEnter (Collision collis)
	{
		//check if the rock collided with the terrain or with another rock
		if(collis.gameObject.layer == terrainLayerId || collis.gameObject.tag == "Rock")
		{
			impactOccuredNow = 5;

			float sqrCollisionVelocity = collis.relativeVelocity.sqrMagnitude;

			if(sqrCollisionVelocity >= minImpactSqRelativeVelocity && impactSounds != null && impactSounds.Length > 0)
			{
				AudioClip impactSound = impactSounds[UnityEngine.Random.Range(0, impactSounds.Length)];
				
				//play impact sound
				if(impactSound != null)
					AudioSource.PlayClipAtPoint(impactSound, transform.position, impactSoundVolume * Mathf.Min(1.0f, Mathf.Sqrt(sqrCollisionVelocity / maxImpactSqRelativeVelocity)));

				//spread this impact to other nearby objects
				CameraMovement.RockImpactNearby(transform, sqrCollisionVelocity / (maxImpactSqRelativeVelocity*3));

				//spawn dust
				if(dust != null)
					Instantiate (dust, collis.contacts[0].point, transform.rotation);
			}
		}
	}

	public virtual void  FixedUpdate ()
	{
		if(!myAudio.isPlaying)
			return;

		if(myAudio.volume > 0)
		{
			// Fades 0.05 per physics step, so a full-volume slide dies out in about 20 steps
			// unless OnCollisionStay keeps raising it.
			myAudio.volume -= 0.05f;
			if(myAudio.volume <= 0)
				myAudio.Stop();
		}
	}

	public virtual void  OnCollisionStay (Collision collis)
	{
		if(collis.gameObject.layer == terrainLayerId)
		{
			//this prevents volume to be set to high immediately after impact
			if(impactOccuredNow > 0)
			{
				impactOccuredNow --;
				// Halving each step quickly silences any slide sound still playing while the
				// impact settles.
				myAudio.volume /= 2.0f;
				return;
			}

			float sqrCollisionVelocity = collis.relativeVelocity.sqrMagnitude;

			//should we start producing sliding sounds?
			if(sqrCollisionVelocity >= minSlideSqRelativeVelocity)
			{
				//calculate our desired slide sound volume
				float desiredSoundVolume = slideSoundVolume * Mathf.Min(1.0f, Mathf.Sqrt(sqrCollisionVelocity / maxSlideSqRelativeVelocity));

				//set volume
				myAudio.volume = Mathf.Max(myAudio.volume, desiredSoundVolume);

				//this prevents sound restart too often
				if(!myAudio.isPlaying && desiredSoundVolume > 0.1f && slideSounds.Length > 0)
				{
					// A new clip starts only once the previous one has stopped, and only if the
					// target volume is above 0.1.
					AudioClip slideSound = slideSounds[UnityEngine.Random.Range(0, slideSounds.Length)];

					//play slide sound
					if(slideSound != null)
					{
						myAudio.clip = slideSound;
						myAudio.Play();
					}
				}
			}
		}
	}

}
