/*
 * Damages anything with a HealthController that enters this trigger and plays a random hit sound.
 * An object tagged Rock crushes it instead: the rock spawns the optional dust and crush prefabs,
 * plays a random crush sound and destroys this whole object. The crush sound also plays on a new
 * helper object, which copies this AudioSource's settings and outlives the destroyed thorns.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Thorns")]
public class Thorns : MonoBehaviour
{
	[DoNotSerialize]
	public int damage;
	[DoNotSerialize]
	public AudioClip[] sounds;
	[DoNotSerialize]
	public GameObject dust;
	[DoNotSerialize]
	public GameObject crushPrefab2;
	[DoNotSerialize]
	public AudioClip[] crushSound;
	bool hasBoxCollider;
	AudioSource myAudio;

	public Thorns ()
	{
		damage = 2;
	}

	public virtual void Start ()
	{
		// Cached once; the damage call below passes transform.up as an extra direction only when a
		// BoxCollider is present.
		hasBoxCollider = GetComponent(typeof(BoxCollider)) != null;
		myAudio = audio;
	}

	public virtual void OnTriggerEnter (Collider other)
	{
		AudioClip sound =  null ;
		var hc = other.GetComponent(typeof(HealthController)) as HealthController;
		if(hc != null)
		{
			// An empty sounds array leaves the hit silent.
			if(sounds.Length > 0)
				sound = sounds[UnityEngine.Random.Range(0, sounds.Length)];
			if(sound != null)
				if(myAudio != null)
            {
				// A hit that arrives while the source is still playing gets no new sound, so the
				// current one is not cut off.
				if(!myAudio.isPlaying)
              {
				myAudio.clip = sound;
               myAudio.Play();
				} 
				} else AudioSource.PlayClipAtPoint(sound, transform.position);
			if(hasBoxCollider)
				hc.ApplyDamage(damage, transform, 0.9f, 50f, transform.up);
			else
				hc.ApplyDamage(damage, transform, 0.9f, 50f);
		} 
		if(other.tag == "Rock")
		{
			if(dust != null)
				Instantiate(dust, transform.position, transform.rotation);
			if(crushPrefab2 != null)
				Instantiate(crushPrefab2, transform.position, transform.rotation);
			if(crushSound != null && crushSound.Length > 0)
			{
				sound = crushSound[UnityEngine.Random.Range(0, crushSound.Length)];
				if(myAudio != null)
            {
				myAudio.PlayOneShot(sound);
				// This separate sound object keeps the crush audible after this object is
				// destroyed at the end of the method.
				var soundHelper = new GameObject();
				soundHelper.transform.position = transform.position;
				var ds = soundHelper.AddComponent(typeof(DelayedDestroy)) as DelayedDestroy;
				// The clip length in seconds is the helper's destroy delay, so it lasts as long as
				// the sound.
				ds.delay = sound.length;
				var helperAudio = soundHelper.AddComponent(typeof(AudioSource)) as AudioSource;
				helperAudio.clip = sound;
				helperAudio.volume = myAudio.volume;
				helperAudio.pitch = myAudio.pitch;
				helperAudio.loop = false;
				helperAudio.ignoreListenerVolume = myAudio.ignoreListenerVolume;
				helperAudio.ignoreListenerPause = myAudio.ignoreListenerPause;
				helperAudio.velocityUpdateMode = myAudio.velocityUpdateMode;
				helperAudio.panLevel = myAudio.panLevel;
				helperAudio.bypassEffects = myAudio.bypassEffects;
				helperAudio.dopplerLevel = myAudio.dopplerLevel;
				helperAudio.spread = myAudio.spread;
				helperAudio.priority = myAudio.priority;
				helperAudio.minDistance = myAudio.minDistance;
				helperAudio.maxDistance = myAudio.maxDistance;
				helperAudio.pan = myAudio.pan;
				helperAudio.rolloffMode = myAudio.rolloffMode;
            helperAudio.Play();
            } else AudioSource.PlayClipAtPoint(sound, transform.position);
			}
			Destroy(this.gameObject);
		}
	}
}
