/*
 * Builds a snake at runtime from a head and a chain of physics segments, then each frame feeds the
 * segment positions into one custom line mesh whose wave speed follows the head's speed. Init
 * creates, sizes and links the segments and must run once, either from Start or after a saved game
 * is restored; OnDrawGizmos only draws an editor preview.
 */
using System;
using UnityEngine;


[Serializable]
public class Snake : MonoBehaviour
{
	[DoNotSerialize]
	public GameObject head;
	[DoNotSerialize]
	public GameObject[] bodyParts;
	[DoNotSerialize]
	public bool repeatBodyParts;
	[DoNotSerialize]
	public int numSegments = 10;
	[DoNotSerialize]
	public int numSegmentsWithoutLineRenderer;
	[DoNotSerialize]
	public float segmentsRadius = 1;
	[DoNotSerialize]
	public float segmentsDistanceMultiplier = 1;
	[DoNotSerialize]
	public float segmentsMass = 50;
	[DoNotSerialize]
	public float[] widths = new float[] { 1, 0 };
	[DoNotSerialize]
	public float[] segmentsSizesMultiplier = new float[] { 1, 1 };
	[DoNotSerialize]
	public Vector2 sinAmplitude = new Vector2(0, 1);
	[DoNotSerialize]
	public float sinSpeed = 4;
	[DoNotSerialize]
	public float sinShift = 0.75f;
	[HideInInspector]
	[SerializeThis] public bool alive = true;
	
	float minSinSpeed;
	float maxSinSpeed;
	Rigidbody headRigidbody;
	float headMovementMaxSpeed = 0.01f;
	CustomLineRenderer lineRenderer;
	Transform[] segments;
	
	
	public virtual void Start ()
	{
		minSinSpeed = sinSpeed * 0.5f;
		maxSinSpeed = sinSpeed * 2;
		// During a restore Init is left to OnDeserialized, which also removes snakes saved as
		// dead.
		if (LevelSerializer.IsDeserializing)
			return;
		Init();
	}
	
	public virtual void OnDeserialized()
	{
		if (!alive)
			Destroy(gameObject);
		else
		if (enabled)
			Init();
	}

