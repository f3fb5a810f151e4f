/*
 * Plays randomly picked clips from the sounds array when a collider enters or stays in this
 * trigger, depending on triggerType. For the battle type, the static battleMusicPlaying flag is
 * shared by every trigger. Staying in the zone during a fight sets the flag and fades the ambient
 * controller out. Update fades the music in, and once the fight ends it clears the flag, fades
 * this source out and resumes the ambient sound. FadeOutCoroutine and the fadingOut flag let later
 * events cancel a fade in progress.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Hero/Sound trigger")]
[RequireComponent(typeof(AudioSource))]
public class SoundTrigger : MonoBehaviour 
{
	public	SoundTriggerType	triggerType		= SoundTriggerType.onFirstEnter;
	public	float				fadeDuration	= 3.0f;

	public	AudioClip[]			sounds;
	
	bool						playerIn			= false;
	bool						fadingOut			= false;
	
	private	AudioSource			myAudio;

	[System.NonSerialized]
	static 	public	bool		battleMusicPlaying	= false;
	
	public virtual void Start()
	{
	    myAudio = audio;
		
		// Battle music starts silent and is raised by Update.
		if ( triggerType == SoundTriggerType.battle )	myAudio.volume = 0;
	}
	
	public virtual void OnTriggerEnter( Collider other )
	{
		if ( GlobalUpdater.trailerBuild )	Destroy( this );
		else
		{
			if ( sounds.Length == 0 )	return;
		
			AudioClip	clip	= null;
		
			switch ( triggerType )
			{
				case SoundTriggerType.onFirstEnter:
							// The integer Random.Range excludes its upper bound, so every index it
							// returns is valid.
							clip	= sounds[Random.Range(0,sounds.Length)];
							if ( clip != null )	AudioSource.PlayClipAtPoint( clip, transform.position );
							// Destroying the object makes this a one-shot sound.
							Destroy( gameObject );
							return;
				case SoundTriggerType.onEnter:
							clip	= sounds[Random.Range(0,sounds.Length)];
							if ( clip != null )	AudioSource.PlayClipAtPoint( clip, transform.position );
							return;
				case SoundTriggerType.onStay:
							return;
			}
		}
	}
	
	public virtual void Update()
	{
		switch ( triggerType )
		{
			case SoundTriggerType.onFirstEnter:		return;
			case SoundTriggerType.onEnter:			return;
			case SoundTriggerType.onStay:			return;
			case SoundTriggerType.battle:
				if ( !battleMusicPlaying )
				{
					if ( myAudio.isPlaying && !fadingOut )	FadeOut( false );
				}
				else
				{
					if ( !myAudio.isPlaying && GlobalUpdater.activeAntifollowers.Count > 1 )
					{
						myAudio.clip	= sounds[Random.Range(0,sounds.Length)];
						myAudio.Play();
					}
				} // end else
				
				if ( !GlobalUpdater.FightIsOn() && battleMusicPlaying )
				{
					battleMusicPlaying	= false;
					
					FadeOut( false );

					AmbientSoundController	ambientSoundController = (AmbientSoundController)FindObjectOfType(typeof(AmbientSoundController));
					if ( ambientSoundController != null )	ambientSoundController.FadeInAndResume( fadeDuration );
				}

				if ( GlobalUpdater.FightIsOn() )
				{
					// Clearing fadingOut ends any running fade loop, so a fight that resumes
					// cancels the fade-out.
					fadingOut	= false;
				
					// Volume rises by 2 per second, so from 0 it reaches full volume in about half
					// a second.
					if ( battleMusicPlaying && !fadingOut )	myAudio.volume	= Mathf.Min( 1.0f, myAudio.volume + Time.deltaTime*2.0f );
				}

				break; // end case battle
		} // end switch
	}
	
	public virtual void OnTriggerStay( Collider other )
	{
		// Any collider staying inside marks the player as present, and an onStay fade-out checks
		// this flag to stop early.
		playerIn			= true;

		if ( sounds.Length == 0 )	return;
		
		switch ( triggerType )
		{
			case SoundTriggerType.onFirstEnter:	return;
			case SoundTriggerType.onEnter:		return;
			case SoundTriggerType.onStay:
				myAudio.volume				= 1;
				if ( myAudio.isPlaying == false )
				{
					myAudio.volume			= 1;
					myAudio.clip			= sounds[Random.Range(0,sounds.Length)];
					myAudio.Play();
				}
				return;

			case SoundTriggerType.battle:
						if ( GlobalUpdater.FightIsOn() )
						{
							if ( !myAudio.isPlaying && GlobalUpdater.activeAntifollowers.Count > 1 )
							{
								myAudio.clip	= sounds[Random.Range(0,sounds.Length)];
								myAudio.Play();
							}

							if ( !battleMusicPlaying )
							{
								battleMusicPlaying	= true;

								AmbientSoundController	ambientSoundController = (AmbientSoundController)FindObjectOfType(typeof(AmbientSoundController));
								if ( ambientSoundController != null )	ambientSoundController.FadeOutAndPause( fadeDuration );
							}
						}
						return;
		}
	}

	public virtual void OnTriggerExit( Collider other )
	{
		switch ( triggerType )
		{
			case SoundTriggerType.onFirstEnter:	return;
			case SoundTriggerType.onEnter:		return;
			case SoundTriggerType.onStay:
				if ( myAudio.isPlaying )
				{
					playerIn		= false;
					FadeOut( false );
				}
				return;
		}
	}
	
	public virtual void FadeOut( bool destroyAfter )	{	StartCoroutine( FadeOutCoroutine( destroyAfter ) );	}

	
	public virtual IEnumerator FadeOutCoroutine( bool destroyAfter )
	{
		// A second call while a fade is running returns at once, so only one fade per source runs.
		if ( fadingOut )	yield break;
		
		fadingOut						= true;
		
		float	startTime				= Time.time;
		float	endTime					= startTime + fadeDuration;
		
		while ( Time.time < endTime && fadingOut )
		{
			if ( triggerType == SoundTriggerType.onStay && playerIn )	 break;
			if ( triggerType == SoundTriggerType.battle && battleMusicPlaying )	break;

			// With fadeDuration 3, after 1.5 seconds vol is 0.5 and the volume drops to 0.5.
			float	vol		= ( Time.time - startTime ) / fadeDuration;
			myAudio.volume	= 1 - vol;
			yield return null;
		}
		
		if ( fadingOut )
		{
			// If the player came back into an onStay zone, the clip keeps playing.
			if ( !playerIn || triggerType != SoundTriggerType.onStay )
			{
				myAudio.Stop();
				if ( destroyAfter )	Destroy( gameObject );
			}
		}

		// Reset so that a later FadeOut can start again.
		fadingOut			= false;
	}
}
