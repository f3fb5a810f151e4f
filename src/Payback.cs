/*
 * A blast sphere that grows, fades and destroys itself once it reaches maxRadius. Each collider
 * entering the trigger is handled only if no Terrain or Rocks layer object lies between them.
 * Blast activators run and mines explode. Antifollowers, evil heroes and cocoon segments are
 * knocked back and damaged, by amounts that fall off as the sphere grows. Tentacle segments
 * shrink.
 */
using System;
using UnityEngine;


[AddComponentMenu("Hero/Payback")]
[Serializable]
public class Payback : MonoBehaviour
{
	private float maxRadius = 15.0f;

	private float maxDamage = 6.0f;

	private float actScale;

	[NonSerialized]
	private static int terrainLayerMask;


	public virtual void Start()
	{
		// A layer mask combining the Terrain and Rocks layers.
		terrainLayerMask = (1 << LayerMask.NameToLayer("Terrain") | 1 << LayerMask.NameToLayer("Rocks"));

		CameraMovement.Vibrate(transform.position, 70f);
	}

	public virtual void Update()
	{
		// Easing toward 110% of maxRadius lets the scale actually cross maxRadius in finite time;
		// easing straight to maxRadius would only approach it.
		actScale = Mathf.Lerp(actScale, maxRadius * 1.1f, 0.05f);
		transform.localScale = Vector3.one * actScale;

		float alpha = 1f - actScale / maxRadius;
		// This writes to the shared material asset, so every renderer using that material fades
		// together.
		Color color = renderer.sharedMaterial.color;
		color.a = alpha;
		renderer.sharedMaterial.color = color;

		if (maxRadius - actScale <= 0)
		{
			Destroy(gameObject);
		}
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		// Any Terrain or Rocks layer collider between the blast centre and the other object
		// shields it completely.
		if (Physics.Raycast(transform.position, other.transform.position - transform.position, Vector3.Distance(other.transform.position, transform.position), terrainLayerMask))
		{
			return;
		}

		if (other.GetComponent(typeof(ProcedureActivator_Blast)) != null)
		{
			((ProcedureActivator_Blast)other.GetComponent(typeof(ProcedureActivator_Blast))).Execute();
		}

		// A mine is exploded and handled no further, so any later effects are skipped for it.
		if (other.tag == "Mine")
		{
			((Mine)other.GetComponent(typeof(Mine))).Explode();

			return;
		}

		FollowerController followerController = (FollowerController)other.GetComponent(typeof(FollowerController));

		HeroController heroController = (HeroController)other.GetComponent(typeof(HeroController));

		// Matches antifollowers, evil heroes, or anything with a CoconSegment.
		if (followerController != null && followerController.followerType == FollowerType.antifollower || (heroController != null && heroController.IsEvil()) || other.GetComponent(typeof(CoconSegment)) != null)
		{
			if (other.rigidbody != null && !other.rigidbody.isKinematic)
			{
				// Knockback speed is 2 × maxDamage × falloff; the default damage 6 at radius 7.5
				// of 15 gives 6.
				other.rigidbody.velocity = Vector3.Normalize(other.transform.position - transform.position) * 2f * maxDamage * (1f - actScale / maxRadius);
			}

			HealthController healthController = (HealthController)other.GetComponent(typeof(HealthController));

			if (healthController != null)
			{
				// Damage falls linearly with radius: 6 × (1 − 7.5/15) = 3, and heroes take half of
				// that, 1.5.
				if (heroController == null)
				{
					healthController.ApplyDamage((1f - actScale / maxRadius) * maxDamage, transform, 0f, false);
				}
				else
				{
					healthController.ApplyDamage((1f - actScale / maxRadius) * maxDamage / 2f, transform, 0f, false);
				}
			}
		}

		TentacleSegment tentacleSegment = (TentacleSegment)other.GetComponent(typeof(TentacleSegment));

		if (tentacleSegment != null)
		{
			tentacleSegment.ShrinkTentacle();
		}
	}

	public virtual void SetMaxRadius(float r)
	{
		maxRadius = r;
	}

	public virtual void SetMaxDamage(float mDmg)
	{
		maxDamage = mDmg;
	}

	public virtual void Main()
	{
	}
}
