using UnityEngine;

/// <summary>
/// Whom a StinkArea repels.
/// </summary>
public enum StinkAreaType
{
	repelAll,
	repelFollowers,
	repelAntifollowers
}
