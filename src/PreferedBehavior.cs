using UnityEngine;

/// <summary>
/// What a creature ignores when it looks for something to do.
/// </summary>
public enum PreferedBehavior
{
	standardBehavior,
	ignoreEnemies,
	ignoreAllyHeroes,
	ignoreEverything
}
