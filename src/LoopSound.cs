using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Hero/Loop sound")]
public class LoopSound : MonoBehaviour {
    /// <summary>
    /// Sonido que se reproducirá al finalizar el último
    /// </summary>
	[DoNotSerialize]
	public AudioClip sound;
	
	 public void Update () {
		// Restarts the clip whenever playback stops, giving a continuous loop with a check every
		// frame.
		if(!audio.isPlaying){
			audio.clip = sound;
			audio.Play();
		}
	}
}
