/*
 * Holds a character that has no waypoints near the spot where it starts. Start creates a separate
 * kinematic anchor object there and ties the character to it with a SpringJoint built from the
 * public spring settings, and OnDestroy removes that anchor.
 */
using UnityEngine;
using System;

// Warning - cannot put this script on a parent, as children will use it too
[Serializable]
[RequireComponent(typeof(Rigidbody))]
[AddComponentMenu("Hero/Fix to spot")]
public class FixToSpot : MonoBehaviour {
	public float springStrength = 10.0f;
	public float springDamper;
	public float springMinDistance;
	public float springMaxDistance = .5f;
	
	private GameObject fixSpot;
	
	// Use this for initialization
	public virtual void  Start (){
	
		// works only if this person has no waypoints
		ScriptedMovementController sMC = (ScriptedMovementController) GetComponent(typeof(ScriptedMovementController));
		// A character with at least one waypoint is left free, and fixSpot stays null.
		if(sMC != null && sMC.waypoints != null && sMC.waypoints.Length > 0){
			return;
		}
		
		fixSpot = new GameObject("Zzz_FixToSpot");
		fixSpot.transform.position = transform.position;
		
		Rigidbody aR =  (Rigidbody) fixSpot.AddComponent(typeof(Rigidbody));
		// Because the anchor is kinematic, neither the spring nor gravity moves it, so only the
		// character is pulled.
		aR.isKinematic = true;
		
		SpringJoint sJ = (SpringJoint) gameObject.AddComponent(typeof(SpringJoint));
		sJ.connectedBody = aR;
		sJ.spring = springStrength;
		sJ.damper = springDamper;
		sJ.minDistance = springMinDistance;
		sJ.maxDistance = springMaxDistance;
		     
	}
	
	public virtual void OnDestroy (){
		// otherwise is interfers with play mode in the editor
		if(GlobalUpdater.appIsQuitting){
			return;
		}
		
		// The anchor is a root object, not a child, so it would outlive the character without this
		// call.
		Destroy (fixSpot);
	}

}
