/*
 * When this object is destroyed, the assigned hero activates the configured ability with the
 * stored cellZ value.
 */
using System;
using UnityEngine;

///<summary>
/// The ActivateAbility class.
///</summary>
[Serializable]
public class ActivateAbility : MonoBehaviour 
{
	[DoNotSerialize] public HeroController hero;
	[DoNotSerialize] public AbilityToActivate abilityToActivate = AbilityToActivate.knockback;
	[DoNotSerialize] public float cellZ = 4;

	public virtual void OnDestroy()
	{
		// Skipped while GlobalUpdater.appIsQuitting is set, so quitting does not trigger the
		// ability.
		if (GlobalUpdater.appIsQuitting) return;
		if (hero != null) hero.ActivateAbility(abilityToActivate, cellZ);
	}
}
