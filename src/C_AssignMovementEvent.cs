/*
 * Pushes a waypoint route and movement settings onto the scripted movement of each non-null
 * target, then reinitialises it. When affectOnlyFollowers is set, it walks every
 * FollowerController on the target and its children. For each, it also sets the update mode,
 * clears worker and forces the deactivator to update. Otherwise it works on the target directly,
 * adding a SimpleMovement first when no ScriptedMovementController is present.
 */
using UnityEngine;

[System.Serializable]
public class C_AssignMovementEvent : C_MultiTargetEvent {
	[DoNotSerialize]public PreferedBehavior preferedBehavior=PreferedBehavior.standardBehavior;
	[DoNotSerialize]public bool cycleWaypoints=true;
	[DoNotSerialize]public bool affectOnlyFollowers=true;
	[DoNotSerialize]public UpdateMode followersUpdateMode=UpdateMode.doubleScreen;
	[DoNotSerialize]public Waypoint[] waypoints=new Waypoint[1];
	public float simpleMovementAcceleration=10.0f;
	public float simpleMovementMaxSpeed=5.0f;
	public bool simpleMovementRotate;

	public virtual void Execute() {			
		if(affectOnlyFollowers){
			for(int i=0;i<targets.Length;i++){
				if(targets[i]==null)continue;
				FollowerController controller=null;
				ScriptedMovementController scriptedMovement=null;
				foreach(FollowerController fr in targets[i].GetComponentsInChildren<FollowerController>()){
					controller=fr;
					scriptedMovement=controller.GetComponent(typeof(ScriptedMovementController)) as ScriptedMovementController;
					scriptedMovement.preferedBehavior=preferedBehavior;
					scriptedMovement.cycleWaypoints=cycleWaypoints;
					// A null first slot means no route, so the default one-element array with an
					// empty slot hands null to the controller.
					scriptedMovement.waypoints=(waypoints.Length>0 && waypoints[0]!=null)?waypoints:null;
					// Reinit runs only after every field is set, so it sees the new route;
					// UpdateScriptedMovement then reads the reinitialised state.
					scriptedMovement.Reinit();
					controller.updateMode=followersUpdateMode;
					controller.worker=false;
					controller.UpdateScriptedMovement();
					FollowerDeactivator deactivator=controller.GetComponent(typeof(FollowerDeactivator)) as FollowerDeactivator;
					deactivator.ForcedUpdate();
				}
			}
		}else{
			for(int i=0;i<targets.Length;i++){
				if(targets[i]==null)continue;
				ScriptedMovementController scriptedMovement=targets[i].GetComponent(typeof(ScriptedMovementController)) as ScriptedMovementController;
				bool noScriptedMovement=false;
				if ( scriptedMovement == null ) {
					noScriptedMovement=true;
					SimpleMovement sm=targets[i].AddComponent(typeof(SimpleMovement)) as SimpleMovement;
					sm.defaultAcceleration=simpleMovementAcceleration;
					sm.maxSpeed=simpleMovementMaxSpeed;
					sm.rotate=simpleMovementRotate;
					// The lookup is repeated after adding SimpleMovement, so the lines below
					// depend on that component supplying a ScriptedMovementController.
					scriptedMovement = targets[i].GetComponent(typeof(ScriptedMovementController)) as ScriptedMovementController;
				}
				scriptedMovement.preferedBehavior=preferedBehavior;
				scriptedMovement.cycleWaypoints=cycleWaypoints;
				scriptedMovement.waypoints=(waypoints.Length>0 && waypoints[0]!=null)?waypoints:null;
				scriptedMovement.Reinit();
				// Only targets that already had scripted movement get their FollowerController
				// refreshed; targets that just received a SimpleMovement skip this.
				if(!noScriptedMovement){
					FollowerController controller=targets[i].GetComponent(typeof(FollowerController)) as FollowerController;
					if(controller!=null){
						controller.UpdateScriptedMovement();
						controller.worker=false;
					}
				}
			}	
		}
	}
	
}
