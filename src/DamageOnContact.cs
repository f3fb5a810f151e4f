/*
 * Damages the HealthController of whatever this collides with, at most once per cooldown and
 * optionally only one chosen target, then plays a sound, spawns an effect and may destroy itself.
 */
using UnityEngine;

[AddComponentMenu("Hero/Damage on contact")]
public class DamageOnContact : MonoBehaviour {	
	[DoNotSerialize] public float damage = 5;
	
	[DoNotSerialize] public float cooldown = 5;
	
	[DoNotSerialize] public bool destroyAfter = false;
	
	[DoNotSerialize] public HealthController particularObjectToDamage; //if null, damages any object
	
	[DoNotSerialize] public GameObject effectPrefab;
	
	[DoNotSerialize] public AudioClip damageSound;
	float lastTimeDamagePerformed;
	
	public DamageOnContact()
	{
		// Starting at negative infinity lets the very first contact pass the cooldown check.
		lastTimeDamagePerformed = Mathf.NegativeInfinity;
	}
	
	public virtual void OnCollisionEnter (Collision collis) {
		// With cooldown 5 and a hit at time 10, contacts before time 15 are ignored.
		if (lastTimeDamagePerformed + cooldown > Time.time)
			return;
		HealthController hc = collis.gameObject.GetComponent(typeof(HealthController)) as HealthController;	
		if (hc == null || (particularObjectToDamage != null && hc != particularObjectToDamage))
			return;
		
		hc.ApplyDamage(damage, transform, 0, false);
		
		if (damageSound != null)
			AudioSource.PlayClipAtPoint(damageSound, transform.position);
		
		if (effectPrefab != null)
			Object.Instantiate(effectPrefab, transform.position, transform.rotation);
		
		// Destroy waits for the end of the frame, so the timestamp below is still recorded.
		if (destroyAfter)
			Destroy(gameObject);
		
		lastTimeDamagePerformed = Time.time;
	}
}
