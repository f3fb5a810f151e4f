/*
 * A mud blob with physics that grows in, holds its size and shrinks out over a set lifespan, then
 * destroys itself. MudGenerator sets it up through SetDuration, SetScaleKoef and
 * SetNeighboringDrop. Once both neighbour transforms are set, FixedUpdate pulls it toward a point
 * between them, which keeps spawned drops clustered in a chain. The first non-evil hero it touches
 * takes damage once, and a rock cuts its remaining life to half a second.
 */
using System;
using UnityEngine;

[AddComponentMenu("Hero/Mud drop")]
[Serializable]
public class MudDrop : MonoBehaviour
{
	/// <summary>
	/// Used when the hero's IsPlayer() is true; any other non-evil hero gets dmgToAllyHero.
	/// </summary>
	[DoNotSerialize]
	public float dmgToHero = 1;

	[DoNotSerialize]
	public float dmgToAllyHero;

	private bool dmgAlreadyDealt;

	/// <summary>
	/// Lifespan in seconds; SetDuration overwrites it and derives growDuration from it.
	/// </summary>
	private float duration = 10.0f;

	private float nearnessRadiusSq;

	private bool updateAtAnyCost = true;

	private float lifetime;

	private float scaleKoef;

	private float actScale;

	private Transform neighboringDrop;

	private Transform neighboringDrop2;

	private float timeToDestroyByRock = 0.5f;

	/// <summary>
	/// Length of the grow-in and shrink-out ramps. While it is 0, Update skips both ramps and shows
	/// full scaleKoef at once.
	/// </summary>
	private float growDuration;

	public virtual void SetScaleKoef(float scKoef)
	{
		scaleKoef = scKoef;
	}

	public virtual void OnCollisionEnter(Collision collis)
	{
		if (collis.gameObject.tag == "Rock")
		{
			// A rock hit forces the shrink phase: with duration 10 and lifetime 3, lifetime jumps
			// to 9.5, so the drop fades over 0.5 s and is then destroyed.
			growDuration = timeToDestroyByRock;
			lifetime = Mathf.Max(lifetime, duration - growDuration);
			Destroy(gameObject.collider);
		}

		HeroController heroController = (HeroController)collis.gameObject.GetComponent(typeof(HeroController));

		// The flag is per drop, not per hero, so a drop damages at most one hero in its whole
		// life.
		if (!dmgAlreadyDealt && heroController != null && !heroController.IsEvil())
		{
			HealthController healthController = (HealthController)heroController.GetComponent(typeof(HealthController));

			if (healthController != null)
			{
				healthController.ApplyDamage((!heroController.IsPlayer()) ? dmgToAllyHero : dmgToHero, transform, 1f, false);
				dmgAlreadyDealt = true;
			}
		}
	}

	public virtual void FixedUpdate()
	{
		if (neighboringDrop != null && neighboringDrop2 != null)
		{
			// The target sits three quarters of the way from the first neighbour to the second;
			// neighbours at x=0 and x=4 give x=3.
			Vector3 a = (neighboringDrop.position + neighboringDrop2.position * 3f) / 4f;

			// The pull applies only when the drop is already near the target. A scale of 2 needs a
			// squared distance under 2, which is about 1.41 units.
			if (Vector3.SqrMagnitude(transform.position - a) >= actScale * actScale * 0.5f)
			{
				return;
			}

			// Multiplying by mass makes the acceleration 2.5 times the offset, whatever mass the
			// generator assigned.
			rigidbody.AddForce((a - transform.position) * rigidbody.mass * 2.5f);
		}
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
			// With duration 10 and growDuration 1, the scale rises linearly from 0 over the first
			// second, holds, then falls to 0 over the last second.
			if (lifetime < growDuration)
			{
				actScale = Mathf.Lerp(0.0f, scaleKoef, lifetime / growDuration);
			}
			else if (lifetime > duration - growDuration)
			{
				actScale = Mathf.Lerp(0.0f, scaleKoef, (duration - lifetime) / growDuration);
			}
			else
			{
				actScale = scaleKoef;
			}

			// Only x and y follow actScale; z keeps whatever the prefab had.
			Vector3 temp = transform.localScale;
			temp.x = actScale;
			transform.localScale = temp;

			temp = transform.localScale;
			temp.y = actScale;
			transform.localScale = temp;
		}
	}

	public virtual void SetUpdateAtAnyCost(bool uaac)
	{
		updateAtAnyCost = uaac;
	}

	public virtual void SetDuration(float dur)
	{
		duration = dur;
		growDuration = duration / 10f;
	}

	/// <summary>
	/// The first call fills neighboringDrop; each later call replaces neighboringDrop2.
	/// </summary>
	public virtual void SetNeighboringDrop(Transform drop)
	{
		if (neighboringDrop == null)
		{
			neighboringDrop = drop;
		}
		else
		{
			neighboringDrop2 = drop;
		}
	}

	public virtual void Main()
	{
	}
}
