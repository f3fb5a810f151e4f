/*
 * Switches a follower's movement, controller and tail off when it leaves the screen and back on
 * when it returns. It reacts to Unity's OnBecameVisible/OnBecameInvisible callbacks, to
 * double-screen calls and to trigger requests. Going invisible starts a delayed Deactivate
 * coroutine, which acts only if no later request or activation has replaced its timestamp. A
 * trigger deactivation persists: it blocks ordinary reactivation of movement and controller until
 * Activate is called with trigger true. Becoming visible registers the follower with GlobalUpdater
 * according to its tag, and invisibility or a trigger deactivation unregisters it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Hero/Follower deactivator")]
[RequireComponent (typeof (FollowerMovement))]
[RequireComponent (typeof (FollowerController))]
public class FollowerDeactivator : MonoBehaviour {
	
	private FollowerController followerController;
	private FollowerMovement followerMovement;
	private FollowerTail2 followerTail;
	
	/// <summary>
	/// Set by a trigger deactivation and kept until Activate(true); while it is set, regaining
	/// visibility re-enables only the tail.
	/// </summary>
	private bool deactivatedByTrigger;
	
	
	private bool becameVisible; // visible = visible of anything visible: tail, head, halo.
	/// <summary>
	/// Activate sets this to -1, so any pending delayed Deactivate sees a mismatch and gives up.
	/// </summary>
	private float lastDelayedDeactivationRequestTime; // we only fulfill the last request
	private bool buddy;
	
	// we have one renderer - tail, thus we CAN check renderer to know when follower is visible
	private Renderer myRenderer;
	
	/// <summary>
	/// Set by DoubleScreenActivate; if that ran before Start, Start skips its initial disabling.
	/// </summary>
	private bool doubleScreenActivationAlreadyCalled;
	
	/// <summary>
	/// GetNeededComponents must run first, because the check below reads myRenderer and
	/// followerController.
	/// </summary>
	public virtual void Start() {
		GetNeededComponents();
		
		// deactivate the follower at game start if it is not visible.
		if (!myRenderer.isVisible && followerController.updateMode != UpdateMode.always && ! doubleScreenActivationAlreadyCalled) {
			followerTail.enabled = false;
			followerMovement.enabled = false;
			followerController.enabled = false;
		}
	}
	
	public virtual void GetNeededComponents () {
		myRenderer = renderer;
		followerController = (FollowerController) GetComponent(typeof(FollowerController));
		buddy = followerController.buddy;
		followerMovement = (FollowerMovement) GetComponent(typeof(FollowerMovement));
		followerTail = (FollowerTail2) GetComponent(typeof(FollowerTail2));
	}
	
	public virtual bool AllComponentsReady () {
		return (followerController != null &&
				followerMovement != null &&
				followerTail != null);
		// myRenderer are on his object - we don't have multi-rendering
	}
	
	/// <summary>
	/// Runs the visible path unconditionally, then queues a delayed deactivation if the renderer is
	/// not really visible, bringing the state back in line with actual visibility.
	/// </summary>
	public virtual void ForcedUpdate () {
		OnBecameVisible();
		if (!myRenderer.isVisible)
			OnBecameInvisible();
	}
	
	public virtual void OnBecameVisible () {
		// Raised only for the duration of this call, so that Activate takes its visible branch
		// whatever myRenderer.isVisible reports.
		becameVisible = true;
		Activate(false);
		if(tag == "Follower")
			GlobalUpdater.RegisterFollower( followerController.myTransform, false );
		else if(tag == "Antifollower")
			GlobalUpdater.RegisterFollower( followerController.myTransform, true );
		becameVisible = false;
	}
	
	public virtual void OnBecameInvisible () {
		GlobalUpdater.UnregisterFollower( followerController.myTransform );
		
		lastDelayedDeactivationRequestTime = Time.time;
		if (gameObject.active) // not Invisible on game startup
			StartCoroutine(Deactivate(false, lastDelayedDeactivationRequestTime));
	}
	
	public virtual void DoubleScreenActivate () {
		doubleScreenActivationAlreadyCalled = true;
		if (followerController.updateMode == UpdateMode.doubleScreen)
			Activate(false);
	}
	/// <summary>
	/// Only doubleScreen-mode followers respond, using the same delayed path as OnBecameInvisible.
	/// </summary>
	public virtual void DoubleScreenDeactivate () {
		if (followerController.updateMode == UpdateMode.doubleScreen) {
			lastDelayedDeactivationRequestTime = Time.time;
			if (gameObject.active) // not Invisible on game startup
				StartCoroutine(Deactivate(false, lastDelayedDeactivationRequestTime));
		}
	}
	
	/// <summary>
	/// Buddies are never deactivated. Without a trigger it waits twice maxTimeWithoutHero and then
	/// drops out if superseded: a request at t=10 followed by one at t=12 wakes, sees 12≠10, and
	/// exits. A trigger acts at once. Movement and controller are disabled only in onlyOnScreen
	/// mode or under a trigger; otherwise only the tag and the tail change.
	/// </summary>
	public virtual IEnumerator Deactivate (bool trigger, float thisRequestTime) {
		if (buddy) yield break;
		
		if (!trigger) {
			yield return new WaitForSeconds(FollowerController.maxTimeWithoutHero * 2);
			// never mind, the time has already passed 
			if (thisRequestTime != lastDelayedDeactivationRequestTime) yield break;
		} else if (followerController != null)
			GlobalUpdater.UnregisterFollower( followerController.myTransform );
		
		if(!AllComponentsReady())
			GetNeededComponents();
		
		// ORed so that a later delayed deactivation cannot clear an earlier trigger deactivation.
		deactivatedByTrigger = trigger || deactivatedByTrigger;
		
		if (followerController.updateMode == UpdateMode.onlyOnScreen || deactivatedByTrigger) {
			followerMovement.enabled = false;
			followerController.enabled = false;
			rigidbody.velocity = Vector3.zero;
		}
		// While trigger-deactivated, Activate skips SetAppropriateTag, so the tag stays Untagged
		// and OnBecameVisible does not register the follower.
		tag = "Untagged";
		followerTail.SetEnabled(false);
		
		yield break;
	}
	
	/// <summary>
	/// Acts when visible or in doubleScreen/always mode. It re-enables movement and controller and
	/// cancels pending deactivation unless a trigger deactivation is in force and this call is not
	/// a trigger. The tail returns only when actually visible.
	/// </summary>
	public virtual void Activate (bool trigger) {
		if(!AllComponentsReady())
			GetNeededComponents();
		
		if (becameVisible || myRenderer.isVisible || followerController.updateMode == UpdateMode.doubleScreen || followerController.updateMode == UpdateMode.always) {
			if (!deactivatedByTrigger || trigger) {
				lastDelayedDeactivationRequestTime = -1;
				followerMovement.enabled = true;
				followerController.enabled = true;
				followerController.SetAppropriateTag();
			}
			if (becameVisible || myRenderer.isVisible)
				followerTail.SetEnabled(true);
		}
		// In practice this clears the flag only on a trigger call, even when the visibility test
		// above failed.
		if (!deactivatedByTrigger || trigger)
			deactivatedByTrigger = false;
	}
}
