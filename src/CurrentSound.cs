using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CurrentSound : MonoBehaviour {
	[DoNotSerialize] public Current current;
	[DoNotSerialize] public AudioClip weakCurrentSound;
	[DoNotSerialize] public AudioClip mediumCurrentSound;
	[DoNotSerialize] public AudioClip strongCurrentSound;
	bool dynamicCurrent;
	
	AudioSource myAudio;
	float originalVolume;
	//Maximum available intensity, to determine the stroinger of two non-zero intensity values in A and B
	float currentMaxIntensity;
	
	public virtual void Start () {
		if (!current)
		{
			current = (Current)GetComponent(typeof(Current));
			if (current == null && transform.parent != null)
			{
				if (transform.parent.GetComponent(typeof(Current)) != null)
					current = ((Current)transform.parent.GetComponent(typeof(Current)));
				else
				{
					// Disabled as well, since the destroy waits for the end of the frame and Update
					// would still run once without a current.
					enabled = false;
					Destroy(this);
					return;
				}
			}
		}
		myAudio = audio;
		myAudio.loop = true;
		dynamicCurrent = current.durationA > 0;
		
		// The clip is chosen once from |intensityA|: up to 19 weak, up to 29 medium, above that
		// strong.
		if (Mathf.Abs(current.intensityA) <= 19)
			myAudio.clip = weakCurrentSound;
		else if (Mathf.Abs(current.intensityA) <= 29)
			myAudio.clip = mediumCurrentSound;
		else
			myAudio.clip = strongCurrentSound;
		myAudio.Play();
		
		// A current with no durationA keeps its looping clip at a fixed volume, so this script is
		// no longer needed. It is disabled too, so Update does not run once more before the destroy
		// and silence the clip.
		if (!dynamicCurrent)
		{
			enabled = false;
			Destroy(this);
		}
		else
		{
			originalVolume = myAudio.volume;
			// Volume scales with |intensity| over the larger of |intensityA| and |intensityB|,
			// e.g. 10 of a max of 40 plays at a quarter of the original volume.
			currentMaxIntensity = Mathf.Max(Mathf.Abs(current.intensityA), Mathf.Abs(current.intensityB));
		}
	}
	
	public virtual void Update () {
		myAudio.volume = Mathf.Lerp(0, originalVolume, Mathf.Abs(current.intensity)/currentMaxIntensity);
	}
}
