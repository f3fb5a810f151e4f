/*
 * Runs an expanding knockback wave: each physics step the object grows toward 1.1 times maxRadius
 * and fades, and it is destroyed once it reaches maxRadius. A collider it touches is pushed
 * directly away from the centre, unless it is tagged Rock or blocked by Terrain or Rocks geometry.
 * The push speed falls linearly to zero at maxRadius. isEvil decides which heroes and followers
 * are hit, and an evil wave weakens the push on targets that lie behind its up direction.
 * SetMaxRadius and SetStrength override the defaults.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Hero/Knockback")]
public class Knockback : MonoBehaviour {
	
	[DoNotSerialize]
	public bool isEvil;
	
	private float maxRadius = 15;
	private float strength = 25;
	
	private float actScale;
	
	[System.NonSerialized]
	private static int terrainLayerMask;
	
	public void Start() {
		// A static mask shared by all instances and rebuilt on each Start; raycasts against it
		// decide whether a target is shielded.
		terrainLayerMask = 1<<LayerMask.NameToLayer("Terrain") | 1<<LayerMask.NameToLayer("Rocks");
		
		// An evil wave passes 70 instead of 35.
		CameraMovement.Vibrate( transform.position, (isEvil?70:35) );
	}
	
	public void FixedUpdate () {
		// Aiming past maxRadius lets the scale actually reach it. With maxRadius 15, the target is
		// 16.5, and each step closes 5% of the remaining gap from a start of 0.
		actScale = Mathf.Lerp(actScale, maxRadius*1.1f, 0.05f);
		transform.localScale = Vector3.one*actScale;
		
		// Alpha goes from 1 at scale 0 to 0 at maxRadius; the shared material is edited, so every
		// object using it fades as well.
		float p = 1-actScale/maxRadius;
		Color c = renderer.sharedMaterial.color;
		c.a = p;
		renderer.sharedMaterial.color = c;
		
		if(maxRadius-actScale <= 0)
			Destroy(this.gameObject);
	}
	
	public void OnTriggerEnter(Collider other) {
		// The ray runs from the centre to the target and stops at its distance, so only geometry
		// between them blocks the hit.
		if(other.transform.tag != "Rock" && !Physics.Raycast(this.transform.position, other.transform.position-this.transform.position, Vector3.Distance(other.transform.position, this.transform.position), terrainLayerMask)) {
			if(!isEvil && other.GetComponent(typeof(ProcedureActivator_Blast)) != null)
				((ProcedureActivator_Blast) other.GetComponent(typeof(ProcedureActivator_Blast))).Execute();
			
			float p = 0;
			
			FollowerController follower = (FollowerController) other.GetComponent(typeof(FollowerController));
			// A normal wave pushes antifollowers and an evil wave pushes followers; only dynamic
			// rigidbodies are moved.
			if(follower != null && ((!isEvil && follower.followerType == FollowerType.antifollower) || isEvil && follower.followerType == FollowerType.follower))
			{
				if(other.rigidbody != null && !other.rigidbody.isKinematic)
				{
					// Example: with maxRadius 15 and strength 25, a target 6 away gives p = 0.6
					// and a speed of 15.
					p = 1-(Vector3.Magnitude(other.transform.position-this.transform.position))/maxRadius;
					if(isEvil)
						p *= ((1-Vector3.Angle(transform.up, other.transform.position-this.transform.position)/180)*0.75f+0.25f);
					other.rigidbody.velocity = (Vector3.Normalize(other.transform.position-this.transform.position)*(strength*p));
				}
			}
			
			HeroController hero = (HeroController) other.GetComponent(typeof(HeroController));
			if(hero != null && hero.IsEvil() != isEvil)
			{
				p = 1-(Vector3.Magnitude(other.transform.position-this.transform.position))/maxRadius;
				// Heroes of the other side get half the speed of the follower push.
				other.rigidbody.velocity = (Vector3.Normalize(other.transform.position-this.transform.position)*(strength*p/2));
			}
			
			TentacleSegment tentacleSegment = (TentacleSegment) other.GetComponent(typeof(TentacleSegment));
			// Tentacle segments shrink whichever side the wave belongs to.
			if(tentacleSegment != null)
				tentacleSegment.ShrinkTentacle();
			
			// This return only skips the generic push below for Antifollower-tagged objects.
			if(isEvil && other.transform.tag == "Antifollower") return;
			
			// A dynamic rigidbody that has neither a hero nor a follower component gets the
			// half-strength push.
			if(hero == null && follower == null)
			{
				if(other.rigidbody != null && !other.rigidbody.isKinematic)
				{
					p = 1-(Vector3.Magnitude(other.transform.position-this.transform.position))/maxRadius;
					if(isEvil)
						p *= ((1-Vector3.Angle(transform.up, other.transform.position-this.transform.position)/180)*0.75f+0.25f);
					other.rigidbody.velocity = (Vector3.Normalize(other.transform.position-this.transform.position)*(strength*p/2));
				}
			}
		}
	}
	
	public void SetMaxRadius ( float r ) {
		maxRadius = r;
	}
	
	public void SetStrength ( float s ) {
		strength = s;
	}
}
