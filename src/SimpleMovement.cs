/*
 * Each physics step, reads the current target point and speed factor from the required
 * ScriptedMovementController, pushes the rigidbody toward that point with a force scaled by the
 * factor, and caps the resulting speed at maxSpeed.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Hero/Simple movement")]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(ScriptedMovementController))]
public class SimpleMovement : MonoBehaviour 
{
	public	float	defaultAcceleration		= 10.0f;
	public	float	maxSpeed				= 5;
	
	public	bool	rotate					= false;
	public	float	rotateLerpKoef			= 0.00625f;

	Vector3 targetPos						= Vector3.zero;
	ScriptedMovementController	scriptedMovement;
	float		speedKoef					= 1;

	private	Rigidbody	myRigidbody;

	public virtual void Start()
	{
		myRigidbody			= rigidbody;

		scriptedMovement	= (ScriptedMovementController)GetComponent(typeof(ScriptedMovementController));
	}

	public virtual void FixedUpdate()
	{
		// Kinematic bodies ignore forces, so the whole step is skipped.
		if ( myRigidbody.isKinematic )	return;
		
		targetPos			= scriptedMovement.GetTargetPos();
		speedKoef			= scriptedMovement.GetWaypointSpeedKoef();
		
		// apply acceleration to this object's rigidbody
		float	usedAcceleration	= defaultAcceleration * speedKoef;
		
		if ( rotate )	transform.up = Vector3.Lerp( transform.up, targetPos - transform.position, rotateLerpKoef );
		
		// Normalizing makes the push independent of distance; with acceleration 10 and speed
		// factor 0.5 the force is 5 whichever way the target lies.
		myRigidbody.AddForce( Vector3.Normalize( targetPos - transform.position ) * usedAcceleration );
		
		// Clamp velocity so it doesn't go too high
		myRigidbody.velocity = Vector3.ClampMagnitude( myRigidbody.velocity, maxSpeed );
	}
}
