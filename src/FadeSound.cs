/*
 * Fades an AudioSource's volume linearly from full to silent, then stops the sound and can destroy
 * the whole game object. The fade starts on its own in Start, or when FadeOut is called, and runs
 * as a coroutine over several frames.
 */
using System;

using UnityEngine;
using System.Collections;

[Serializable]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Hero/Fade sound")]
public class FadeSound : MonoBehaviour {
	[DoNotSerialize]
	public float duration = 3.0f;
	[DoNotSerialize]
	public bool destroyAfter = true;
	[DoNotSerialize]
	public bool fadeOnStart = true;
	private AudioSource myAudio;
	
	public virtual void Start() {
		// If there is no AudioSource, this component is removed; the coroutine then quits because
		// it finds none.
		myAudio = audio;
		if (myAudio == null)
			Destroy(this);
		
		if (fadeOnStart)
			FadeOut();
	}
	
	public virtual void FadeOut() {
		StartCoroutine(FadeOutCoroutine());
	}

	public virtual IEnumerator FadeOutCoroutine() {
		if (myAudio == null) {
			myAudio = audio;
			if (myAudio == null) yield break;
		}

		// A sound that is not playing is left untouched, and the object is not destroyed.
		if (!myAudio.isPlaying) yield break;

		float startTime = Time.time;
		while (Time.time < startTime + duration && myAudio.isPlaying) {
			// Volume falls from 1 to 0 over duration; with duration 3, it is 0.5 at 1.5 s.
			myAudio.volume = 1.0f - ((Time.time - startTime) / duration);
			yield return null;
		}
		
		// Reached on timeout or once the clip stops on its own.
		myAudio.Stop();
		
		if (destroyAfter)
			Destroy(gameObject);
	}
}
