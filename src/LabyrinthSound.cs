using System;
using UnityEngine;

/// <summary>
/// Fades a looping sound in or out according to how fast the rigidbody spins.
/// </summary>
[RequireComponent(typeof(AudioSource))]
[Serializable]
public class LabyrinthSound : MonoBehaviour 
{
	[DoNotSerialize] public AudioClip rotateSound;
	[DoNotSerialize] public float minAngularVelocity;
	[DoNotSerialize] public float maxAngularVelocity;
	
	private AudioSource myAudio;
	private Rigidbody myRigidbody;
	
	public LabyrinthSound()
	{
		minAngularVelocity = 0.02f;
		maxAngularVelocity = 0.1f;
	}
	
	public virtual void Start()
	{
		myAudio = audio;
		myRigidbody = rigidbody;
		
		myAudio.volume = 0;
		myAudio.clip = rotateSound;
	}
	
	public virtual void Update()
	{
		// Target volume 0 to 1 as angular speed goes from min to max; Lerp clamps it, so 0.06
		// gives 0.5.
		var volume = Mathf.Lerp(0, 1, (myRigidbody.angularVelocity.magnitude - minAngularVelocity) / (maxAngularVelocity - minAngularVelocity));
		// Volume moves at most 1.5 per second toward the target.
		if (myAudio.volume > volume) myAudio.volume = myAudio.volume - 1.5f * Time.deltaTime;
		else if (myAudio.volume < volume) myAudio.volume = myAudio.volume + 1.5f * Time.deltaTime;
		
		// Below 0.025, unless it is rising toward a louder target, the sound stops and is pushed
		// further down, so it does not restart just above the threshold.
		if (myAudio.volume < 0.025f && volume < 0.025f)
		{
			myAudio.Stop();
			myAudio.volume = myAudio.volume - 0.05f;
			if (myAudio.volume <= 0)
				myAudio.Stop();
		}
		else if (!myAudio.isPlaying) myAudio.Play();
	}
}
