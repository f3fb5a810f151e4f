/*
 * Plays rubbing sounds when rope segments collide. Prepare adds an informer to each segment, and
 * each informer calls CollisionDetected. With dynamicVolume, each call raises a target volume, and
 * a single Fading coroutine ramps the AudioSource toward it and lets it die away. Without it, a
 * random clip plays at full volume if nothing is already playing.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Rope rub sound controller")]
[RequireComponent(typeof(AudioSource))]
public partial class Rope_rubSoundController : MonoBehaviour
{
    [DoNotSerialize] public float sensitivityTreshold;
    [DoNotSerialize] public bool dynamicVolume;
    [DoNotSerialize] public AudioClip[] sounds;

    private float actVolume;
    private float targetVolume;
    private bool isFading;

    public Rope_rubSoundController()
    {
        sensitivityTreshold = 5;
        dynamicVolume = true;
    }

    public virtual void Prepare(Transform[] segments)
    {
        // The threshold is passed squared so that informers can compare squared relative speeds.
        foreach(Transform segment in segments)
        {
            ((Rope_rubSoundInformer)segment.gameObject.AddComponent(typeof(Rope_rubSoundInformer))).Set(this, sensitivityTreshold * sensitivityTreshold);
        }
    }

    public virtual void CollisionDetected()
    {
        if (dynamicVolume)
        {
            // Each collision adds 0.025, capped at 1, so 40 calls from zero reach the full target.
            targetVolume = Mathf.Min(1, targetVolume + 0.025f);
            // Fading is started on every call, but extra instances stop at once while one is
            // running.
            StartCoroutine(Fading());
        }
        else
        {
            if (!audio.isPlaying)
            {
                audio.volume = 1;
                audio.clip = sounds[(UnityEngine.Random.Range(0, sounds.Length))];
                audio.Play();
            }
        }
    }

    public virtual IEnumerator Fading()
    {
        if (isFading) yield break;
        isFading = true;

        // The volume rises by 1 per second toward the target; once it reaches the target, both
        // fall by 2 per second. For example, a target of 0.5 from silence takes about 0.5 s to
        // reach, then about 0.25 s to fall back to zero.
        while (targetVolume > 0.25f || actVolume > 0)
        {
            if (actVolume < targetVolume)
            {
                actVolume += 1 * Time.deltaTime;
            }
            else
            {
                targetVolume -= 2 * Time.deltaTime;
                actVolume -= 2 * Time.deltaTime;
            }

            audio.volume = actVolume;

            // A new random clip starts whenever the last one ends, so the sound lasts through the
            // whole fade.
            if (!audio.isPlaying)
            {
                audio.clip = sounds[UnityEngine.Random.Range(0, sounds.Length)];
                audio.Play();
            }

            yield return null;
        }

        // Resets the state so the next collision can start a new fade.
        actVolume = 0;
        audio.Stop();
        isFading = false;
    }
}
