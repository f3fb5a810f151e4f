/*
 * Runs one step of a scripted sequence. Each C_ScriptedEvent stores an eventType, up to three
 * generic numbers, a duration, a sound, one target and several payload objects. Execute branches
 * on eventType and then does one of these: flips shared flags on GlobalUpdater.instance, drives
 * the camera or sound objects, acts on the single target, or hands off to one of the payload
 * classes below. Completed is polled after Execute, and it depends on the start time that Execute
 * records, so the two must be called in that order. Only delay events take time; every other type
 * finishes inside Execute.
 */
using UnityEngine;
using System.Collections; //- for Coroutine
using System;

//-----------------Scripting Events
[Serializable]
public class C_ScriptedEvent
{	
	/// <summary>
	/// The label also names sound objects for playSound and fadeSound, which upper-case it. The
	/// label "AMBIENT", in any case, takes the ambient-music path.
	/// </summary>
	[DoNotSerialize]
	public string				eventLabel;
	[DoNotSerialize]
	public ScriptingEventType	eventType;
	/// <summary>
	/// Its meaning depends on eventType: side selector for attacking, loop flag for playSound,
	/// scale amount, AI mode index, follower count for loadNextLevel, damage amount, or signed
	/// shake strength.
	/// </summary>
	[DoNotSerialize]
	public float				eventValue;
	/// <summary>
	/// Only shakeHero reads eventValue2 and eventValue3, as the hero's shake radius on X and Y.
	/// </summary>
	[DoNotSerialize]
	public float				eventValue2;
	[DoNotSerialize]
	public float				eventValue3;
	/// <summary>
	/// Completed uses duration as the wait for delay events, and fades use it as their length. For
	/// rescale and loadNextLevel only whether it is zero matters.
	/// </summary>
	[DoNotSerialize]
	public float				duration;
	/// <summary>
	/// Each payload is read only by the event types that delegate to it. However,
	/// multiTargetEventData.targets is also read directly by assignGuardAreaToFollowers, relocate
	/// and enterTunnel.
	/// </summary>
	[DoNotSerialize]
	public C_InstantiateObjectEvent
								instantiateEventData;
	[DoNotSerialize]
	public C_StartScriptedProcedureEvent
								startScriptsEventData;
	[DoNotSerialize]
	public C_MultiTargetEvent
								multiTargetEventData;
	[DoNotSerialize]
	public C_AssignMovementEvent
								assignMovementEventData;
	[DoNotSerialize]
	public AudioClip			sound;
	[DoNotSerialize]
	public Transform			singleTarget;


	/// <summary>
	/// Execute writes this value and Completed compares it against Time.time.
	/// </summary>
	private float				executingStartTime					= 0.0f; //- time when execution is started
	private bool				completed							= false;


