/*
 * Marks a point that pulls the camera, with settings for height, zoom and drag. It registers with
 * GlobalUpdater while enabled and tells how close the player is within the drag radius.
 */
using System;

using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Focuspoint")]
public class Focuspoint : MonoBehaviour {
	[DoNotSerialize]
	public float bonusCamHeight = 0f;
	
	[DoNotSerialize]
	public float zoomRadius = 100f;
	[DoNotSerialize]
	public float zoomStrength = 0f;
	
	[DoNotSerialize]
	public float dragRadius = 100f;
	[DoNotSerialize]
	public float dragStrength = 0f;

	private float dragRadiusSq;

	public virtual void Start() {
		// Squared once here, so later changes to dragRadius have no effect.
		this.dragRadiusSq = dragRadius * dragRadius;

		if (this.enabled)
			OnEnable();
	}
	
	public virtual float DragDistFromTargetSq(Transform player) {
		Vector3 targetPos = player.position;
		float distSq = (targetPos - transform.position).sqrMagnitude;

		// Out of range gives infinity, so it is farther than any point in range; with radius 100,
		// a player 50 away gives 2500 and one 150 away gives infinity.
		return (distSq <= dragRadiusSq ? distSq : float.PositiveInfinity);
	}
	
	public virtual void OnDisable()
	{
		GlobalUpdater.UnregisterFocuspoint(this);
	}
	
	public virtual void OnEnable()
	{
		GlobalUpdater.RegisterFocuspoint(this);
	}
}
