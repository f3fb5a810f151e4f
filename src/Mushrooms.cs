/*
 * A sticky mushroom trigger: it plays a random sound and holds any rigidbody that touches it. A
 * mushroom with no rigidbody parent adds a MushroomsBond to slow the body. One mounted on a
 * rigidbody parent welds the body to that parent with a FixedJoint, and Update removes joints in
 * creation order once stuckDuration has passed. A freed collider is ignored for about a second,
 * giving it time to get away.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Hero/Mushrooms")]
[Serializable]
public class Mushrooms : MonoBehaviour
{
	[DoNotSerialize]
	public float stuckDuration = 1.5f;

	[DoNotSerialize]
	public AudioClip[] sounds;

	private bool staticMushroom = true;

	private List<FixedJoint> createdJoints;

	private List<float> timers;

	private GameObject targetObject;

	private List<Collider> recentlyReleased;

	private List<float> recentlyReleasedTimers;

	public virtual void Start()
	{
		// A rigidbody parent selects joint mode, with joints placed on the parent; otherwise this
		// object is the target and bonds are used.
		if (transform.parent != null && transform.parent.rigidbody != null)
		{
			targetObject = transform.parent.gameObject;
			staticMushroom = false;
		}
		else
		{
			targetObject = gameObject;
			staticMushroom = true;
		}

		createdJoints = new List<FixedJoint>();
		timers = new List<float>();
		recentlyReleased = new List<Collider>();
		recentlyReleasedTimers = new List<float>();
	}

	public virtual void Update()
	{
		// The lists are kept parallel and in time order, so only the oldest entry is checked. At
		// most one joint and one released collider expire per frame.
		if (timers.Count > 0 && timers[0] + stuckDuration < Time.time)
		{
			// If the held body has been destroyed, its joint is still removed, but nothing is
			// added to the ignore list.
			if (createdJoints[0].connectedBody != null)
			{
				recentlyReleased.Add(createdJoints[0].connectedBody.collider);
				recentlyReleasedTimers.Add(Time.time);
			}

			Destroy(createdJoints[0]);
			createdJoints.RemoveAt(0);
			timers.RemoveAt(0);
		}

		if (recentlyReleasedTimers.Count > 0 && recentlyReleasedTimers[0] + 1f < Time.time)
		{
			recentlyReleased.RemoveAt(0);
			recentlyReleasedTimers.RemoveAt(0);
		}
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		AudioClip audioClip = default;

		// Skips colliders without a rigidbody and the mushroom's own parent.
		if (other.rigidbody != null && (transform.parent == null || other.gameObject != transform.parent.gameObject))
		{
			// An existing bond means the object is already held, so no sound plays and no second
			// bond is stacked.
			if (other.GetComponent(typeof(MushroomsBond)) != null)
			{
				return;
			}

			if (other.camera != null)
			{
				return;
			}

			if (sounds.Length > 0)
			{
				// The integer Random.Range excludes its upper bound, so the index is always valid.
				audioClip = sounds[UnityEngine.Random.Range(0, sounds.Length)];
			}

			if (audioClip != null)
			{
				AudioSource.PlayClipAtPoint(audioClip, transform.position);
			}

			if (staticMushroom)
			{
				MushroomsBond mushroomsBond = (MushroomsBond)other.gameObject.AddComponent(typeof(MushroomsBond));
				mushroomsBond.SetDuration(stuckDuration);
			}
			else
			{
				bool isRecentlyReleased = false;
				int index = 0;

				// A linear search of recently released colliders; a match blocks a new joint.
				while (true)
				{
					if (index < recentlyReleased.Count)
					{
						if (other == recentlyReleased[index])
						{
							isRecentlyReleased = true;
							break;
						}

						index++;
						continue;
					}

					break;
				}

				if (!isRecentlyReleased)
				{
					FixedJoint fixedJoint = (FixedJoint)targetObject.AddComponent(typeof(FixedJoint));
					fixedJoint.connectedBody = other.rigidbody;
					createdJoints.Add(fixedJoint);
					timers.Add(Time.time);
				}
			}
		}
	}

	public virtual void Main()
	{
	}
}
