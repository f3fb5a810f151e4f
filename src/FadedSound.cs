/*
 * Plays a clip, moves its volume from a start value to an end value over a given time, and then
 * destroys its own game object once the clip is over. StartPlaying is the entry point and runs the
 * work as a coroutine.
 */
using System;

using UnityEngine;
using System.Collections;

[Serializable]
[RequireComponent(typeof(AudioSource))]
public class FadedSound : MonoBehaviour {
	public virtual void Start() {
		gameObject.name = "FadedSound";
	}

	public virtual void StartPlaying(AudioClip sound, float startVolume,
			float endVolume, float fadeDuration) {
		StartCoroutine(StartPlayingCoroutine(sound, startVolume, endVolume,
			fadeDuration));
	}

	public virtual IEnumerator StartPlayingCoroutine(AudioClip sound,
			float startVolume, float endVolume, float fadeDuration) {
		float startTime = Time.time;
		float fadeEndTime = startTime + fadeDuration;

		audio.volume = startVolume;
		audio.clip = sound;
		audio.Play();

		while (Time.time < fadeEndTime) {
			// If playback stops during the fade, the coroutine quits and the object is not
			// destroyed.
			if (!audio.isPlaying) yield break;

			// Linear interpolation; for a 0 to 1 fade over 2 s, the volume is 0.5 at 1 s.
			float vol = Mathf.Lerp(startVolume, endVolume,
				(Time.time - startTime) / fadeDuration);
			audio.volume = vol;
			yield return null;
		}

		// Waits for the rest of the clip; a 10 s clip with a 2 s fade waits 8 s more.
		yield return new WaitForSeconds(sound.length - fadeDuration);
		
		Destroy(gameObject);
	}
}