	/// <summary>
	/// A new event is a delay with duration 0, so it counts as completed on its first check.
	/// </summary>
	public C_ScriptedEvent () {
		eventLabel	= "-- event description";
		eventType	= ScriptingEventType.delay;
	}
	//--------- Execute function -----------
	public virtual void Execute(ScriptedProcedure procedureObj)
	{
		// The start time is recorded before the type switch, so every type has one, even those
		// that return early.
		executingStartTime = Time.time;
		GameObject soundObject;
		GuardArea guardArea;
		FollowerController fc;


		if (eventType == ScriptingEventType.fadeIn) {
			// Fade-in runs 0.1 s longer than the given duration, so a duration of 2 fades over 2.1
			// s. Fade-out uses the duration as is.
			CameraFade.StartAlphaFade( Color.black, true, duration + 0.1f );
		} else if (eventType == ScriptingEventType.fadeOut) {
			CameraFade.StartAlphaFade( Color.black, false, duration );
		} else if (eventType == ScriptingEventType.instantiateObject) {
			instantiateEventData.Execute();
		} else if (eventType == ScriptingEventType.startScriptedProcedure) {
			startScriptsEventData.Execute();
		} else if (eventType == ScriptingEventType.assignMovement) {
			assignMovementEventData.Execute();
		} else if (eventType == ScriptingEventType.activateAll) {
			multiTargetEventData.Execute(eventType);
		} else if (eventType == ScriptingEventType.deactivateAll) {
			multiTargetEventData.Execute(eventType);
		} else if (eventType == ScriptingEventType.activateFollowers) {
			multiTargetEventData.Execute(eventType);
		} else if (eventType == ScriptingEventType.deactivateFollowers) {
			multiTargetEventData.Execute(eventType);
		} else if (eventType == ScriptingEventType.disableAllColliders) {
			multiTargetEventData.Execute(eventType);
		} else if (eventType == ScriptingEventType.openGates) {
			multiTargetEventData.Execute(eventType);
		} else if (eventType == ScriptingEventType.closeGates) {
			multiTargetEventData.Execute(eventType);
		} else if (eventType == ScriptingEventType.enableAttacking) {
			// eventValue picks the side: 1 changes only followers, 2 changes only antifollowers,
			// and any other value such as 0 changes both.
			if(eventValue != 2)
				GlobalUpdater.instance.followersAttackingEnabled = true;
			if(eventValue!=1)
				GlobalUpdater.instance.antifollowersAttackingEnabled = true;
		} else if (eventType == ScriptingEventType.disableAttacking) {
			if(eventValue != 2)
				GlobalUpdater.instance.followersAttackingEnabled = false;
			if(eventValue!=1)
				GlobalUpdater.instance.antifollowersAttackingEnabled = false;
		} else if (eventType == ScriptingEventType.enableControls) {
			GlobalUpdater.instance.playerControlsEnabled = true;
		} else if (eventType == ScriptingEventType.disableControls) {
			GlobalUpdater.instance.playerControlsEnabled = false;
		} else if (eventType == ScriptingEventType.fixCamera) {
            GlobalUpdater.instance.cameraFixed = true;
		} else if (eventType == ScriptingEventType.freeCamera) {
            GlobalUpdater.instance.cameraFixed = false;
        } else if (eventType == ScriptingEventType.cutsceneOn) {
			// The cutscene switches set all four flags to fixed values. cutsceneOff does not
			// restore earlier values, so it always ends with the camera fixed and attacking
			// enabled.
			GlobalUpdater.instance.followersAttackingEnabled = false;
			GlobalUpdater.instance.antifollowersAttackingEnabled = false;
			GlobalUpdater.instance.playerControlsEnabled = false;
            GlobalUpdater.instance.cameraFixed = false;
        } else if (eventType == ScriptingEventType.cutsceneOff) {
			GlobalUpdater.instance.followersAttackingEnabled = true;
			GlobalUpdater.instance.antifollowersAttackingEnabled = true;
			GlobalUpdater.instance.playerControlsEnabled = true;
            GlobalUpdater.instance.cameraFixed = true;
        } else if (eventType == ScriptingEventType.rezoom) {
            // eventValue is read as a percentage: 50 gives a bonus height of 0.5, applied over
            // duration.
            CameraMovement.SetBonusCamHeight( eventValue / 100, duration );
		} else if (eventType == ScriptingEventType.playSound) {
			// Without a clip the method returns before any sound object is created.
			if(sound == null)
				return;
			if(eventLabel.ToUpper() == "AMBIENT"){
				if(GlobalUpdater.trailerBuild)
					return;
				SoundTrigger.battleMusicPlaying = false;
				// Only the first AmbientSoundController found is updated: its ambient clip is
				// replaced and its own FadeSound, if any, fades out.
				AmbientSoundController amsc = (AmbientSoundController) UnityEngine.Object.FindObjectOfType( typeof (AmbientSoundController) );
				if(amsc != null){
					amsc.actualAmbient = sound;
					FadeSound tmpfade = (FadeSound) amsc.GetComponent(typeof(FadeSound));
					if(tmpfade != null)
                        tmpfade.FadeOut();
                }
                GameObject tmpOld = GameObject.Find("Zzz_sound_fromProcedure_AMBIENT");
                // Each earlier procedure ambient gets a 3 s FadeSound and is renamed. Renaming is
                // what ends the loop; otherwise Find would keep returning the same object.
                while (tmpOld != null){
					FadeSound fs = (FadeSound) tmpOld.AddComponent(typeof(FadeSound));
					fs.duration = 3;
					tmpOld.name = "Zzz_sound_fromProcedure_AMBIENT_fading";
					tmpOld = GameObject.Find("Zzz_sound_fromProcedure_AMBIENT");
				}
			}
			// The object name is how later fadeSound events find this sound: they look up
			// "Zzz_sound_fromProcedure_" plus their own label, upper-cased the same way.
			soundObject = new GameObject("Zzz_sound_fromProcedure_" + eventLabel.ToUpper());

            //- needed for proper 3D sounds
            soundObject.transform.position = (singleTarget != null) ? singleTarget.position : Vector3.zero;
			
			// A one-shot sound (eventValue 0) gets a DelayedDestroy set to clip length plus 1 s. A
			// 4 s clip is removed after 5 s, while looping sounds stay until faded or destroyed.
			AudioSource		audioSourceComponent = (AudioSource) soundObject.AddComponent(typeof(AudioSource));
			//- eventValue equal to 0 plays it once and destroys it afterwards, anything else loops
			if(eventValue == 0)
				((DelayedDestroy) soundObject.AddComponent(typeof(DelayedDestroy))).delay = sound.length + 1;
			audioSourceComponent.loop = eventValue != 0;
			audioSourceComponent.clip = sound;
			audioSourceComponent.Play();
		} else if (eventType == ScriptingEventType.assignGuardAreaToFollowers) {
			// Every FollowerController anywhere under each target, nested children included, gets
			// the same guard area. Nothing happens if singleTarget has no GuardArea.
			guardArea = (GuardArea) singleTarget.GetComponent( typeof ( GuardArea ) );
			if ( guardArea != null ) {
				foreach(GameObject currGO in multiTargetEventData.targets) {
					if(currGO == null)
						continue;
					foreach(FollowerController followerC in currGO.GetComponentsInChildren(typeof(FollowerController))) {
						followerC.SetGuardArea( guardArea );
					}
				}
			}
		} else if (eventType == ScriptingEventType.destroyAll) {
            multiTargetEventData.Execute(eventType);
        } else if (eventType == ScriptingEventType.rescale) {
            // With a nonzero duration, eventValue is added to each axis: scale 1 and value 0.5
            // give 1.5. With a zero duration the scale is set outright, giving 0.5.
            if (singleTarget != null)
                singleTarget.localScale = (duration != 0) ? singleTarget.localScale + Vector3.one * eventValue : Vector3.one * eventValue;
        } else if (eventType == ScriptingEventType.relocate) {
			// Each target takes the single target's x and y but keeps its own z. With eventValue
			// 0, non-kinematic bodies also have their velocity zeroed.
			foreach(GameObject currGO in multiTargetEventData.targets) {
				if(currGO == null)
					continue;
				if(singleTarget != null){
					currGO.transform.position = new Vector3( singleTarget.position.x, singleTarget.position.y, currGO.transform.position.z);
				}
				if(currGO.rigidbody != null && (eventValue == 0) && !currGO.rigidbody.isKinematic)
					currGO.rigidbody.velocity = Vector3.zero;
			}
		} else if (eventType == ScriptingEventType.loadNextLevel) {
			//- load next level with all followers, the specified number ofwhich will enter the tunnel
			GlobalUpdater.enteringTunnel_nextLevel = true;		//-just to make sure
			// Followers are counted in GlobalUpdater.activeFollowers order. With eventValue 3 and
			// five followers, the first three get enteringTunnel and the last two ignore
			// everything and guard the area.
			if ( singleTarget != null && singleTarget.GetComponent( typeof ( GuardArea ) ) != null ) {
				int counter = 0;
				guardArea = ( GuardArea ) singleTarget.GetComponent( typeof ( GuardArea ) );
				// The tunnel position for a level change is the procedure's own transform, not
				// singleTarget.
				GlobalUpdater.enteringTunnel_transform = procedureObj.transform;		//-set the tunne proper
				foreach( Transform follower in GlobalUpdater.activeFollowers ) {
					GameObject followerObj = follower.gameObject;
					counter++;
					if ( counter > eventValue ) {						//- the rest stay in the guard area
						( ( ScriptedMovementController ) followerObj.GetComponent( typeof ( ScriptedMovementController  ) ) ).preferedBehavior = PreferedBehavior.ignoreEverything;
						fc = ( FollowerController ) followerObj.GetComponent( typeof ( FollowerController ) );
						if ( fc != null )
							fc.SetGuardArea( guardArea );
					} else {
						fc = ( FollowerController ) followerObj.GetComponent( typeof ( FollowerController ) );
						if ( fc != null )
							fc.enteringTunnel = true;
					}
				}
			}
			// The level load is requested even without a guard area; a nonzero duration is passed
			// to it as true.
			GUIController guiController = ( GUIController ) UnityEngine.Object.FindObjectOfType(typeof( GUIController ));
			if ( guiController != null )
				guiController.LoadNextLevel( duration != 0 );
		} else if (eventType == ScriptingEventType.enableGravity) {
			// These act on singleTarget's own Rigidbody only; enableGravityInWholeHierarchy covers
			// children.
			if(singleTarget.rigidbody != null)
				singleTarget.rigidbody.useGravity = true;
		} else if (eventType == ScriptingEventType.disableGravity) {
			if(singleTarget.rigidbody != null)
				singleTarget.rigidbody.useGravity = false;
		} else if (eventType == ScriptingEventType.fadeSound) {
			// The label is upper-cased as playSound does, so the object it created is found.
			soundObject = GameObject.Find("Zzz_sound_fromProcedure_" + eventLabel.ToUpper());
			// All current objects with this label are faded over duration. Each is renamed with
			// "_fading" so the next Find moves on to another one or returns null.
			while (soundObject != null){
				FadeSound fs = (FadeSound) soundObject.AddComponent(typeof(FadeSound));
				fs.duration = duration;
				soundObject.name = soundObject.name + "_fading";
				soundObject = GameObject.Find("Zzz_sound_fromProcedure_" + eventLabel.ToUpper());
			}
		} else if (eventType == ScriptingEventType.addHeroCell) {
			// A cell is added or removed only when singleTarget carries DynamicHeroCells.
			if(singleTarget != null && singleTarget.GetComponent( typeof ( DynamicHeroCells )  ) != null ) {
				((DynamicHeroCells) singleTarget.GetComponent( typeof ( DynamicHeroCells ) ) ).AddNextCell();
			}
		} else if (eventType == ScriptingEventType.removeHeroCell) {
			if(singleTarget != null && singleTarget.GetComponent( typeof ( DynamicHeroCells )  ) != null ) {
				((DynamicHeroCells) singleTarget.GetComponent( typeof ( DynamicHeroCells ) )).RemoveLastCell();
			}
		} else if (eventType == ScriptingEventType.shakeCamera) {
			// The absolute value is the strength and the sign is passed as a flag: -3 shakes with
			// strength 3 and the flag true.
			CameraMovement.Vibrate( Math.Abs( eventValue ), duration, eventValue < 0 );
		} else if (eventType == ScriptingEventType.shakeHero) {
			HeroMovement heroScript = ( HeroMovement ) singleTarget.GetComponent( typeof( HeroMovement ) );
			if ( heroScript != null ) {
				heroScript.shakeDuration = duration;
				// eventValue is the shake speed, and duration how long the hero shakes.
				heroScript.shakeSpeed = eventValue;
				heroScript.shakeRadiusX = eventValue2;
				heroScript.shakeRadiusY = eventValue3;
			}
		} else if (eventType == ScriptingEventType.enableEmissions) {
			multiTargetEventData.Execute(eventType);
		} else if (eventType == ScriptingEventType.disableEmissions) {
			multiTargetEventData.Execute(eventType);
		} else if (eventType == ScriptingEventType.changeAIMode) {
			if(singleTarget != null){ 
				HeroController heroC = (HeroController) singleTarget.GetComponent(typeof( HeroController ) );
				if (heroC != null ) {
					// Values 0 to 6 map to the modes in order. Any other value, including 2.5 or
					// 7, falls back to none.
					float aimode = eventValue;
					if (aimode == 0) heroC.aiMode = AIMode.none;
					else if (aimode == 1) heroC.aiMode = AIMode.hostile;
					else if (aimode == 2) heroC.aiMode = AIMode.follow;
					else if (aimode == 3) heroC.aiMode = AIMode.heal;
					else if (aimode == 4) heroC.aiMode = AIMode.followAndHeal;
					else if (aimode == 5) heroC.aiMode = AIMode.hostileAndHeal;
					else if (aimode == 6) heroC.aiMode = AIMode.agressiveFollow;
					else heroC.aiMode = AIMode.none;
				}
			}
		} else if (eventType == ScriptingEventType.enableGravityInWholeHierarchy) {
		   if(singleTarget != null){
				// The generic GetComponentsInChildren call returns only active Rigidbodies, so
				// inactive children keep their gravity setting.
				foreach( Rigidbody rbody in singleTarget.GetComponentsInChildren<Rigidbody>()  )
					rbody.useGravity = true;
			}
		} else if (eventType == ScriptingEventType.applyDamage) {
			if(singleTarget != null){ 
				HealthController heroH = (HealthController) singleTarget.GetComponent(typeof( HealthController ) );
				// The target is passed as the second argument, alongside the damage amount and 0.
				if (heroH != null )
					heroH.ApplyDamage(eventValue ,singleTarget, 0);
			}
		} else if (eventType == ScriptingEventType.playExternalSound) {
			if(singleTarget != null){ 
				Scripting_ExternalSound es = (Scripting_ExternalSound) singleTarget.GetComponent(typeof( Scripting_ExternalSound ) );
				if (es != null )
					es.PlayRandomSound();
			}
		} else if (eventType == ScriptingEventType.loadCheckpoint) {
			GlobalUpdater.Load();
		} else if (eventType == ScriptingEventType.shrinkTentacles) {
			multiTargetEventData.Execute(eventType);
		} else if (eventType == ScriptingEventType.enableBuddyBehavior) {
			// Every active BuddyInfo in the scene is changed; targets play no part here.
			foreach(BuddyInfo buddyInfoObject in (BuddyInfo[]) UnityEngine.Object.FindObjectsOfType(typeof(BuddyInfo))) {
				buddyInfoObject.buddyportEnabled = true;
				buddyInfoObject.alwaysFollowPlayer = true;
			}
		} else if (eventType == ScriptingEventType.disableBuddyBehavior) {
			foreach(BuddyInfo buddyInfoObject in (BuddyInfo[]) UnityEngine.Object.FindObjectsOfType(typeof(BuddyInfo))) {
				buddyInfoObject.buddyportEnabled = false;
				buddyInfoObject.alwaysFollowPlayer = false;
			}
		} else if (eventType == ScriptingEventType.executeExternalEvent) {
			// Execute is called only when singleTarget carries an AbstractExternalEvent.
			if(singleTarget != null && singleTarget.GetComponent(typeof(AbstractExternalEvent)) != null) {
				((AbstractExternalEvent) singleTarget.GetComponent(typeof(AbstractExternalEvent))).Execute();
			}
		} else if (eventType == ScriptingEventType.enterTunnel) { //- entering tunnel
			// Clears the next-level flag that loadNextLevel sets, before marking who enters.
			GlobalUpdater.enteringTunnel_nextLevel = false;
			foreach(GameObject currGO in multiTargetEventData.targets) {
				if(currGO == null)
					continue;
				foreach (FollowerController follower in currGO.GetComponentsInChildren(typeof(FollowerController))) {
					// Only followers within 5 units of the procedure object are marked; squared
					// distance is compared with 25. Heroes and player followers under the targets
					// are marked at any distance.
					if ((follower.transform.position - procedureObj.transform.position).sqrMagnitude <= (5 * 5))
						follower.enteringTunnel = true;
				}
				foreach (HeroController hero in currGO.GetComponentsInChildren(typeof(HeroController))) {
					hero.enteringTunnel = true;
				}
				foreach (FollowerController_Player playerfol in currGO.GetComponentsInChildren(typeof(FollowerController_Player))) {
					playerfol.enteringTunnel = true;
				}
			}
			// The tunnel position falls back to the procedure's transform when no single target is
			// set.
			GlobalUpdater.enteringTunnel_transform = (singleTarget == null) ? procedureObj.transform : singleTarget;
		}
	}

