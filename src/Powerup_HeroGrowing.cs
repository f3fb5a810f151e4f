/*
 * Grows a chosen hero when anything enters this trigger, and in level 3 toggles a shared tunnel
 * blocker: off at start, on once growth is picked up.
 */
using UnityEngine;


[System.Serializable]
public class Powerup_HeroGrowing : MonoBehaviour
{
	[DoNotSerialize]
	public HeroController targetHero;
	[DoNotSerialize]
	public float scaleValue = 0.055f;
	[DoNotSerialize]
	public bool absolute = false;
	[System.NonSerialized]
	[DoNotSerialize]
	static GameObject buddyBlock;
	
	public virtual void Start ()
	{
		// The blocker is static, so only the first instance looks it up; restored saves keep its
		// saved state.
		if (Application.loadedLevel == 3 && buddyBlock == null)
		{
			buddyBlock = GameObject.Find("BuddyTunnelCollision");
			if (!LevelSerializer.IsDeserializing && buddyBlock != null)
				buddyBlock.SetActive(false);
		}
	}
	
	
	public virtual void OnTriggerEnter(Collider col)
	{
		if (targetHero == null)
			return;
		
		if (buddyBlock != null)
			buddyBlock.SetActive(true);
		
		DynamicHeroCells heroCells = (DynamicHeroCells) targetHero.GetComponent(typeof(DynamicHeroCells));
		if (heroCells != null)
		{
			heroCells.AddNextCell();
		}
		// Relative mode adds to the current X scale, e.g. 1.0 becomes 1.055. The hero passes the
		// new scale on to its DynamicHeroCells.
		targetHero.Rescale(absolute ? scaleValue : targetHero.transform.localScale.x + scaleValue);
		// An absolute reset to scale 1 on the player also resets its influence settings.
		if (absolute && scaleValue == 1 && targetHero.player)
		{
			targetHero.minHeroInfluenceRadius = 5;
			targetHero.baseInfluence = 0;
			targetHero.healthToInfluenceMultiplier = 0.7f;
			HealthController healthController = (HealthController) targetHero.GetComponent(typeof(HealthController));
			healthController.HeroUpdate();
		}
	}
}
