/*
 * Hatches followers when an allied follower strikes this egg, but only while it is on screen. The
 * visibility callbacks switch the "Egg" tag and the registration with GlobalUpdater on and off
 * together, so an egg that is off screen cannot be hit. TryOpenBy first asks CanBeOpenedBy. It
 * then spawns the prefab, sets each new follower's level and type, and gives it either the
 * waypoints or the guard area. It returns the particle color for the caller to show.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Hero/Egg")]
[RequireComponent(typeof(MeshRenderer))]

public class Egg : MonoBehaviour
{
	public float numFollowersToGenerate = 1;
	public int levelOfFollowers = 1;
	public GameObject followerPrefab;
	public AudioClip[] hatchSound;
	public Transform parentObject;
	public PreferedBehavior preferedBehavior = PreferedBehavior.standardBehavior;
	public bool cycleWaypoints = true;
	public GuardArea guardArea;
	public Waypoint[] waypoints;
	public Color particleColor_hatch = new Color(1,1,1,1);	// please note: color is hard to specify, as values should not be to high - like a darker blue
	public Color particleColor_destroy = new Color(.3f,.3f,.3f,1);	// please note: color is hard to specify, as values should not be to high - like a darker blue
	

	
	public virtual void  Start (){
	
		// Unity raises visibility callbacks only when visibility changes, so an egg that starts
		// off screen would otherwise never be untagged or unregistered.
		if(!renderer.isVisible)	OnBecameInvisible();		// if begins invisible, call correct funtion
	}
	public virtual void  OnBecameInvisible (){
		tag = "Untagged";	// when invisible, do not let player hit it with sword
		GlobalUpdater.UnregisterEgg(transform);
	}
	public virtual void  OnBecameVisible (){
		tag = "Egg";	// when visible, let player hit it with sword
		GlobalUpdater.RegisterEgg(transform);
	}
	
	public virtual Color TryOpenBy (Transform attacker){
		if(!CanBeOpenedBy(attacker)){
			return particleColor_destroy;
		}
		
		// The count is a float compared with an int index, so a fractional value rounds up: 2.5
		// runs with i = 0, 1 and 2 and spawns three followers.
		for(int i=0; i<numFollowersToGenerate; i++){
			
			// The int Random.Range excludes its upper bound, so any index from 0 to Length-1 can
			// be picked, and a clip plays once per follower unless there are none.
			if(hatchSound.Length > 0)
				AudioSource.PlayClipAtPoint(hatchSound [UnityEngine.Random.Range(0, hatchSound.Length)], transform.position);
			
			GameObject follower = (GameObject)Instantiate (followerPrefab, transform.position, transform.rotation);
			// put that new follower in the parent group - if it exists
			if(parentObject != null){
				follower.transform.parent = parentObject;
			}
			
			FollowerController fC = (FollowerController) follower.GetComponent(typeof(FollowerController));
			fC.updateMode = UpdateMode.onlyOnScreen;
			
			LevelController levelControl = (LevelController) follower.GetComponent(typeof(LevelController));
			levelControl.SetActualLevel (levelOfFollowers);
			
			// determine type
			fC.SetType(FollowerType.follower, false);
			
			ScriptedMovementController sC = (ScriptedMovementController) follower.GetComponent(typeof(ScriptedMovementController));

			// waypoints
			sC.preferedBehavior = preferedBehavior;
			sC.cycleWaypoints = cycleWaypoints;
			// A null array and an empty array are handled the same way. Waypoints take precedence,
			// and the guard area is used only when there are none.
			if(waypoints == null || waypoints.Length <= 0){
				// we have a guardArea => specify guardArea
				if(guardArea != null){
					fC.SetGuardArea (guardArea);
				}else{
					print	("Egg has no waypoints - nor guardArea spefified - and thus does not know where to go");
				}
				
			}else{
				sC.waypoints = waypoints;
			}
			
		}
		return particleColor_hatch;
	}

	/// <summary>
	/// The attacker is accepted either by its "Follower" tag or by a FollowerController whose type
	/// is follower. Anything else, such as the player, makes TryOpenBy return the destroy color
	/// without spawning anything.
	/// </summary>
	public virtual bool CanBeOpenedBy (Transform attacker){
		
		if(attacker.tag == "Follower"){
			return true;
		}
		
		FollowerController atcFC = (FollowerController) attacker.GetComponent(typeof(FollowerController));
		
		if(atcFC != null && atcFC.followerType == FollowerType.follower){
			return true;
		}
		// else
		return false;
	}
}
