using UnityEngine;

/// <summary>
/// What a follower is doing now.
/// </summary>
public enum FollowerState
{
	unknown,
	idle,
	followingHero,
	attacking,
	scriptedMovement
}
