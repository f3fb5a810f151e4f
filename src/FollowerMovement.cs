/*
 * Steers a follower's rigidbody toward a target point. SetTargetPos arms a single force
 * application in the next FixedUpdate, and the state chooses the force magnitude. In idle state
 * the follower wanders randomly around the spot where idling began, or around its guard area.
 * Update turns the body's up axis toward the velocity and flips the head to face the horizontal
 * direction of travel, while adrenaline adds extra pull toward the target.
 */
using UnityEngine;

[AddComponentMenu("Hero/Follower movement")]
public class FollowerMovement : MonoBehaviour {
	
	[DoNotSerialize]
	public float defaultAcceleration;
	[DoNotSerialize]
	public float maxSpeed = 13;
	/// <summary>
	/// Computed only in the constructor, from maxSpeed.
	/// </summary>
	private float maxSpeedSq;
	[SerializeThis]
	private FollowerState state;
	[SerializeThis]
	private Vector3 idlePos;
	[HideInInspector]
	[SerializeThis]
	public GuardArea guardArea;
	private float idleSpeedKoef = 0.5f;
	private float lastTimeIdleTargetPosChanged;
	private Vector3 targetPos = Vector3.zero;
	/// <summary>
	/// One-shot flag cleared after each force, so callers must call SetTargetPos every frame to
	/// keep pushing.
	/// </summary>
	private bool accelerate;
	private float actualSpeedSq;
	private float maxSpeedRadius = 3;
	private float speedKoef = 1;
	
	private Transform head;
	[DoNotSerialize]
	[HideInInspector]
	public float adrenaline;
	
	private Transform myTransform;
	private Rigidbody myRigidbody;
	private Renderer myRenderer;
	
	public FollowerMovement () {
		defaultAcceleration = 25;
		maxSpeed = 13;
		maxSpeedSq = maxSpeed*maxSpeed;
		state = FollowerState.unknown;
		idleSpeedKoef = 0.5F;
		targetPos = Vector3.zero;
		maxSpeedRadius = 3;
		speedKoef = 1;
	}
	
	public virtual void Awake () {
		myTransform = transform;
		myRigidbody = rigidbody;
		myRenderer = renderer;
	}

	public virtual void Start () {
		if (GetComponent(typeof(FollowerController_Player)) != null)
			((FollowerController_Player) GetComponent(typeof(FollowerController_Player))).UpdateMaterial(gameObject);
		else
			((FollowerController) GetComponent(typeof(FollowerController))).UpdateMaterial(gameObject);
		
		head = myTransform.Find("Head");
	}
	
	public virtual void Update () {
		// Idle followers that are off screen and have no guard area stop wandering, but the
		// rotation code below is skipped too.
		if (state == FollowerState.idle) {
			if (! myRenderer.isVisible && guardArea == null)
				return;
			IdleMovement();
		}
		
		// Ratio of squared speed to squared maximum: 6.5 of 13 gives 42.25/169=0.25, so up turns
		// 5% toward the velocity per frame.
		actualSpeedSq = (Vector3.SqrMagnitude(myRigidbody.velocity) / maxSpeedSq);
		
		if (myRigidbody.velocity != Vector3.zero)
			myTransform.up = Vector3.Lerp(myTransform.up, myRigidbody.velocity, actualSpeedSq/5);
		
		UpdateBodyRotation();
	}
	
	public virtual void FixedUpdate () {
		if (accelerate) {
			float speed = defaultAcceleration;
			switch (state) {
			case FollowerState.unknown:
				speed = speedKoef;
				break;
			case FollowerState.idle: // idle; special hovering
				speed = defaultAcceleration * idleSpeedKoef;
				myTransform.up = Vector3.Lerp(myTransform.up, targetPos-myTransform.position, 0.025f);
				break;
			case FollowerState.scriptedMovement: // scripted movement
				speed = defaultAcceleration*speedKoef;
				myTransform.up = Vector3.Lerp(myTransform.up, targetPos-myTransform.position, 0.00625f);
				break;
			case FollowerState.followingHero:
				break;
			}
			
			// The force is the unit direction times speed. The multiplier falls linearly to 0 at
			// maxSpeed. Lerp clamps dot to [0,1], so moving away from the target gives the full
			// input, and moving along it gives the scaled force. For example, speed 25 and
			// velocity 6.5 toward the target give multiplier 0.5 and dot 162.5, clamped to 1, so
			// the force is 12.5.
			Vector3 input = Vector3.Normalize(targetPos-myTransform.position)*speed;
			float multiplier = 1-myRigidbody.velocity.magnitude/maxSpeed;
			Vector3 resultVelocity;
			float dot;
			
			dot = Vector3.Dot(myRigidbody.velocity, input);
			
			Vector3 resulting = input*multiplier;
			resultVelocity = Vector3.Lerp(input, resulting, dot);
			
			// Burns down only on frames where acceleration was armed.
			if (adrenaline > 0) {
				myRigidbody.AddForce(Vector3.Normalize(targetPos-myTransform.position) * defaultAcceleration);
				adrenaline -= Time.deltaTime;
			}
			
			myRigidbody.AddForce(resultVelocity);
			accelerate = false;
		}
	}
	
