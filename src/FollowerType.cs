using UnityEngine;

/// <summary>
/// Which side a creature is on: followers join the player, antifollowers fight them.
/// </summary>
public enum FollowerType
{
	follower,
	antifollower
}
