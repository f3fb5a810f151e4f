/*
 * On Start, plays one randomly chosen clip from sounds once at this object's position, and skips
 * an empty array or a null entry.
 */
using UnityEngine;

[AddComponentMenu("Hero/Sound on start")]
///<summary>
/// The SoundOnStart class.
///</summary>
[System.Serializable]
public class SoundOnStart : MonoBehaviour 
{
	public  AudioClip[] sounds;

	public virtual void Start()
	{
	    if (sounds.Length > 0)
		{
	         // The integer Random.Range excludes its upper bound, so the index is always valid.
	         var sound = sounds[Random.Range(0, sounds.Length)];
	         if (sound != null) AudioSource.PlayClipAtPoint(sound, transform.position);
	    }
	}
}
