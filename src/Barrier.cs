using System;
using UnityEngine;

/// <summary>
/// A jointed strip between this object and endPoint, anchored at both ends and drawn with a
/// CustomLineRenderer; width holds the widths spread from start to end. When a segment's joint
/// breaks, Broke tears the strip there into two Barrier_tornPart pieces, which go on drawing the
/// segments on either side of the tear; the whole strip keeps its shape but draws nothing, so the
/// barrier is still seen where it was. It tears once; its segments' joints break past breakForce.
/// </summary>
[Serializable]
[RequireComponent(typeof(CustomLineRenderer))]
[RequireComponent(typeof(RopeBuilder))]
[AddComponentMenu("Hero/Barrier")]
public class Barrier : MonoBehaviour {
	[DoNotSerialize] public Transform endPoint;
	[DoNotSerialize] public float[] width = new float[] { 1, 1 };
	[DoNotSerialize] public float breakForce = Mathf.Infinity;

	private Transform[] segments;
	private CustomLineRenderer customLineRenderer;
	private bool broken;

	public virtual void Start() {
		GameObject segmentGO = new GameObject("Segments");
		segmentGO.transform.position = transform.position;
		segmentGO.transform.rotation = transform.rotation;
		segmentGO.transform.localScale = transform.localScale;
		segmentGO.transform.parent = transform;

		RopeBuilder builder = (RopeBuilder)GetComponent(typeof(RopeBuilder));
		Vector3 direction = endPoint.position - transform.position;
		segments = builder.BuildRope(transform.position, endPoint, true, segmentGO.transform);
		for (int i = 0; i < segments.Length; i++) {
			segments[i].gameObject.layer = gameObject.layer;
			if (segments[i].GetComponent(typeof(CharacterJoint)) != null)
				((CharacterJoint)segments[i].GetComponent(typeof(CharacterJoint))).breakForce = breakForce;
			((BarrierSegment)segments[i].gameObject.AddComponent(typeof(BarrierSegment))).SetSegmentId(i);
		}

		customLineRenderer = (CustomLineRenderer)GetComponent(typeof(CustomLineRenderer));
		customLineRenderer.SetVertexCount(segments.Length);
		customLineRenderer.useWorldSpace = false;
		customLineRenderer.SetWidth(width);
		Update();

		RopeDeactivator ropeDeactivator = (RopeDeactivator)GetComponent(typeof(RopeDeactivator));
		if (ropeDeactivator != null)
			ropeDeactivator.Init(segmentGO, segments, builder.segmentSize, direction, true);
	}

	public virtual void Update() {
		if (broken)
			return;
		for (int i = 0; i < segments.Length; i++)
			customLineRenderer.SetPosition(i, segments[i].localPosition);
		customLineRenderer.UpdateMesh();
	}

	/// <summary>
	/// The joint of segment <paramref name="segmentId"/> (to the segment before it) broke.
	/// </summary>
	public virtual void Broke(int segmentId) {
		if (broken || segmentId <= 0 || segmentId >= segments.Length)
			return;
		broken = true;
		TearOff(0, segmentId, "Barrier_tornPart_start");
		TearOff(segmentId, segments.Length, "Barrier_tornPart_end");
		customLineRenderer.enabled = false;
		customLineRenderer.GetMesh().triangles = new int[0];
	}

	void TearOff(int from, int to, string partName) {
		GameObject part = new GameObject(partName);
		part.layer = gameObject.layer;
		part.transform.position = transform.position;
		part.transform.rotation = transform.rotation;
		part.transform.localScale = transform.localScale;
		part.transform.parent = transform;
		Barrier_tornPart tornPart = (Barrier_tornPart)part.AddComponent(typeof(Barrier_tornPart));
		part.renderer.sharedMaterial = renderer.sharedMaterial;
		((CustomLineRenderer)part.GetComponent(typeof(CustomLineRenderer))).uvCoords = customLineRenderer.uvCoords;

		Transform[] partSegments = new Transform[to - from];
		float[] partWidths = new float[to - from];
		for (int i = from; i < to; i++) {
			partSegments[i - from] = segments[i];
			partWidths[i - from] = customLineRenderer.WidthAt(i);
		}
		tornPart.SetPositions(partSegments);
		tornPart.SetWidth(partWidths);
		tornPart.RecalculateUVs(segments.Length - 1, customLineRenderer);
	}
}
