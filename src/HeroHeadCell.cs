/*
 * Keeps a cell drifting inside a circle centred on the hero's position, growing and shrinking
 * toward a random target size that is scaled by the hero's x scale. Nothing moves until SetHero is
 * called; while no hero is set, Update schedules the cell's destruction after a one-second wait.
 * FixedUpdate pulls the body toward a randomly re-picked offset and pushes it away from any
 * neighbour cells that come too close. It then copies the hero's velocity and finally clamps the
 * position so the whole cell stays inside the circle.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class HeroHeadCell : MonoBehaviour {
	
	[DoNotSerialize]
	public Vector2 scaleRange = new Vector2(0.2f, 0.55f);
	
	private float zPos;
	private Vector3 zeroPos;
	/// <summary>
	/// Radius of the circle the cell may occupy; once a hero is set, Update overwrites it every
	/// frame with 0.45 times the hero's x scale.
	/// </summary>
	private float maxDist = 0.45f;
	
	private Transform mTransform;
	private Rigidbody mRigidbody;
	
	[HideInInspector]
	[DoNotSerialize]
	public float scale = 1;
	private float targetScale = 1;
	private Vector2 targetPos = Vector2.zero;
	
	private Rigidbody heroRigidbody;
	private Transform heroTransform;
	private Transform[] repelNeighbours;
	
	private bool corStarted = false;
	
	[DoNotSerialize]
	[HideInInspector]
	public bool l25_enabled = true;
	
	public void Start() {
		mTransform = transform;
		mRigidbody = rigidbody;
		
		zPos = mTransform.position.z;
		zeroPos = mTransform.position;
		
		targetScale = Random.Range( scaleRange.x, scaleRange.y );
		// The offset radius subtracts half the cell's size so that the cell's edge, not just its
		// centre, stays inside the circle.
		targetPos = Random.insideUnitCircle * (maxDist - scale*0.5f);
	}
	
	public void SetScaleRange( Vector2 sr ) {
		scaleRange = sr;
		targetScale = Random.Range(scaleRange.x, scaleRange.y);
	}
	
	public void SetHero( Transform h ) {
		heroTransform = h;
		heroRigidbody = h.rigidbody;
		mTransform = transform;
		// zPos keeps the depth read in Start, so the cell follows the hero only in x and y.
		zeroPos = new Vector3(heroTransform.position.x, heroTransform.position.y, zPos);
		targetPos = Random.insideUnitCircle * (maxDist - scale*0.5f);
	}
	
	public void SetRepelNeighbours( Transform t1 ) {
		// Passing null or this cell itself clears the list, so a single-neighbour call never makes
		// a cell repel itself.
		if(t1 == null || t1 == transform) repelNeighbours = null;
		else {
			repelNeighbours = new Transform[1];
			repelNeighbours[0] = t1;
		}
	}
	public void SetRepelNeighbours( Transform t1, Transform t2 ) {
		repelNeighbours = new Transform[2];
		repelNeighbours[0] = t1;
		repelNeighbours[1] = t2;
	}
	
	public void Update () {
		if(heroTransform == null) {
			if(!corStarted) StartCoroutine(DelayedDestroyCoroutine());
		}
		else {
			this.maxDist = heroTransform.localScale.x*0.45f;
			if(l25_enabled) {
				// The scale moves at 0.5 units per second, and the frame time is capped at 0.1 s,
				// so a long frame moves it by at most 0.05. When l25_enabled is off, the cell
				// shrinks by one unit per second until it passes zero.
				if(scale < targetScale*heroTransform.localScale.x)
					scale += 0.5f*Mathf.Min(Time.deltaTime, 0.1f);
				else if (scale > targetScale*heroTransform.localScale.x)
					scale -= 0.5f*Mathf.Min(Time.deltaTime, 0.1f);
			}
			else if(scale > 0)
				scale -= Time.deltaTime;
			// Once the scale is within 0.005 of its target, each frame has a 5 in 1000 chance of
			// picking a new target size.
			if( Mathf.Abs(scale - targetScale*heroTransform.localScale.x) < 0.005f && Random.Range(0, 1000) < 5) 
				targetScale = Random.Range(scaleRange.x, scaleRange.y);
			// The transform eases 1% per frame toward scale, so what is drawn lags the value used
			// for clamping.
			mTransform.localScale = Vector3.Lerp( mTransform.localScale, Vector3.one*scale, 0.01f );
		}
	}
	
	public void FixedUpdate () {
		if(heroTransform == null) return;
		
		zeroPos = new Vector3(heroTransform.position.x, heroTransform.position.y, zPos);
		
		// About 2% of physics steps pick a new target offset anywhere within the full maxDist.
		if(Random.Range(0, 1000) < 20)
			targetPos = Random.insideUnitCircle*(maxDist);
		
		mRigidbody.AddForce(
			(zeroPos + new Vector3(targetPos.x, targetPos.y, 0) - mTransform.localPosition).normalized*15
		);
		if(repelNeighbours != null)
			foreach(Transform t in repelNeighbours) {
				bool repelled = false;
				// A squared distance under 0.125 means the two centres are closer than about
				// 0.354.
				if(Vector3.SqrMagnitude(mTransform.position - t.position) < .125f) {
					mRigidbody.AddForce(
						(mTransform.position - t.position).normalized*25
					);
					repelled = true;
				}
				if(repelled)
					targetPos = Random.insideUnitCircle * (maxDist);
			}
			
		// Forces added above act on top of this velocity in the physics step, so the cell moves
		// with the hero plus its own drift.
		mRigidbody.velocity = heroRigidbody.velocity;
		// Example: a hero x scale of 1 gives a maxDist of 0.45, so a cell of scale 0.4 may sit at
		// most 0.25 from the hero's centre.
		mTransform.position = zeroPos + Vector3.ClampMagnitude(mTransform.position - zeroPos, maxDist - scale*0.5f);
	}
	
	/// <summary>
	/// Waits a second before removing the cell so a hero assigned in the meantime keeps it alive;
	/// corStarted stops the coroutine from restarting every frame until the wait is over.
	/// </summary>
	public IEnumerator DelayedDestroyCoroutine() {
		corStarted = true;
		yield return new WaitForSeconds(1);
		corStarted = false;
		if(heroTransform == null)
			Destroy(gameObject);
	}
}
