/*
 * On trigger entry, this either removes the target hero's influence and holds its minimum health
 * at its start health, or, when start is false, restores the influence settings and removes the
 * health floor.
 */
using System;
using UnityEngine;

[Serializable]
public class Level01_Intro_HeroFollowing : MonoBehaviour 
{
	[DoNotSerialize] public HeroController targetHero;
	[DoNotSerialize] public bool start;

	public Level01_Intro_HeroFollowing()
    {
		start = true;
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
		// Any collider causes this; other is never checked.
		if (start)
		{
			targetHero.minHeroInfluenceRadius = 0;
            targetHero.baseInfluence = 0;
            targetHero.healthToInfluenceMultiplier = 0;
			targetHero.influenceRadius = 0;
			
			((HealthController)targetHero.GetComponent(typeof(HealthController))).minHealth = ((HealthController)targetHero.GetComponent(typeof(HealthController))).startHealth;
		}
		else
		{
			targetHero.minHeroInfluenceRadius = 5;
		    targetHero.baseInfluence = 0;
		    targetHero.healthToInfluenceMultiplier = 0.7f;
            targetHero.UpdateInfluenceRadius_Silent();
			
			((HealthController)targetHero.GetComponent(typeof(HealthController))).minHealth = -1;
		}
	}
}
