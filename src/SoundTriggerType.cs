using UnityEngine;

/// <summary>
/// When a SoundTrigger plays its sound.
/// </summary>
public enum SoundTriggerType
{
	onFirstEnter,
	onEnter,
	onStay,
	battle
}