	/// <summary>
	/// Example: a delay of 2 started at time 10 returns false until Time.time reaches 12; any other
	/// type returns true at once.
	/// </summary>
	public virtual bool Completed()
	{

		//- only delay events wait for their duration, all others complete at once
		if (eventType != ScriptingEventType.delay || executingStartTime + duration <= Time.time){
			return true;
		}
		return false;
	}
 	
}

//- instantiating object
[Serializable]
public class C_InstantiateObjectEvent
{
	[DoNotSerialize]
	public GameObject		prefab;
	[DoNotSerialize]
	public Transform		parent;
	[DoNotSerialize]
	public bool				attachToParent;

				
	/// <summary>
	/// By default the new object becomes a child of parent.
	/// </summary>
	public C_InstantiateObjectEvent(){
		attachToParent = true;
	}
	
	//--------- Execute function -----------
	public virtual void Execute()
	{		
		// Both prefab and parent are required; with either missing the event does nothing.
		if(parent != null && prefab != null){
			//- knockback, payback and callback prefabs are handed to the hero instead of being instantiated
			HeroController heroC = ( HeroController ) parent.GetComponent( typeof ( HeroController ) );
			
			if ( heroC != null ){
				// The checks run in order, so a prefab holding several of these components is
				// treated as Knockback first. None of these prefabs is instantiated here.
				if ( prefab.GetComponent( typeof( Knockback ) ) != null ) {
					heroC.KnockbackBlast(prefab);
					return;
				} else if ( prefab.GetComponent( typeof( Payback ) ) != null ) {
					heroC.PaybackBlast(prefab);
					return;
				} else if ( prefab.GetComponent( typeof( Callback ) ) != null ) {
					heroC.CallbackBlast(prefab);
					return;
				}
			}
			
			// The object spawns at parent's position and rotation. Setting transform.parent
			// afterwards keeps that world pose.
			GameObject go = (GameObject) UnityEngine.Object.Instantiate(prefab, parent.position, parent.rotation);
			if(attachToParent)
				go.transform.parent = parent;
		}
	}
}

