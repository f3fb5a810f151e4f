/*
 * Switches an object hierarchy off once none of its renderers has been visible for
 * deactivationDelay seconds, and back on when any of them becomes visible again. Start attaches a
 * HierarchyChildDeactivator to every renderer in the hierarchy, and to the root as well when the
 * root has no renderer. Each of these reports visibility changes to EvaluateVisibility.
 * Deactivation goes through a delayed coroutine, which gives up if a newer request was made or a
 * renderer became visible in the meantime. Children without renderers are turned off outright,
 * while objects with renderers only lose their components, so they can still report becoming
 * visible.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Hero/Hierarchy deactivator")]
public class HierarchyDeactivator : MonoBehaviour {
	
	[DoNotSerialize]
	public float deactivationDelay;
	
	[DoNotSerialize]
	public Vector2[] additionalPoints;
	
	[DoNotSerialize]
	[HideInInspector]
	public Renderer[] childRenderers;
	
	[HideInInspector]
	[DoNotSerialize]
	public HierarchyChildDeactivator[] childDeactivators;
	private bool hierarchyIsActive = true;
	
	private float lastDeactivationRequestTime;

	public void Start() {
		// Each additional point becomes a child object with a MeshRenderer and no mesh, placed
		// along the root's right and up axes, so it is gathered into childRenderers below.
		foreach(Vector2 v in additionalPoints) {
			Vector3 ap = transform.position + transform.right*v.x + transform.up*v.y;
			GameObject g = new GameObject("HierarchyDeactivatorAdditionalPoint");
			g.AddComponent(typeof(MeshRenderer));
			g.transform.position = ap;
			g.transform.parent = transform;
		}
		// The result includes the root's own renderer if the root has one, which is why the root
		// needs an extra slot only when it has none.
		childRenderers = GetComponentsInChildren<Renderer>();
		if(renderer == null) {
			childDeactivators = new HierarchyChildDeactivator[childRenderers.Length+1];
			childDeactivators[childDeactivators.Length-1] = (HierarchyChildDeactivator)gameObject.AddComponent(typeof(HierarchyChildDeactivator));
			childDeactivators[childDeactivators.Length-1].SetParentDeactivator(this);
		}
		else childDeactivators = new HierarchyChildDeactivator[childRenderers.Length];
		for(int i = 0; i<childRenderers.Length; i++) {
			childDeactivators[i] = (HierarchyChildDeactivator)childRenderers[i].gameObject.AddComponent(typeof(HierarchyChildDeactivator));
			childDeactivators[i].SetParentDeactivator(this);
		}
	}
	
	public void EvaluateVisibility ( bool becameVisible ) {
		
		// Reports are ignored while the root object is inactive.
		if( gameObject == null || !gameObject.active ) return;
		
		if(becameVisible) {
			if(hierarchyIsActive)
				return;
			ActivateHierarchy();
		}
		else {
			if(!hierarchyIsActive)
				return;
			foreach(Renderer r in childRenderers) {
				if(r == null)
					continue;
				if(r.isVisible)
					return;
			}
			// Stamping the request time lets a later request replace this one, because an older
			// coroutine stops when its time no longer matches.
			lastDeactivationRequestTime = Time.time;
			StartCoroutine(DelayedDeactivationRequest(lastDeactivationRequestTime));
		}
	} 
	
	public void ActivateHierarchy () {
		// Recursive activation also turns back on the renderer-less children that
		// DeactivateHierarchy switched off.
		gameObject.SetActiveRecursively(true);
		foreach ( HierarchyChildDeactivator c in childDeactivators ) {
			if (c == null)
				continue;
			c.ActivateComponents();
		}
		hierarchyIsActive = true;
	}
	
	public void DeactivateHierarchy () {
		foreach(Transform t in GetComponentsInChildren<Transform>()) {
			// The root and objects with renderers stay active, so EvaluateVisibility keeps running
			// and visibility callbacks can still arrive.
			if(t.renderer == null && t != transform) {
				t.gameObject.active = false;
			}
		}
		foreach ( HierarchyChildDeactivator c in childDeactivators ) {
			if (c == null)
				continue;
			c.DeactivateComponents();
		}
		// When the root has its own child deactivator, that deactivator disables every script on
		// the root, including this one, so this component is re-enabled here.
		this.enabled = true;
		hierarchyIsActive = false;
	}
	
	public IEnumerator DelayedDeactivationRequest(float thisRequestTime) {
		yield return new WaitForSeconds(deactivationDelay);
		
		if( thisRequestTime != lastDeactivationRequestTime ) yield break;
		
		if( !hierarchyIsActive ) yield break;
		
		foreach(Renderer r in childRenderers) {
			if(r == null)
				continue;
			if(r.isVisible)
				yield break;
		}
		
		DeactivateHierarchy();
	}

	/// <summary>
	/// Draws each additional point as a faint sphere linked to the root, then links every pair of
	/// points; points with equal offsets are not linked to each other.
	/// </summary>
	public void OnDrawGizmos() {
		Gizmos.color = new Color(1,1,1,0.25f);
		Vector3 v, v2;
		foreach(Vector2 p in additionalPoints) {
			v = transform.position + transform.right*p.x + transform.up*p.y;
			Gizmos.DrawWireSphere(v, 0.25f);
			Gizmos.DrawLine(transform.position, v);
		}
		foreach(Vector2 p in additionalPoints) {
			v = transform.position + transform.right*p.x + transform.up*p.y;
			foreach(Vector2 p2 in additionalPoints) {
				if(p == p2) continue;
				v2 = transform.position + transform.right*p2.x + transform.up*p2.y;
				Gizmos.DrawLine(v, v2);
			}
		}
	}
}
