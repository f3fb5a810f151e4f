/*
 * Mirrors a Current's intensity in a particle system: Start takes the Current from the parent when
 * none is set, else removes this script; Update then sets speed and alpha.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CurrentParticles : MonoBehaviour {
	[DoNotSerialize] public Current current;
	
	ParticleSystem myParticleSystem;
	
	public virtual void Start () {
		if (current == null && transform.parent != null)
		{
			if (transform.parent.GetComponent(typeof(Current)) != null)
				current = ((Current)transform.parent.GetComponent(typeof(Current)));
			else
			{
				Destroy(this);
				return;
			}
		}
		myParticleSystem = particleSystem;
	}
	
	public virtual void Update () {
		myParticleSystem.startSpeed = current.intensity * .6f;
		// Alpha follows |intensity| / 20, capped at 1: intensity 10 gives 0.5, and 20 or more
		// gives 1.
		float alpha = Mathf.Min(Mathf.Abs(current.intensity)/20, 1);
		Color col = myParticleSystem.startColor;
		col.a = alpha;
		myParticleSystem.startColor = col;
	}
}
