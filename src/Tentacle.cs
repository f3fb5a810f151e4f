using System;
using UnityEngine;

/// <summary>
/// A tentacle, built like a Rope: jointed segments from this object to endPoint, drawn with a
/// CustomLineRenderer. A Meat, follower, antifollower or hero body touching a segment is grabbed
/// and held there, one at a time, its collider and the segments' ignoring each other. Shrink lets
/// the victim go and retracts the segments toward the root, kinematic while moved by hand, and the
/// tentacle grows back after regrowDelay seconds. DevourVictim, called when
/// the tentacle goes off screen, finishes the held victim off.
/// </summary>
[Serializable]
[RequireComponent(typeof(CustomLineRenderer))]
[RequireComponent(typeof(RopeBuilder))]
public class Tentacle : MonoBehaviour {
	[DoNotSerialize] public float startWidth = 1.0f;
	[DoNotSerialize] public float endWidth;
	[DoNotSerialize] public Transform endPoint;
	[DoNotSerialize] public float shrinkSpeed = 3;
	[DoNotSerialize] public float regrowDelay = 5;

	private Transform[] segments;
	private Vector3[] restPositions;
	private CustomLineRenderer customLineRenderer;
	private Rigidbody victim;
	private int victimSegment;
	private float shrinkStartTime = -1;

	public virtual void Start() {
		GameObject segmentGO = new GameObject("Segments");
		segmentGO.transform.position = transform.position;
		segmentGO.transform.rotation = transform.rotation;
		segmentGO.transform.localScale = transform.localScale;
		segmentGO.transform.parent = transform;

		RopeBuilder builder = (RopeBuilder)GetComponent(typeof(RopeBuilder));
		segments = builder.BuildRope(transform.position, endPoint, false, segmentGO.transform);
		restPositions = new Vector3[segments.Length];
		for (int i = 0; i < segments.Length; i++) {
			segments[i].gameObject.layer = gameObject.layer;
			segments[i].rigidbody.useGravity = false;
			TentacleSegment segment = (TentacleSegment)segments[i].gameObject.AddComponent(typeof(TentacleSegment));
			segment.SetTentacleScript(this);
			segment.SetSegmentId(i);
			restPositions[i] = segments[i].localPosition;
		}

		customLineRenderer = (CustomLineRenderer)GetComponent(typeof(CustomLineRenderer));
		customLineRenderer.SetVertexCount(segments.Length);
		customLineRenderer.useWorldSpace = false;
		customLineRenderer.SetWidth(startWidth, endWidth);
		Update();

		RopeDeactivator ropeDeactivator = (RopeDeactivator)GetComponent(typeof(RopeDeactivator));
		if (ropeDeactivator != null)
			ropeDeactivator.Init(segmentGO, segments, builder.segmentSize, endPoint.position - transform.position, false);
	}

	public virtual void Update() {
		if (shrinkStartTime >= 0) {
			bool regrowing = Time.time - shrinkStartTime >= regrowDelay;
			for (int i = 1; i < segments.Length; i++) {
				Vector3 target = regrowing ? restPositions[i] : restPositions[0];
				segments[i].localPosition = Vector3.Lerp(segments[i].localPosition, target, shrinkSpeed * Time.deltaTime);
				segments[i].rigidbody.velocity = Vector3.zero;
			}
			if (regrowing && (segments[segments.Length - 1].localPosition - restPositions[segments.Length - 1]).sqrMagnitude < 0.01f) {
				shrinkStartTime = -1;
				for (int i = 1; i < segments.Length; i++) {
					segments[i].localPosition = restPositions[i];
					segments[i].rigidbody.isKinematic = false;
				}
			}
		}
		if (victim != null) {
			victim.transform.position = segments[victimSegment].position;
			victim.velocity = Vector3.zero;
		}
		for (int i = 0; i < segments.Length; i++)
			customLineRenderer.SetPosition(i, segments[i].localPosition);
		customLineRenderer.UpdateMesh();
	}

	public virtual void Eat(Rigidbody body, int segmentId) {
		if (body == null || victim != null || shrinkStartTime >= 0)
			return;
		victim = body;
		victimSegment = segmentId;
		IgnoreVictim(true);
	}

	private void IgnoreVictim(bool ignore) {
		if (victim != null && victim.collider != null)
			for (int i = 1; i < segments.Length; i++)
				Physics.IgnoreCollision(victim.collider, segments[i].collider, ignore);
	}

	public virtual void Shrink() {
		IgnoreVictim(false);
		victim = null;
		shrinkStartTime = Time.time;
		for (int i = 1; i < segments.Length; i++)
			segments[i].rigidbody.isKinematic = true;
	}

	public virtual void DevourVictim() {
		if (victim == null)
			return;
		IgnoreVictim(false);
		HealthController health = (HealthController)victim.GetComponent(typeof(HealthController));
		if (health != null)
			health.ApplyDamage(float.PositiveInfinity, transform, 0);
		else
			Destroy(victim.gameObject);
		victim = null;
	}
}
