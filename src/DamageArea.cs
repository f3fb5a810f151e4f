using UnityEngine;

/// <summary>
/// Damage main characters that are inside of the object.
/// </summary>
[AddComponentMenu("Hero/Damage area")]
public class DamageArea : MonoBehaviour {
	
/// <summary>
/// Damage followers as well as main hero.
/// </summary>
	[DoNotSerialize] public bool damageFollowers;
	
/// <summary>
/// Kill the object if Player or follower exits the area on the wrong side of the square
/// </summary>
	[DoNotSerialize] public bool killOnExitOnWrongSide = true;
	
/// <summary>
/// Amount of damage that is dealt over time or on area entrance if significant.
/// </summary>
	[DoNotSerialize] public float damage = 2;
	
/// <summary>
/// Damage interval.
/// </summary>
	[DoNotSerialize] public float damageInterval = 1;
	
	/// <summary>
	/// Time, when was the last time damage was dealt.
	/// </summary>
	float lastTimeDmgWasDealt;
	
	/// <summary>
	/// Cache damage per second.
	/// </summary>
	float damagePerSecond;
	
	/// <summary>
	/// Used to determine whether given collider belongs to the player or not.
	/// </summary>
	static int playerLayerID;
	
	//Init
	public virtual void Start () {
		playerLayerID = LayerMask.NameToLayer("Player");
		// Damage per second for followers, e.g. 2 damage every 0.5 seconds gives 4 per second.
		damagePerSecond = damage * (1f/damageInterval);
	}
	
	/// <summary>
	/// Damage the hero and followers.
	/// </summary>
	public virtual void OnTriggerStay (Collider other) {
		// The player takes the full damage once per interval; followers take damage every physics
		// step, scaled by the frame time.
		if (CanDealDamage(other))
		{
			HealthController hc = other.GetComponent(typeof(HealthController)) as HealthController;
			if (hc != null)
				if (IsPlayer(other))
				{
					hc.ApplyDamage(damage, transform, 0, false);
					// lastTimeDmgWasDealt is shared by every player collider in this area, so they
					// all share one interval.
					lastTimeDmgWasDealt = Time.time;
				}
				else
					hc.ApplyDamage(damagePerSecond * Time.deltaTime, transform, 0, false);
		}
	}

	public virtual void OnTriggerExit (Collider other) {
		if (!killOnExitOnWrongSide)
			return;
		if (IsPlayer(other) || (damageFollowers && IsFollower(other)))
		{
			// Leaving on the side that transform.right points to, less than 90 degrees away, deals
			// infinite damage.
			if (Vector3.Angle(transform.right, other.transform.position - transform.position) < 90)
			{
				HealthController hc = other.GetComponent(typeof(HealthController)) as HealthController;
				if (hc != null)
					hc.ApplyDamage(Mathf.Infinity, transform, 0, false);
			}
		}
	}
	
	/// <summary>
	/// Determines whether this instance can deal damage to given object
	/// </summary>
	public virtual bool CanDealDamage(Collider other)
	{
		// Followers are only damaged when damageFollowers is set, and they are not held to the
		// interval.
		return
			(!damageFollowers && IsPlayer(other) && lastTimeDmgWasDealt + damageInterval < Time.time) || 
			(damageFollowers && ((IsPlayer(other) && lastTimeDmgWasDealt + damageInterval < Time.time) || IsFollower(other)));
	}
	
	/// <summary>
	/// Helper method - determines whether the collider represents Player.
	/// </summary>
	public virtual bool IsPlayer(Collider other)
	{
		return other.gameObject.layer == playerLayerID;
	}
	
	/// <summary>
	/// Helper method - determines whether the collider represents Follower.
	/// </summary>
	public virtual bool IsFollower(Collider other)
	{
		return other.tag == "Follower";
	}
}
