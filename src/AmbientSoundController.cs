/*
 * Keeps a looping ambient clip on the attached audio source and fades it out and pauses it, or
 * fades it back in, through coroutines. The clip is recorded at start and restored after a saved
 * level loads. A shared resuming flag lets each fade cut the other short: fade-in stops a running
 * fade-out before it pauses, and fade-out stops a running fade-in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

[Serializable]
[RequireComponent(typeof(AudioSource))]
public class AmbientSoundController : MonoBehaviour {

	[SerializeThis]
	[HideInInspector]
	public AudioClip actualAmbient;
	private bool resuming = false;

	public virtual void Start()
	{
		if (GlobalUpdater.trailerBuild)
		{
			audio.Stop();
			Destroy(this);
		}
		else
		{
			// When loading a saved level, actualAmbient comes from the saved state instead of the
			// current clip.
			if (LevelSerializer.IsDeserializing) return;
		
			actualAmbient = audio.clip;
		}
	}

	public virtual void OnDeserialized()
	{
		audio.clip = actualAmbient;
		audio.loop = true;
		audio.Play();
	}

	public virtual void FadeOutAndPause(float fadeDuration)
	{
        StartCoroutine(FadeOutAndPauseCoroutine(fadeDuration));
	}

	public virtual IEnumerator FadeOutAndPauseCoroutine(float fadeDuration)
	{
		resuming = false;

		GameObject go = GameObject.Find("Zzz_sound_fromProcedure_AMBIENT");
		// Each found object is renamed before the next Find, so Find moves on to another one and
		// the loop ends when none are left.
		for(; go != null; go.name = "Zzz_sound_fromProcedure_AMBIENT_fading", go = GameObject.Find("Zzz_sound_fromProcedure_AMBIENT")) 
			((FadeSound)go.AddComponent(typeof(FadeSound))).duration = fadeDuration;

        if (!audio.isPlaying) yield break;
        float startTime = Time.time;
        while (Time.time < startTime + fadeDuration && audio.isPlaying && !resuming)
        {
            // Volume falls linearly: with fadeDuration 2, half a second in it is 0.75.
            audio.volume = 1 - (Time.time - startTime) / fadeDuration;
            yield return null;
        }
		// The pause is skipped if a fade-in started during the fade.
		if (!resuming) audio.Pause();
	}

	public virtual void FadeInAndResume(float fadeDuration)
	{
		StartCoroutine (FadeInAndResumeCoroutine (fadeDuration));
	}

	public virtual IEnumerator FadeInAndResumeCoroutine(float fadeDuration)
	{
		resuming = true;
		
		if (audio.clip != actualAmbient) audio.clip = actualAmbient;
		audio.volume = 0;
		audio.Play();
		float startTime = Time.time;
		while(Time.time < startTime + fadeDuration && audio.isPlaying && resuming)
		{
			audio.volume = (Time.time - startTime)/fadeDuration;
			yield return null;
		}
		// Volume is set to full once the loop ends, however it ended.
		audio.volume = 1;
	}
}
