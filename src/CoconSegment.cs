using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("Hero/Cocon segment")]
public class CoconSegment : MonoBehaviour {
	/// <summary>
	/// On start, check for visibility of the object (this script addded dynamically)
	/// </summary>
	public virtual void Start () {
		// The segment may start off-screen, and OnBecameInvisible only fires on a change, so it is
		// run by hand to put it into the unregistered state.
		if (renderer.enabled && !renderer.isVisible)
			OnBecameInvisible();
	}
	
	/// <summary>
	/// When cocon segment is not visible, remove collision and clear it from the level geometry
	/// </summary>
	public virtual void OnBecameInvisible () {
		// Untagging and disabling the collider keep the segment out of tag lookups and physics
		// while it is not drawn.
		tag = "Untagged";
		collider.enabled = false;
		(GetComponent(typeof(HealthController)) as HealthController).enabled = false;
		GlobalUpdater.UnregisterCocon(transform);
	}
	
	/// <summary>
	/// When the cocon segment appears on the screen, add collisions and adjust it to the level geometry
	/// </summary>
	public virtual void OnBecameVisible () {
		tag = "Cocon";
		collider.enabled = true;
		(GetComponent(typeof(HealthController)) as HealthController).enabled = true;
		GlobalUpdater.RegisterCocon(transform);
	}
}
