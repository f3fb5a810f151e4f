/*
 * Holds a snake disabled until any collider enters, then enables it and removes this component or
 * its object.
 */
using UnityEngine;

[System.Serializable]
public class Trigger_AwakenSnake : MonoBehaviour {

[DoNotSerialize]
public Snake snake;
[DoNotSerialize]
public bool destroyThisObjectAfter = true;

public void Awake() {
	snake.enabled = false;
}

public void OnTriggerEnter( Collider col ) {
	if( snake != null )
		snake.enabled = true;
	
	if( destroyThisObjectAfter )
		Destroy( gameObject );
	else
		Destroy( this );
}

/// <summary>
/// Enables the snake even if this is destroyed without a trigger entry.
/// </summary>
public void OnDestroy() {
	if( snake != null )
		snake.enabled = true;
}
}
