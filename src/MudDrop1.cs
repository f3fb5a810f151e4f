/*
 * A mud blob that needs no setup calls. It starts with a small random velocity and eases its scale
 * from zero toward a random size. Near the end of its lifespan it collapses to zero, and each
 * frame it drifts toward one of the two neighbour transforms. It destroys itself when its time
 * runs out, or if it hits a rock during the first fifth of that time. Update reads neighb1 and
 * neighb2 every frame.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[AddComponentMenu("Hero/Mud drop")]
[Serializable]
public class MudDrop1 : MonoBehaviour
{
	[DoNotSerialize]
	public float nearnessRadius = 3.0f;

	[DoNotSerialize]
	public int numNearObjsForNormalSize = 10;

	[DoNotSerialize]
	public float duration = 10.0f;

	[DoNotSerialize]
	public Vector2 minInitSpeed = new Vector2(-0.075f, -0.075f);

	[DoNotSerialize]
	public Vector2 maxInitSpeed = new Vector2(0.075f, 0.075f);

	[DoNotSerialize]
	public float minScale;

	[DoNotSerialize]
	public float maxScale;

	[DoNotSerialize]
	public Transform neighb1;

	[DoNotSerialize]
	public Transform neighb2;

	private float nearnessRadiusSq;

	private bool updateAtAnyCost = true;

	private float lifetime;

	private Vector3 massCenter;

	private int numNearObjects;

	private float scaleKoef;

	private float actScale;

	[NonSerialized]
	public static int lastDropId;

	private int dropId;

	public virtual void Start()
	{
		// The shared static counter gives each new instance an id cycling from 0 to 9.
		dropId = lastDropId % 10;
		lastDropId++;
		nearnessRadiusSq = nearnessRadius * nearnessRadius;
		rigidbody.velocity = transform.right * Random.Range(minInitSpeed.x, maxInitSpeed.x) + transform.up * Random.Range(minInitSpeed.y, maxInitSpeed.y);
		// actScale is still 0 here, so the drop starts with no width or height and grows in
		// Update.
		transform.localScale = new Vector3(actScale, actScale, 1f);
		massCenter = transform.position;
		numNearObjects = 3;
		scaleKoef = Random.Range(minScale, maxScale);
	}

	public virtual void OnCollisionEnter(Collision collis)
	{
		// With duration 10, a rock destroys the drop only within its first 2 seconds.
		if (collis.gameObject.tag == "Rock" && lifetime < duration / 5f)
		{
			Destroy(gameObject);
		}
	}

	public virtual void FixedUpdate()
	{
	}

	public virtual void Update()
	{
		lifetime += Time.deltaTime;

		if (lifetime > duration)
		{
			Destroy(gameObject);
		}
		else
		{
			// Raising the life fraction to the eighth power keeps the target near full size until
			// late. At 50% of life the factor is about 0.996; at 90% it is about 0.57.
			float time = lifetime / duration;
			time *= time;
			time *= time;
			time *= time;
			time = 1f - time;
			// Moving 10% of the remaining gap each frame smooths both the initial growth and the
			// final collapse. The speed of this easing depends on frame rate.
			actScale = Mathf.Lerp(actScale, time * scaleKoef, 0.1f);
			Vector3 temp = transform.localScale;
			temp.x = actScale;
			transform.localScale = temp;
			temp = transform.localScale;
			temp.y = actScale;
			transform.localScale = temp;
			// A coin flip picks which neighbour to move 10% closer to this frame.
			transform.position = Vector3.Lerp(transform.position, (Random.value <= 0.5f) ? neighb2.position : neighb1.position, 0.1f);
		}
	}

	public virtual void SetUpdateAtAnyCost(bool uaac)
	{
		updateAtAnyCost = uaac;
	}

	public virtual void Main()
	{
	}
}