	public virtual void Init ()
	{
		if (head != null)
		{
			headRigidbody = head.rigidbody;
			headRigidbody.isKinematic = false;
			SnakeHeadMovement movement = (SnakeHeadMovement) head.GetComponent(typeof(SnakeHeadMovement));
			if (movement != null)
				headMovementMaxSpeed = movement.maxSpeed;
			if (head.GetComponent(typeof(RotateAccordingToDirection)) != null)
				((RotateAccordingToDirection) head.GetComponent(typeof(RotateAccordingToDirection))).enabled = true;
		}
		// The plain LineRenderer only serves the editor preview in OnDrawGizmos.
		Destroy(GetComponent(typeof(LineRenderer)));
		int i;
		SnakeSegment[] segmentScripts = new SnakeSegment[numSegments];
		segments = new Transform[numSegments];
		for (i = 0; i < numSegments; ++i)
		{
			GameObject segment = null;
			if (i == 0)
				segment = head;
			else
			{
				// Body part i-1 is taken from bodyParts, wrapping only when repeatBodyParts is
				// set; with two parts and no repeat, segments 3 onward are bare objects, and with no
				// parts all of them are.
				if (bodyParts != null && bodyParts.Length > 0 &&
				   (i - 1 <= bodyParts.Length - 1 || repeatBodyParts) &&
				    bodyParts[(i - 1) % bodyParts.Length] != null)
					segment = (GameObject) Instantiate(bodyParts[(i-1) % bodyParts.Length], new Vector3(0, 0, 0), Quaternion.identity);
				else
					segment = new GameObject("SnakeSegment " + i);
			}
			
			segmentScripts[i] = (SnakeSegment) segment.AddComponent(typeof(SnakeSegment));
			SphereCollider collider = (SphereCollider) segment.GetComponent(typeof(SphereCollider));
			collider.radius = segmentsRadius;
			if (i != 0)
				segment.layer = gameObject.layer;
			segment.rigidbody.mass = segmentsMass;
			float t = i;
			// Drag is 0.1 at the head and middle and 0.4 near the quarter points; with 10
			// segments, segment 2 gets 0.34.
			segment.rigidbody.drag = Mathf.Lerp(0.4f, 0.1f, Mathf.Abs(Mathf.Abs(4*t/numSegments - 2) - 1));
			segment.rigidbody.useGravity = false;
			
			segment.rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionZ;
			segments[i] = segment.transform;
			segments[i].parent = transform;
			// Segments start in a straight line down local Y, e.g. segment 3 at y = -30 with
			// radius 1 and multiplier 1.
			segments[i].localPosition = Vector3.zero - Vector3.up * segmentsRadius*10 * i * segmentsDistanceMultiplier;
			
			segment.SetActiveRecursively(true);
		}
		
		// segmentsSizesMultiplier holds scale keys spread evenly from head to tail and needs at
		// least two; with keys {1, 0.5, 0.2} and 5 segments, segment 1 lands halfway between keys
		// 0 and 1 and gets 0.75.
		float sizeStep = 1.0f / (segmentsSizesMultiplier.Length - 1.0f);
		for (i = 0; i < segments.Length; ++i)
		{
			float m = i / (segments.Length - 1.0f);
			float m2 = m * (segmentsSizesMultiplier.Length - 1);
			segments[i].localScale = Vector3.one * Mathf.Lerp(segmentsSizesMultiplier[Mathf.FloorToInt(m2)], segmentsSizesMultiplier[Mathf.CeilToInt(m2)], (m - sizeStep * Mathf.Floor(m2)) / sizeStep);
		}
		
		for (i = 0; i < numSegments; ++i)
		{
			float x = i;
			segmentScripts[i].prevSegment = i <= 0 ? null : segmentScripts[i-1];
			segmentScripts[i].nextSegment = i >= numSegments-1 ? null : segmentScripts[i+1];
			segmentScripts[i].sinAmplitude = Mathf.Lerp(sinAmplitude.x, sinAmplitude.y, x / (numSegments - 1));
			// Each segment's wave phase lags the previous one by sinShift, and amplitude runs from
			// sinAmplitude.x at the head to sinAmplitude.y at the tail.
			segmentScripts[i].sinShift = -i * sinShift;
			segmentScripts[i].segmentsDistanceMultiplier = segmentsDistanceMultiplier;
			segmentScripts[i].Init(this);
		}
		
		// The first numSegmentsWithoutLineRenderer segments are left out of the line; if at most
		// one would remain, the line component is removed. With 10 segments and 2 skipped, the
		// line has 8 vertices.
		if (numSegments - 1 <= numSegmentsWithoutLineRenderer)
		{
			lineRenderer = null;
			Destroy(GetComponent(typeof(CustomLineRenderer)));
		}
		else
		{
			lineRenderer = (CustomLineRenderer) GetComponent(typeof(CustomLineRenderer));
			lineRenderer.SetVertexCount(segments.Length - numSegmentsWithoutLineRenderer);
			lineRenderer.SetWidth(widths);
			lineRenderer.useWorldSpace = false;
		}
		Update();
		if (lineRenderer != null)
			lineRenderer.UpdateMesh();
	}

	public virtual void Update ()
	{
		if (lineRenderer != null)
		{
			// Lerp clamps, so a still head gives half the base wave speed and a head at maxSpeed
			// or faster gives double.
			sinSpeed = Mathf.Lerp(minSinSpeed, maxSinSpeed, headRigidbody.velocity.magnitude / headMovementMaxSpeed);
			int i;
			for (i = numSegmentsWithoutLineRenderer; i < segments.Length; ++i)
				lineRenderer.SetPosition(i-numSegmentsWithoutLineRenderer, segments[i].localPosition);
			lineRenderer.UpdateMesh();
		}
	}

	public virtual void OnDrawGizmos ()
	{
		LineRenderer lineRenderer = (LineRenderer) GetComponent(typeof(LineRenderer));
		if (lineRenderer == null)
			return;
		
		lineRenderer.SetWidth(widths[0], widths[widths.Length - 1]);
		lineRenderer.useWorldSpace = true;
		lineRenderer.SetPosition(0, transform.position);
		lineRenderer.SetPosition(1, transform.position - transform.up * segmentsRadius*2 * (numSegments-1) * segmentsDistanceMultiplier);
		lineRenderer.sharedMaterial = renderer.sharedMaterial;
		
		if (head != null)
		{
			head.transform.localPosition = Vector3.zero;
			head.transform.localRotation = Quaternion.identity;
			head.transform.localScale = Vector3.one;
		}
	}
}
