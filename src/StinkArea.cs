/*
 * Repels objects standing in this trigger: the area type and the collider's tag decide whether an
 * object is affected, and affected objects get this area through their FollowerController.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Hero/Stink area")]
public class StinkArea : MonoBehaviour {

[DoNotSerialize]
public StinkAreaType type = StinkAreaType.repelAll;
[DoNotSerialize]
public float stinkIntensity = 0.75f;

public void OnTriggerStay( Collider other ) {
	bool doSmth = false;
	// A type not listed here leaves doSmth false, so the area affects nothing.
	switch( type ) {
		case StinkAreaType.repelAll:
			doSmth = true;
			break;
		case StinkAreaType.repelFollowers:
			doSmth = other.tag == "Follower";
			break;
		case StinkAreaType.repelAntifollowers:
			doSmth = other.tag == "Antifollower";
			break;
	}
	
	if( doSmth ) {
		FollowerController followerController = (FollowerController)other.GetComponent( typeof( FollowerController ) );
		if( followerController != null )
			followerController.SetStinkArea( this );
	}
}
}
