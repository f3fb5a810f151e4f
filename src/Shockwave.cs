/*
 * Expanding shockwave that shakes the camera and plays a random sound at start. It then grows and
 * fades each physics step, destroying itself at maxRadius. Touched colliders take damage that
 * shrinks as it spreads, mines explode, and movable bodies without health are pushed away.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent (typeof (AudioSource))]
[AddComponentMenu("Hero/Shockwave")]

public class Shockwave : MonoBehaviour {

	[DoNotSerialize]public int maxDamage=3;
	[DoNotSerialize]public float maxRadius=5;
	[DoNotSerialize]public AudioClip[] sounds;
	private float actScale = 0.0f;
	
	
	public virtual void Start () {
		CameraMovement.Vibrate(transform.position, 50); 
		if (sounds != null && sounds.Length > 0) {
			audio.clip = sounds[Random.Range( 0 , sounds.Length )];
			audio.Play();
		}
	}
	
	public virtual void FixedUpdate () {
		// Aiming at 1.1 times maxRadius lets the eased scale actually reach maxRadius, for example
		// 5.5 for a radius of 5, so the destroy check below can fire.
		actScale = Mathf.Lerp(actScale, maxRadius*1.1f, 0.05f);
		transform.localScale = Vector3.one*actScale;
		// Alpha falls from 1 to 0 as scale nears maxRadius.
		float k = 1-(actScale/maxRadius);
		Color color = renderer.material.color;
		color.a = k;
		renderer.material.color = color;
		if ((maxRadius-actScale)<=0)
			Destroy(gameObject);
	}
	
	public virtual void OnTriggerEnter (Collider other) {
		if (other.tag == "Mine")
			((Mine)other.GetComponent(typeof (Mine))).Explode();
		HealthController h = other.GetComponent(typeof (HealthController)) as HealthController;
		if (h != null  ) 
			if (other.GetComponent(typeof (HeroController)))
				h.ApplyDamage((1-(actScale/maxRadius)) * maxDamage , transform, 35 );
			else 
				h.ApplyDamage((1-(actScale/maxRadius)) * maxDamage , transform, 1.1f );
		else if (other.rigidbody != null && !other.rigidbody.isKinematic)
			other.rigidbody.velocity = Vector3.Normalize(other.transform.position - transform.position) * 15;
	}
	
}
