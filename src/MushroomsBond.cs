/*
 * Pins an object by raising its rigidbody's drag, then restores it and removes itself. For the
 * first half second it cuts velocity and doubles drag every frame. It then holds infinite drag
 * until duration ends, and finally eases drag back to the stored original.
 */
using System;
using UnityEngine;


[AddComponentMenu("Hero/Mushrooms bond")]
[Serializable]
public class MushroomsBond : MonoBehaviour
{
	private float originalDrag;

	private float duration = 2f;

	private float timeCreated;

	private Vector3 posCreated;

	private Rigidbody rbody;

	public virtual void Start()
	{
		rbody = rigidbody;
		originalDrag = rbody.drag;
		timeCreated = Time.time;
		posCreated = transform.position;
	}

	public virtual void SetDuration(float dur)
	{
		duration = dur;
	}

	public virtual void Update()
	{
		if (rbody.isKinematic)
		{
			return;
		}

		if (duration > 0f && Time.time - timeCreated < 0.5f)
		{
			rbody.velocity = rbody.velocity / 1.5f;
			rbody.drag = rbody.drag + rbody.drag;
		}
		else if (timeCreated + duration < Time.time)
		{
			if (rbody.drag == float.PositiveInfinity)
			{
				// Infinite drag cannot be interpolated, so it first drops to 100 times the
				// original and eases down from there.
				rbody.drag = originalDrag * 100f;
			}
			else
			{
				rbody.drag = Mathf.Lerp(rbody.drag, originalDrag, 0.1f);
				// Snaps to the exact original once within 0.1, because easing alone would never
				// reach it.
				if (Mathf.Abs(rbody.drag - originalDrag) <= 0.1f)
				{
					rbody.drag = originalDrag;
					Destroy(this);
				}
			}
		}
		else
		{
			rbody.drag = float.PositiveInfinity;
		}
	}

	public virtual void Main()
	{
	}
}
