using System;
using UnityEngine;

/// <summary>
/// One segment of a Snake's body: it keeps the distance it was given to the segment before it,
/// swaying across its path in a sine wave that runs at the snake's speed, each segment lagging the
/// one before by sinShift. The head (no segment before it) is moved by SnakeHeadMovement.
/// </summary>
[Serializable]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SphereCollider))]
public class SnakeSegment : MonoBehaviour {
	[DoNotSerialize] public SnakeSegment prevSegment;
	[DoNotSerialize] public SnakeSegment nextSegment;
	[DoNotSerialize] public float sinAmplitude;
	[DoNotSerialize] public float sinShift;
	[DoNotSerialize] public float segmentsDistanceMultiplier = 1;
	[DoNotSerialize] public float followStrength = 10;

	private Snake snake;
	private float distance;
	private float phase;

	public virtual void Init(Snake snake) {
		this.snake = snake;
		phase = sinShift;
		if (prevSegment != null)
			distance = Vector3.Distance(transform.position, prevSegment.transform.position);
	}

	public virtual void FixedUpdate() {
		if (snake == null || prevSegment == null)
			return;
		phase += snake.sinSpeed * Time.deltaTime;
		Vector3 prev = prevSegment.transform.position;
		Vector3 dir = Vector3.Normalize(transform.position - prev);
		Vector3 side = new Vector3(-dir.y, dir.x, 0) * sinAmplitude * Mathf.Sin(phase);
		Vector3 target = prev + dir * distance + side;
		target.z = transform.position.z;
		rigidbody.velocity = (target - transform.position) * followStrength;
	}
}
