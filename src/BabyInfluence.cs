/*
 * Each frame eases this object's x and y scale toward a target taken from a health controller's
 * actual health, shrinking it to zero at health 3 or below.
 */
using System;
using UnityEngine;

///<summary>
/// The BabyInfluence class.
///</summary>
[Serializable]
public class BabyInfluence : MonoBehaviour 
{
	[DoNotSerialize] public HealthController healthController;

	public virtual void Update()
	{
		// The target is max(0, (health - 3) / 3), and each frame closes 10% of the gap: health 6
		// gives target 1, and health 4.5 gives 0.5.
		var newXscale = Mathf.Lerp(transform.localScale.x, Mathf.Max(0, (healthController.actualHealth - 3) / 3f), .1f);
		var xScaleVector = transform.localScale;
		xScaleVector.x = newXscale;
		transform.localScale = xScaleVector;

		var newYscale = Mathf.Lerp(transform.localScale.y, Mathf.Max(0, (healthController.actualHealth - 3) / 3f), .1f);
		var yScaleVector = transform.localScale;
		yScaleVector.y = newYscale;
		transform.localScale = yScaleVector;
	}
}
