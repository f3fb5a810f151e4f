/*
 * Bites tagged targets it collides with, at most once per 0.75 seconds, while the global
 * antifollower attack switch is on.
 */
using System;
using UnityEngine;

[Serializable]
public class CaptainBiting : MonoBehaviour
{
	[DoNotSerialize]
	public int damage = 2;
	private float minTimeBetweenAttacks = 0.75f;
	private float lastAttackTime;
	private Transform myTransform;

	public virtual void Start()
	{
		myTransform = transform;
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		if (enabled && GlobalUpdater.AntifollowersAttackingEnabled() && lastAttackTime + minTimeBetweenAttacks <= Time.time)
		{
			Transform other = collision.transform;
			if (other.tag == "Follower" || other.tag == "Hero" || other.tag == "Egg" || other.tag == "AllyHero")
			{
				HealthController hc = (HealthController)other.GetComponent(typeof(HealthController));
				if (hc != null)
				{
					// Only targets on the side its up axis faces take damage and restart the
					// cooldown; others get a zero-damage hit that leaves the cooldown untouched.
					if (Vector3.Angle(myTransform.up, other.position - myTransform.position) <= 90)
					{
						lastAttackTime = Time.time;
						hc.ApplyDamage(damage, myTransform, 0.75f, false);
					}
					else
						hc.ApplyDamage(0.0f, myTransform, 0.5f, false);
				}
			}
		}
	}
}
