using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Hero/Current handler")]
[RequireComponent(typeof(Rigidbody))]
public class CurrentHandler : MonoBehaviour {
	List<Current> currents;
	
	public CurrentHandler() {
		currents = new List<Current>();
	}
	
/// <summary>
/// Determines which terrain layers block the current when checking whether current is visible or not.
/// </summary>
	static int terrainLayerMask;

	//Initialization
	public virtual void Start () {
		// Layer mask with both the Terrain and Rocks bits set; these layers block a current's line
		// of sight.
		terrainLayerMask = 1 << LayerMask.NameToLayer("Terrain") | 1 << LayerMask.NameToLayer("Rocks");
	}
	
	/// <summary>
	/// Determine the strongest current in the collection (if there is currently any).
	/// Determine whether the current is visible or not (raycast versus terrain).
	/// </summary>
	public virtual void Update () {
		if (currents.Count > 0)
		{
			strongestInt = 0;
			strongest = null;
			foreach (Current c in currents)
			{
				// Removing from the list invalidates the foreach enumerator, so the loop stops at
				// once; any other inactive currents are dropped on later frames.
				if (!c.gameObject.active)
				{
					currents.Remove(c);
					break;
				}
				// Only currents stronger in absolute value than the best so far are tested, so a
				// negative intensity can still win.
				if (Mathf.Abs(c.intensity) <= Mathf.Abs(strongestInt))
					continue;
				// A current counts when visibility is not tested, when this object is tagged
				// "Rock", or when no terrain lies between the current and this object.
				if (!c.testVisibility || tag == "Rock" || !Physics.Raycast(c.transform.position, transform.position - c.transform.position, Vector3.Distance(transform.position, c.transform.position), terrainLayerMask))
				{
					strongest = c;
					strongestInt = strongest.intensity;
				}
			}
		}
		else
			strongest = null;
	}

	float strongestInt;
	Current strongest;
	
	/// <summary>
	/// Affect the moved object with the current, if appropriate conditions are met.
	/// </summary>
	public virtual void FixedUpdate () {
		if (strongest != null && !rigidbody.isKinematic)
		{
			// With ignoreMass the velocity changes directly, by intensity/100 along the current's
			// up each step, e.g. 30 gives 0.3 per step whatever the mass.
			if (strongest.ignoreMass)
				rigidbody.velocity = rigidbody.velocity + strongest.transform.up * strongestInt/100;
			else
				rigidbody.AddForce(strongest.transform.up * strongestInt);
		}
	}
	

	public virtual void RegisterCurrent(Current cur)
	{
		currents.Add(cur);
	}
	
	public virtual void UnregisterCurrent(Current cur)
	{
		currents.Remove(cur);
	}
}
