/*
 * Drives an enemy snake head by force. Update only chooses a target point and speed factor, while
 * FixedUpdate turns them into force and turning. A living snake runs HostileAI, which picks by
 * distance among the scripted path, a chase and six randomly rolled moves. A dead one only follows
 * ScriptedMovementController waypoints.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(ScriptedMovementController))]
[RequireComponent(typeof(Rigidbody))] 
public class SnakeHeadMovement : MonoBehaviour
{
	[DoNotSerialize]
	public float defaultAcceleration = 1500.0f;
	[DoNotSerialize]
	public float maxSpeed = 12;
	
	[DoNotSerialize]
	public bool rotate = true;
	
	[DoNotSerialize]
	public float rotateLerpKoef;
	
	private Vector3 targetPos = Vector3.zero;
	
	ScriptedMovementController scriptedMovement;
	float speedKoef = 1.0f;
	
	Rigidbody myRigidbody;
	Transform myTransform;
	
	HealthController healthController;
	
	bool followHero = true;
	
	Transform pointToFollow;

	[DoNotSerialize]
	public float hostileAI_ignoreRadius = 30.0f;
	[DoNotSerialize]
	public float hostileAI_followRadius = 18.0f;
	private float hostileAI_ignoreRadiusSq = 30.0f * 30.0f;
	
	float ai_timer;
	int ai_subBehavior;
	float ai_speedKoef = 0.5f;
	
	public void Start ()
	{
		myRigidbody = rigidbody;
		myTransform = transform;
		healthController = (HealthController)myTransform.parent.GetComponent(typeof(HealthController));
		scriptedMovement = (ScriptedMovementController)GetComponent(typeof(ScriptedMovementController));
		
	}
	
	public void Update ()
	{
		// A missing HealthController counts as alive.
		if(healthController == null || (healthController != null && healthController.actualHealth > 0)) {
			HostileAI();
		} else {
			ScriptedMovement();
		}
	}
	
	public void FixedUpdate ()
	{
		if(myRigidbody.isKinematic) return;
		
		float acceleration = defaultAcceleration*speedKoef;
		
		if(rotate) {
			// rotateLerpKoef 1 faces the target at once, and 0 never turns.
			myTransform.up = Vector3.Lerp(myTransform.up, targetPos - myTransform.position, rotateLerpKoef);
		}
			
		myRigidbody.AddForce(Vector3.Normalize(targetPos - myTransform.position)*acceleration);
		
		// speedKoef raises the acceleration, but the clamp caps top speed at maxSpeed.
		myRigidbody.velocity = Vector3.ClampMagnitude(myRigidbody.velocity, maxSpeed);
	}
	
	public void ScriptedMovement ()
	{ 
		targetPos = scriptedMovement.GetTargetPos();
		speedKoef = scriptedMovement.GetWaypointSpeedKoef();
	}
	
	public void HostileAI ()
	{
		Transform targetT = null;
		
		if(followHero) {
			targetT = HeroController.playerHero;
		} else if (pointToFollow != null) {
			targetT = pointToFollow;
		} else {
			// With neither the hero nor an alternative point, targetPos and speedKoef keep their
			// last values.
			return;
		}
		
		// With no hero to chase, the head keeps to its scripted path, as sub-behaviour 0 does.
		if(targetT == null) {
			ai_subBehavior = 0;
			ScriptedMovement();
			return;
		}
		
		const int numSubBehaviors = 6;
		
		ai_timer -= Time.deltaTime;
		
		if(ai_timer <= 0.0f) {
			// Every 1 to 2 seconds a new sub-behaviour and a speed factor between 0.5 and 1 are
			// rolled.
			ai_timer = Random.Range(1.0f, 2.0f);
			ai_subBehavior = Random.Range(0, numSubBehaviors);
			ai_speedKoef = Random.Range(0.5f, 1.0f);
		}
		
		float distToTargetSq = Vector3.SqrMagnitude(targetT.position - myTransform.position);
		
		// Squared distances avoid a square root. With the defaults, the scripted path rules beyond
		// 30 units, the head chases between 18 and 30, and the rolled sub-behaviour applies inside
		// 18.
		if(distToTargetSq >= hostileAI_ignoreRadius*hostileAI_ignoreRadius) {
			ScriptedMovement();
		} else if(distToTargetSq >= hostileAI_followRadius*hostileAI_followRadius) {
			ScriptedMovement();
			if(true) {
				targetPos = targetT.position;
				
				speedKoef = ai_speedKoef;
			}
		} else {
			Vector2 perpVect;
			int subBehaviorId = ai_subBehavior%numSubBehaviors;
			
			if(subBehaviorId == 0) {
				ScriptedMovement();
			} else if(subBehaviorId == 1) {
				targetPos = targetT.position;
				
				speedKoef = ai_speedKoef*4;
			} else if(subBehaviorId == 2) {
				
				targetPos = targetT.position;
				
				speedKoef = ai_speedKoef*5;
			} else if(subBehaviorId == 3) {
				// Sub-behaviours 3 to 5 drain the timer 1.5 times as fast, so they end sooner.
				ai_timer -= Time.deltaTime * 0.5f;
				
				if(distToTargetSq < 6) {
					// Within a squared distance of 6, the head aims at the target mirrored through
					// itself: self (0,0) and target (1,0) give (-1,0). Farther out, the previous
					// target stays.
					targetPos = myTransform.position*2 - targetT.position;
					
					speedKoef = ai_speedKoef/3;
				}
			} else if(subBehaviorId == 4) {
				ai_timer -= Time.deltaTime * 0.5f;
				
				perpVect = myTransform.position;
				perpVect.x = myTransform.position.y - targetT.position.y;
				perpVect.y = targetT.position.x - myTransform.position.x;
				
				// perpVect is the target direction turned 90 degrees, with z zero. Self (0,0) and
				// target (3,0) give (0,3) here and (0,-3) in case 5, so the two circle in opposite
				// senses.
				targetPos = myTransform.position + (Vector3)perpVect;
				
				speedKoef = ai_speedKoef/2;
			} else if(subBehaviorId == 5) {
				ai_timer -= Time.deltaTime * 0.5f;
				
				perpVect = myTransform.position;
				perpVect.x = targetT.position.y - myTransform.position.y;
				perpVect.y = myTransform.position.x - targetT.position.x;
				
				targetPos = myTransform.position + (Vector3)perpVect;
				
				speedKoef = ai_speedKoef/2;
			}
		}
	}
	
	public void DisableHeroFollowing (Transform alternativeT)
	{
		// A null alternativeT makes HostileAI return early, and EnableHeroFollowing leaves
		// pointToFollow stored.
		followHero = false;
		
		pointToFollow = alternativeT;
	}
	
	public void EnableHeroFollowing ()
	{
		followHero = true;
	}
}
