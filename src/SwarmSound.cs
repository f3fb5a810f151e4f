/*
 * Plays a swim sound whose clip follows swarm size and whose volume follows a rigidbody's speed.
 * Start picks the rigidbody, falling back to the player hero, and notes whether it is evil. Update
 * then reads the matching follower count each frame.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent( typeof( AudioSource ) )]
public class SwarmSound : MonoBehaviour {

[DoNotSerialize]
public AudioClip[] swarmSwimSounds;
[DoNotSerialize]
public int maxSwarmSize = 20;
[DoNotSerialize]
public Rigidbody controlRigidbody;
[DoNotSerialize]
public float maxVolumeSpeed = 14;

private int swarmSizeSoundsInterval;

private AudioSource myAudio;
private int prevSoundId = -1;

private bool controlRigidbodyIsEvil;

public void Start() {
	myAudio = audio;

	// Integer division: with maxSwarmSize 20 and 3 clips, each clip covers 6 followers.
	swarmSizeSoundsInterval = maxSwarmSize / swarmSwimSounds.Length;

	if( controlRigidbody == null ) {
		foreach( HeroController heroController in FindObjectsOfType( typeof( HeroController ) ) ) {
			if( heroController.player ) {
				controlRigidbody = heroController.rigidbody;
				controlRigidbodyIsEvil = heroController.IsEvil();
				break;
			}
		}

		// Without a player hero there is nothing to track, so the component removes itself. It is
		// disabled too, since Update would still run once before the destroy.
		if( controlRigidbody == null ) {
			enabled = false;
			Destroy( this );
		}
	}
	else
		controlRigidbodyIsEvil = controlRigidbody.tag == "Antifollower" || controlRigidbody.tag == "Antihero";
}

public void Update() {
	// The target never drops below 0.2, and the volume eases toward it at 0.5 per second; speed 7
	// with maxVolumeSpeed 14 gives a target of 0.5.
	float targetVolume = Mathf.Max( 0.2f, controlRigidbody.velocity.magnitude / maxVolumeSpeed );
	if( myAudio.volume > targetVolume )
		myAudio.volume -= Time.deltaTime * 0.5f;
	else if( myAudio.volume < targetVolume )
		myAudio.volume += Time.deltaTime * 0.5f;

	int soundId;
	soundId =  ( ( controlRigidbodyIsEvil ) ? GlobalUpdater.activeAntifollowers.Count : GlobalUpdater.activeFollowers.Count ) / swarmSizeSoundsInterval;
	// With an interval of 6, 13 followers give index 2, and larger swarms stay on the last clip; a
	// clip is restarted only when the index changes.
	soundId = Mathf.Min( soundId, swarmSwimSounds.Length - 1 );

	if( soundId != prevSoundId ) {
		myAudio.clip = swarmSwimSounds[ soundId ];
		myAudio.Play();

		prevSoundId = soundId;
	}
}
}