//- starting ScriptedProcedure
[Serializable]
public class C_StartScriptedProcedureEvent
{
	[DoNotSerialize]
	public ScriptedProcedure[]	scriptedProceduresToExecute;

	public C_StartScriptedProcedureEvent () {
		// The default array holds one null slot, which Execute skips.
		scriptedProceduresToExecute = new ScriptedProcedure[1];
	}
			
	//--------- Execute function -----------
	public virtual void Execute()
	{
		foreach (ScriptedProcedure procedure in scriptedProceduresToExecute) {
			if(procedure == null)
				continue;
			// Each non-null procedure is started with true as its argument, in array order.
			procedure.Execute(true);
		}
	}
}

//- generic: destroy all, deactivate all, deactivate followers
[Serializable]
public class C_MultiTargetEvent {
	[DoNotSerialize]
	public GameObject[]		targets;

	public C_MultiTargetEvent () {
		// The default array holds one null slot; each loop below skips null entries.
		targets = new GameObject[1];
	}

	public virtual void Execute(ScriptingEventType seType)
	{
		// followerD is reassigned for each target by the follower branches.
		FollowerDeactivator[] followerD = null;

		if (seType == ScriptingEventType.disableAllColliders) {
			foreach(GameObject currGO in targets) {
				if(currGO == null)
					continue;
				// Only the Collider components are destroyed, not their objects. Destroy takes
				// effect at the end of the frame.
				foreach(Collider collider in currGO.GetComponentsInChildren(typeof(Collider)))
					UnityEngine.Object.Destroy(collider);
			}
		} else if (seType == ScriptingEventType.openGates) {
			foreach(GameObject currGO in targets) {
				if(currGO == null)
					continue;
				if(currGO.GetComponent( typeof ( GateOpener ) ) != null)
					((GateOpener)currGO.GetComponent( typeof ( GateOpener ) )).Open();
			}
		} else if (seType == ScriptingEventType.closeGates) {
			foreach(GameObject currGO in targets) {
				if(currGO == null)
					continue;
				if(currGO.GetComponent( typeof ( GateOpener ) ) != null)
					((GateOpener)currGO.GetComponent( typeof ( GateOpener ) )).Close();
			}
		} else if (seType == ScriptingEventType.activateAll) {
			foreach(GameObject currGO in targets) {
				if(currGO == null)
					continue;
				// SetActiveRecursively also changes the active state of every child.
				currGO.SetActiveRecursively(true);
			}
		} else if (seType == ScriptingEventType.deactivateAll) {
			foreach(GameObject currGO in targets) {
				if(currGO == null)
					continue;
				currGO.SetActiveRecursively(false);
			}
		} else if (seType == ScriptingEventType.activateFollowers) {
			foreach(GameObject currGO in targets) {
				if(currGO == null)
					continue;
				followerD = currGO.GetComponentsInChildren<FollowerDeactivator>();
				foreach (FollowerDeactivator fD in followerD)
					fD.Activate(true);
			}
		} else if (seType == ScriptingEventType.deactivateFollowers) {
			foreach(GameObject currGO in targets) {
				if(currGO == null)
					continue;
				followerD = currGO.GetComponentsInChildren<FollowerDeactivator>();
				foreach (FollowerDeactivator fD in followerD)
					fD.StartCoroutine(fD.Deactivate(true, 0f));
			}
		} else if (seType == ScriptingEventType.destroyAll) {
			foreach(GameObject currGO in targets) {
				if(currGO == null)
					continue;
				// Destroyed objects stay in the scene until the end of the current frame.
				UnityEngine.Object.Destroy(currGO);
			}

        } else if (seType == ScriptingEventType.rescale) {
            foreach (GameObject currGO in targets) {
                if (currGO == null)
                    continue;
                UnityEngine.Object.Destroy(currGO);
            }
        } else if (seType == ScriptingEventType.enableEmissions) {
			foreach(GameObject currGO in targets) {
				if(currGO == null)
					continue;
				// Emission is switched for every ParticleSystem under the target, nested ones
				// included.
				foreach(ParticleSystem ps in currGO.GetComponentsInChildren(typeof(ParticleSystem)))
					ps.enableEmission = true;
			}
		} else if (seType == ScriptingEventType.disableEmissions) {
			foreach(GameObject currGO in targets) {
				if(currGO == null)
					continue;
				foreach(ParticleSystem ps in currGO.GetComponentsInChildren(typeof(ParticleSystem)))
					ps.enableEmission = false;
			}
		} else if (seType == ScriptingEventType.shrinkTentacles) {
			foreach(GameObject currGO in targets) {
				if(currGO == null)
					continue;
				// Shrink is called on every Tentacle under each target, children included.
				foreach(Tentacle tentacle in currGO.GetComponentsInChildren(typeof(Tentacle)))
					tentacle.Shrink();
			}
		}
		
	}
}
