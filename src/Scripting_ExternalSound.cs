/*
 * Plays a random clip from sounds on the attached AudioSource, ignoring requests while one is
 * playing; it removes itself at Start if there are no clips.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent (typeof (AudioSource))]

public class Scripting_ExternalSound : MonoBehaviour {

	[DoNotSerialize]public AudioClip[] sounds;
	private AudioSource myAudio;
	
	public virtual void Start () {
		myAudio = audio;
		if ( sounds == null || sounds.Length==0 )
			Destroy(this);
	}

	public virtual void PlayRandomSound() {
		if (myAudio.isPlaying) 
			return;
		AudioClip sound = sounds[Random.Range(0 , sounds.Length)];
		if ( sound != null ) {
			myAudio.clip = sound;
			myAudio.Play();
		}
	}
}