	public virtual void SetTargetPos (Vector3 targetPos_) {
		targetPos = targetPos_;
		accelerate = true;
	}
	
	public virtual void SetSpeedKoef (float spdK) {
		speedKoef = spdK;
	}
	
	public virtual float GetMaxSpeedSq () {
		return maxSpeedSq;
	}
	
	public virtual float GetActualSpeedSq () {
		return actualSpeedSq;
	}

	/// <summary>
	/// Entering idle makes the current position both the wander centre and the first target; other
	/// states keep the existing target.
	/// </summary>
	public virtual void SetState (FollowerState st) {
		if (st != state)
			switch (st) {
			case FollowerState.idle:
				idlePos = myTransform.position;
				targetPos = idlePos;
				break;
			case FollowerState.scriptedMovement:
			case FollowerState.followingHero:
				break;
			case FollowerState.attacking:
				break;
			}
		state = st;
	}
	
	/// <summary>
	/// Picks a new target once within 0.8 units (0.64 squared) or after 5 seconds. Without a guard
	/// area the target lies up to 2.5 units from idlePos; with one it lies up to the guard area's
	/// radius from its centre, with z forced to 0.
	/// </summary>
	public virtual void IdleMovement () {
		Vector2 offset = new Vector2();
		if (Vector3.SqrMagnitude(myTransform.position-targetPos) < 0.64F ||
		  !(lastTimeIdleTargetPosChanged+5 >= Time.time)) {
			if(guardArea == null) {
				offset = Random.insideUnitCircle*Random.Range(0.5F, 2.5F);
				targetPos = new Vector3(idlePos.x + offset.x, idlePos.y + offset.y, 0);
				idleSpeedKoef = Random.Range(0.025F, 0.2F);
			}
			else {
				offset = Random.insideUnitCircle*Random.Range(0.3F, 1F)*guardArea.radius;
				targetPos = new Vector3(guardArea.transform.position.x + offset.x, guardArea.transform.position.y + offset.y, 0);
				idleSpeedKoef = Random.Range(guardArea.idleMovementSpeedMultiplier.x, guardArea.idleMovementSpeedMultiplier.y);
			}
			lastTimeIdleTargetPosChanged = Time.time;
		}
		SetTargetPos(targetPos);
	}
	
	/// <summary>
	/// The head comes from the "Head" child found in Start. It eases 7.5% per frame toward yaw 0
	/// when moving right and toward 180 otherwise.
	/// </summary>
	public virtual void UpdateBodyRotation () {
		if (myRigidbody == null)
			return;
		if (myRigidbody.velocity.x > 0)
			head.localRotation = Quaternion.Slerp(head.localRotation, Quaternion.Euler(0, 0, 0), .075F);
		else
			head.localRotation = Quaternion.Slerp(head.localRotation, Quaternion.Euler(0, 180, 0), .075F);
	}
	
	/// <summary>
	/// Picks the first target immediately; ga is dereferenced, so it must not be null.
	/// </summary>
	public virtual void SetGuardArea (GuardArea ga) {
		guardArea = ga;
		Vector2 offset = Random.insideUnitCircle*Random.Range(0.3F, 1F)*guardArea.radius;
		targetPos = new Vector3(guardArea.transform.position.x + offset.x, guardArea.transform.position.y + offset.y, 0);
		idleSpeedKoef = Random.Range(guardArea.idleMovementSpeedMultiplier.x, guardArea.idleMovementSpeedMultiplier.y);
	}
	
	public virtual void SetAdrenaline (float t) {
		// Taking the maximum means a shorter burst never cuts a longer one already running.
		adrenaline = Mathf.Max(adrenaline, t);
	}
}
