using UnityEngine;
using System.Collections;

/// <summary>
/// Plays a random clip from the list after a random wait, repeating while enabled.
/// </summary>
[System.Serializable]
[AddComponentMenu("Hero/Idle Sounds")]
public class SytaroIdleSounds : MonoBehaviour {
	
	[DoNotSerialize]
	public AudioClip[] idleSounds;
	[DoNotSerialize]
	public Vector2 idleSoundDelay = new Vector2(4, 8);
	
	private AudioSource myAudio;
	
	private bool running = false;

	public void Start () {
		myAudio = audio;
		// With no clips or no AudioSource there is nothing to play, so the component removes
		// itself.
		if(idleSounds == null || idleSounds.Length == 0 || myAudio == null)
			Destroy(this);
	}
	
	public void OnEnable () {
		StartCoroutine(IdleSounds());
	}
	
	public void OnDisable () {
		// The loop ends with the component or its object, so no clip plays while disabled, and
		// OnEnable starts it again.
		StopAllCoroutines();
		running = false;
	}
	
	public IEnumerator IdleSounds () {
		// OnEnable runs each time the component is enabled; the flag stops a second loop from
		// starting while one is still waiting.
		if(running)
			yield break;
		
		running = true;
		
		while(enabled) {
			yield return new WaitForSeconds(Random.Range(idleSoundDelay.x, idleSoundDelay.y));
			// The int Random.Range overload excludes the upper bound, so every index is valid.
			AudioClip snd = idleSounds[Random.Range(0, idleSounds.Length)];
			if(snd != null) {
				audio.clip = snd;
				audio.Play();
			}
		}
		
		running = false;
	}
}
