/*
 * Trigger volume that turns hero following on for each SnakeHeadMovement under the listed snake
 * objects when a collider enters, and off when one leaves.
 */
using UnityEngine;

[System.Serializable]
public class SnakeFollowingEnabler : MonoBehaviour {

[DoNotSerialize]
public GameObject[] snakes;

/// <summary>
/// Any collider counts, with no tag filter, and the children are searched again on every entry.
/// </summary>
public void OnTriggerEnter(Collider col) {
	if( snakes == null ||  snakes.Length == 0 )
		return;

	foreach( GameObject snake in snakes ) {
		foreach( SnakeHeadMovement snakeHeadMovement in snake.GetComponentsInChildren( typeof( SnakeHeadMovement ) ) ) {
			snakeHeadMovement.EnableHeroFollowing();
		}
	}
}

public void OnTriggerExit(Collider col) {
	if( snakes == null ||  snakes.Length == 0 )
		return;

	foreach( GameObject snake in snakes ) {
		foreach( SnakeHeadMovement snakeHeadMovement in snake.GetComponentsInChildren( typeof( SnakeHeadMovement ) ) ) {
			snakeHeadMovement.DisableHeroFollowing( transform );
		}
	}
}
}
