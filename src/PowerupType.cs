using UnityEngine;

/// <summary>
/// What a powerup gives when taken.
/// </summary>
public enum PowerupType
{
	heroHeal
}
