/*
 * Sits on each object of a hierarchy that has a renderer and reports that object's visibility
 * changes to the HierarchyDeactivator set on it, which decides when the whole group switches off
 * or on. DeactivateComponents disables every script and the collider and makes the body kinematic.
 * ActivateComponents turns them back on and restores the kinematic flag that Start read.
 */
using UnityEngine;

[System.Serializable]
public class HierarchyChildDeactivator : MonoBehaviour {
	[HideInInspector]
	[DoNotSerialize]
	public HierarchyDeactivator parentDeactivator;
	
	[HideInInspector]
	[DoNotSerialize]
	public GameObject gObject;
	
	/// <summary>
	/// This is read in Start, so reactivation puts back the body's own setting instead of leaving
	/// it kinematic.
	/// </summary>
	private bool rbIsKinematic;

	public void Start() {
		if(rigidbody != null)
			rbIsKinematic = rigidbody.isKinematic;
		gObject = gameObject;
	}
	
	public void OnDeserialized() {
		if(renderer != null && !renderer.isVisible)
			OnBecameInvisible();
	}
	
	public void SetParentDeactivator ( HierarchyDeactivator pd ) {
		parentDeactivator = pd;
		// An object that is already off-screen when it is registered sends no later
		// OnBecameInvisible, so the report is sent at once.
		if(renderer != null && !renderer.isVisible)
			OnBecameInvisible();
	}
	
	public void OnBecameVisible () {
		if(parentDeactivator == null)
			return;
		parentDeactivator.EvaluateVisibility(true);
	} 
	
	public void OnBecameInvisible () {
		if(parentDeactivator == null)
			return;
		parentDeactivator.EvaluateVisibility(false);
	} 
	
	public void ActivateComponents () {
		if( gObject == null )
			gObject = gameObject;
		
		foreach( MonoBehaviour script in gObject.GetComponents<MonoBehaviour>() )
			script.enabled = true;
		if( rigidbody != null) {
			rigidbody.isKinematic = rbIsKinematic;
		}
		if( collider != null )
			collider.enabled = true;
	}
	
	public void DeactivateComponents () {
		if( gObject == null )
			gObject = gameObject;
		
		foreach( MonoBehaviour script in gObject.GetComponents<MonoBehaviour>() )
			script.enabled = false;
		if( rigidbody != null)
			rigidbody.isKinematic = true;
		if( collider != null )
			collider.enabled = false;
		
		// The loop above also disables this component, so it is switched back on here.
		enabled = true;
	}
}
