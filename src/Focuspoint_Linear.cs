/*
 * Defines a rectangular zone in the XY plane that starts at this transform and runs back along
 * -right for localScale.x, with a width of localScale.y. It tells how far along the zone the
 * player is and how strongly it acts across the zone's width. It registers with GlobalUpdater
 * while enabled.
 */
using System;

using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Focuspoint - linear")]
public class Focuspoint_Linear : MonoBehaviour {
	[DoNotSerialize]
	public float dragStrength = 0f;
	[DoNotSerialize]
	public float secondaryStrength = 100f;
	
	float sizeX, halfSizeY;

	public virtual void Start() {
		sizeX = transform.localScale.x;
		halfSizeY = transform.localScale.y / 2f;

		if (this.enabled)
			OnEnable();
	}
	
	public virtual float DistFromTarget(Transform player) {
		Vector3 diff = player.position - transform.position;

		// The 2D cross product of right and diff gives the signed distance across the zone's axis.
		float vertDist = transform.right.x * diff.y -
			transform.right.y * diff.x;

		// Not within the box if the vertical distance is too great.
		if (Mathf.Abs(vertDist) > halfSizeY)
			return float.PositiveInfinity;

		// When up is right turned a quarter turn, this equals the distance along -right, so
		// positive values lie behind the transform.
		float horDist = transform.up.x * diff.y -
			transform.up.y * diff.x;

		return (horDist < 0f || horDist > sizeX ?
			float.PositiveInfinity : horDist);
	}
	
	public virtual float GetSizeX() {
		return sizeX;
	}
	
	public virtual void OnDrawGizmosSelected() {
		Focuspoint_Linear fs = (Focuspoint_Linear)transform.
			GetComponent (typeof(Focuspoint_Linear));
		
		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
		
		// Gizmo lines mark the inner band of full strength, at plus or minus secondaryStrength
		// percent of halfSizeY.
		float halfSecondarySize = transform.localScale.y *
			secondaryStrength / 100f / 2f;

		Vector3 left = (transform.position -
			transform.right * transform.localScale.x);
		Vector3 right = transform.position; 

		Gizmos.DrawLine(left + transform.up * halfSecondarySize, right +
			transform.up * halfSecondarySize);

		Gizmos.DrawLine(left - transform.up * halfSecondarySize, right -
			transform.up * halfSecondarySize);
	}
	
	public virtual float GetStrengthVertical(Transform player) {
		Vector3 diff = player.position - transform.position;

		float vertDist = Mathf.Abs(transform.right.x * diff.y -
			transform.right.y * diff.x);

		// Full strength inside the inner band, falling to 0 at the edge; with halfSizeY 5 and
		// secondaryStrength 50, a distance of 2.5 gives 1, 3.75 gives 0.5 and 5 gives 0.
		return Mathf.Min(1f - ((vertDist - (secondaryStrength / 100f *
			halfSizeY)) / (halfSizeY - halfSizeY *
			secondaryStrength / 100f)), 1f);
	}

	public virtual void OnDisable()
	{
		GlobalUpdater.UnregisterLinearFocuspoint(this);
	}
	
	public virtual void OnEnable()
	{
		GlobalUpdater.RegisterLinearFocuspoint(this);
	}
}
