using UnityEngine;

/// <summary>
/// What an AI hero does; changeAIMode events pick these by number (0 to 6).
/// </summary>
public enum AIMode
{
	none,
	hostile,
	follow,
	heal,
	followAndHeal,
	hostileAndHeal,
	agressiveFollow
}
