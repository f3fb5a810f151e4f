/*
 * Restores health on collision, or while an object stays inside a trigger, at most once per
 * cooldown period. A heal needs a HealthController below its max health, and it must be
 * particularObjectToHeal when that field is set. A heal then plays the optional sound, spawns the
 * optional effect, may destroy this object and records the time.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Heal on contact")]
public class HealOnContact : MonoBehaviour
{
	[DoNotSerialize]
	public float hpRestored = 5f;

	[DoNotSerialize]
	public float cooldown = 5f;

	[DoNotSerialize]
	public bool destroyAfter;

	[DoNotSerialize]
	public HealthController particularObjectToHeal;

	[DoNotSerialize]
	public AudioClip healSound;

	[DoNotSerialize]
	public GameObject effectPrefab;

	[HideInInspector]
	[DoNotSerialize]
	public float lastTimeHealPerformed = float.NegativeInfinity;

	public virtual void OnCollisionEnter(Collision collis)
	{
		// A heal is allowed once Time.time reaches lastTimeHealPerformed + cooldown: after a heal
		// at 10 with a cooldown of 5, the next can land at 15 or later.
		if (!(lastTimeHealPerformed + cooldown > Time.time))
		{
			HealthController healthController = (HealthController)collis.gameObject.GetComponent(typeof(HealthController));
			if (!(healthController == null) && !(particularObjectToHeal != null && healthController != particularObjectToHeal) && !(healthController.actualHealth >= healthController.maxHealth))
			{
				healthController.IncreaseHp(hpRestored);
				if (healSound != null)
				{
					AudioSource.PlayClipAtPoint(healSound, transform.position);
				}
				if (effectPrefab != null)
				{
					UnityEngine.Object.Instantiate(effectPrefab, transform.position, transform.rotation);
				}
				if (destroyAfter)
				{
					UnityEngine.Object.Destroy(gameObject);
				}
				// Destroy takes effect only at the end of the frame, so this timestamp is still
				// recorded.
				lastTimeHealPerformed = Time.time;
			}
		}
	}

	/// <summary>
	/// This fires on every physics step while the objects overlap, and the cooldown check in Heal
	/// limits how often healing actually happens.
	/// </summary>
	public virtual void OnTriggerStay(Collider collider)
	{
		Heal(collider);
	}

	public virtual void OnTriggerEnter(Collider collider)
	{
		Heal(collider);
	}

	public virtual void Heal(Collider collider)
	{
		if (!(lastTimeHealPerformed + cooldown > Time.time))
		{
			HealthController healthController = (HealthController)collider.gameObject.GetComponent(typeof(HealthController));
			if (!(healthController == null) && !(particularObjectToHeal != null && healthController != particularObjectToHeal) && !(healthController.actualHealth >= healthController.maxHealth))
			{
				healthController.IncreaseHp(hpRestored);
				if (healSound != null)
				{
					AudioSource.PlayClipAtPoint(healSound, transform.position);
				}
				if (effectPrefab != null)
				{
					// Unlike the collision path, which spawns the effect at the healer, this
					// spawns it at the healed collider.
					UnityEngine.Object.Instantiate(effectPrefab, collider.transform.position, collider.transform.rotation);
				}
				if (destroyAfter)
				{
					UnityEngine.Object.Destroy(gameObject);
				}
				lastTimeHealPerformed = Time.time;
			}
		}
	}

	public virtual void Main()
	{
	}
}
