/*
 * Turns followers that touch this object into antifollowers after delay seconds, on both trigger
 * and collision contact. TryEvilize accepts only objects tagged Follower or Untagged. It prefers a
 * non-buddy FollowerController and otherwise uses a FollowerController_Player. It rechecks the
 * component after the wait, since Unity's null check also catches one destroyed meanwhile.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Hero/Follower evilizer")]
public class FollowerEvilizer : MonoBehaviour {

	[DoNotSerialize]
	public float delay;
	
	public virtual void OnTriggerEnter (Collider other) {
		if(gameObject.active) // not triggered on start
			StartCoroutine(TryEvilize(other.gameObject));
	}
	
	public virtual void OnCollisionEnter (Collision collis) {
		if(gameObject.active) // not triggered on start
			StartCoroutine(TryEvilize(collis.gameObject));	
	}
	
	public virtual IEnumerator TryEvilize (GameObject go) {
		if(go.tag != "Follower" && go.tag != "Untagged")
			yield break;
		FollowerController fCtr = (FollowerController) go.GetComponent(typeof(FollowerController));
		if (fCtr != null && ! fCtr.buddy) { // if not FollowerController_Player
			yield return new WaitForSeconds(delay);
			if (fCtr != null)
				fCtr.SetType(FollowerType.antifollower, true);
			yield break;
		}
		FollowerController_Player fCtrP = (FollowerController_Player) go.GetComponent(typeof(FollowerController_Player));
		if (fCtrP != null) {
			yield return new WaitForSeconds(delay);
			if (fCtrP != null)
				fCtrP.SetType(FollowerType.antifollower, true);
		}
	}
}
