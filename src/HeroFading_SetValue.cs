/*
 * When a collider carrying HeroFading enters this trigger, that hero's maximum alpha is set to
 * alphaValue, which is 0.75 by default.
 */
using System;
using UnityEngine;

[Serializable]
public class HeroFading_SetValue : MonoBehaviour 
{
	[DoNotSerialize] public float alphaValue;
	
	public HeroFading_SetValue()
    {
		alphaValue = 0.75f;
	}
	
    public virtual void OnTriggerEnter(Collider other)
    {
        var hero = (HeroFading)other.gameObject.GetComponent(typeof(HeroFading));
        if (hero != null) hero.maxHealthAlpha = alphaValue;
    }
}
