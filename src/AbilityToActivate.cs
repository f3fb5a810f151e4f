using UnityEngine;

/// <summary>
/// The hero ability that an ActivateAbility pickup enables.
/// </summary>
public enum AbilityToActivate
{
	knockback,
	callback,
	payback
}
