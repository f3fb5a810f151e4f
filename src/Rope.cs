/*
 * Builds a rope of jointed segments from this object's position to endPoint and draws it with a
 * CustomLineRenderer. Start makes a "Segments" child, and BuildRope asks RopeBuilder for the
 * segment transforms. BuildRope then sets each segment's layer, gravity, mass and colliders, fixes
 * how the first segment may move, and joins the ends to any attached bodies. The renderer is then
 * sized to the segment count, and Update copies segment local positions into it every frame. A
 * rope with an end body drops its RopeDeactivator and any LineRenderer; otherwise the deactivator
 * receives the segments and the rope's geometry.
 */
using System;
using UnityEngine;

[AddComponentMenu("Hero/Tentacle")]
[RequireComponent (typeof(CustomLineRenderer))]
[RequireComponent (typeof(RopeBuilder))]
[Serializable]
public class Rope : MonoBehaviour
{
	[DoNotSerialize]
	public float startWidth = 1.0f;
	[DoNotSerialize]
	public float endWidth;
	[DoNotSerialize]
	public Transform endPoint;
	[DoNotSerialize]
	public bool rotaryOrigin = false;
	[DoNotSerialize]
	public bool collisionsEnabled = false;
	[DoNotSerialize]
	public bool gravityEnabled = true;
	[DoNotSerialize]
	public Rigidbody attachedRigidbody_start;
	[DoNotSerialize]
	public Rigidbody attachedRigidbody;
	
	/// <summary>
	/// Index 0 is the start segment; the last index is the one joined to attachedRigidbody.
	/// </summary>
	private Transform[] positions;
	private CustomLineRenderer customLineRenderer;
	/// <summary>
	/// Update loops over this count, so it must match positions and the renderer's vertex count set
	/// in Start.
	/// </summary>
	private int numPoints;

	public virtual void  Start ()
	{
		// create rope segment names. They are all children of a default gameobject.
		GameObject segmentGO = new GameObject("Segments");
		// The container copies this object's position, rotation and scale before parenting, so
		// segments built under it line up with the rope.
		segmentGO.transform.position = transform.position;
		segmentGO.transform.rotation = transform.rotation;
		segmentGO.transform.localScale = transform.localScale;
		segmentGO.transform.parent = transform;
		
		//Init the joints positions
		positions = BuildRope( segmentGO.transform );

		//gets the information about how many joints we have
		numPoints = positions.Length;

		//gets the line renderer component
		customLineRenderer = (CustomLineRenderer) GetComponent(typeof(CustomLineRenderer));
		//gets the number of linerenderer we need
		customLineRenderer.SetVertexCount(numPoints);

		// The renderer works in local space, which is why Update feeds it localPosition values.
		customLineRenderer.useWorldSpace = false;
		customLineRenderer.SetWidth( startWidth, endWidth);
		customLineRenderer.SetZPos (0.05f);

		//deactivate the attach point GameObject
		endPoint.gameObject.active = false;

		//updates the line
		Update ();
		customLineRenderer.UpdateMesh();

		
		//check if the rope is busy
		if(attachedRigidbody != null)
		{
			//a busy rope needs neither the deactivator nor a line renderer
			if(GetComponent(typeof(RopeDeactivator)) != null)
				Destroy(GetComponent(typeof(RopeDeactivator)));
			if(GetComponent(typeof(LineRenderer)) != null)
				Destroy(GetComponent(typeof(LineRenderer)));
		}
		else
		{
			//otherwise the deactivator gets the rope
			RopeDeactivator ropeDeactivator = (RopeDeactivator) gameObject.GetComponent(typeof(RopeDeactivator));
			// The last argument is the offset from the rope's origin to its attach point, for
			// example (0,-5,0) for an endPoint five units below.
			ropeDeactivator.Init
				(
					segmentGO,								//Rope's segments
					positions,								//an array of joints
					GetComponent<RopeBuilder>().segmentSize,	//size of a single rope segment
					endPoint.position - transform.position,	//distance between its destroyer and attach point
					false								//Is it a child of anything (not only parent transform)?
					);
		}
	}

	public virtual Transform[] BuildRope ( Transform segmentsParent )
	{	
		//Apply our own rope-specific configuration
		
		///builds new, curved ropes based on two GameObjects.
		Vector3 ropeStart = transform.position; 			//the starting point of the rope
		int i;
		
		Transform[] positions = GetComponent<RopeBuilder>().BuildRope( ropeStart, endPoint, false, segmentsParent);
		
		//Configure the ropes lines...
		for(i = 0 ; i < positions.Length ; i++)
		{
			// Segments share the rope's layer so they collide and render like the rope itself.
			positions[i].gameObject.layer = gameObject.layer;
			if(positions[i].rigidbody != null)
			{
				//we figure that the rope should apply gravity based on our selective setting.
				positions[i].rigidbody.useGravity = gravityEnabled;

				//...Especially if it's not attached
				if(attachedRigidbody_start == null && attachedRigidbody == null)
					positions[i].rigidbody.mass = 1.5f;
			}
		}
		// With collisions off, every segment collider is destroyed, leaving the segments joined
		// only by their joints.
		if(!collisionsEnabled)
		{
			//Disable collisions if it wasn't our choice

			for(i = 0; i < positions.Length; i++)
			{
				Transform samplePosition = positions[i];
				if(samplePosition.collider != null)
					Destroy(samplePosition.collider);
			}
		}
		
		//...Also the ropes start
		if(rotaryOrigin && attachedRigidbody_start == null)
		{
			//the first segment of the rope is not kinematic
			positions[0].rigidbody.isKinematic = false;
			
			//BUT we are locking its position and letting it rotate only around Z
			positions[0].rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		}
		//and its end
		CharacterJoint characterJoint = null;
		// When a rub sound controller is present, each attached body gets an informer set with the
		// squared sensitivity threshold, so a threshold of 2 is passed as 4.
		Rope_rubSoundController r = (Rope_rubSoundController) GetComponent(typeof(Rope_rubSoundController));
		if(attachedRigidbody_start != null)
		{
			//The same thing we did with rotaryOrigin, if attachedStartRigidbody wasnt null
			positions[0].rigidbody.isKinematic = false;
			// Unlike the rotary origin, the start segment can move in the XY plane and is held
			// only by the joint to attachedRigidbody_start.
			positions[0].rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;

			//there is some more like adding a joint, which we are going to apply right below
			characterJoint = (CharacterJoint) positions[0].gameObject.AddComponent(typeof(CharacterJoint));
			characterJoint.anchor = new Vector3(0, 1, 0);
			characterJoint.axis = new Vector3(1,0,0);
			characterJoint.swingAxis = new Vector3(0,0,1);
			// SoftJointLimit is a struct, so each limit is copied, changed and assigned back.
			// Twist and swing2 are locked at 0, leaving swing1 bending of up to degreeOfFreedom.
			SoftJointLimit jointLimit = characterJoint.lowTwistLimit;
			jointLimit.limit = 0;
			characterJoint.lowTwistLimit = jointLimit;
			
			jointLimit = characterJoint.highTwistLimit;
			jointLimit.limit = 0;
			characterJoint.highTwistLimit = jointLimit;
			
			jointLimit = characterJoint.swing1Limit;
			jointLimit.limit = GetComponent<RopeBuilder>().degreeOfFreedom;
			characterJoint.swing1Limit = jointLimit;
			
			jointLimit = characterJoint.swing2Limit;
			jointLimit.limit = 0;
			characterJoint.swing2Limit = jointLimit;

			//that we will attach to attachedStartRigidbody		
			characterJoint.connectedBody = attachedRigidbody_start;

			if(r != null)
				((Rope_rubSoundInformer)attachedRigidbody_start.gameObject.AddComponent(typeof(Rope_rubSoundInformer))).Set(r, r.sensitivityTreshold * r.sensitivityTreshold);
				}

		if(attachedRigidbody != null)
		{
			//the same goes with the end of the rope, if attachedRigidbody isnt null
			characterJoint = (CharacterJoint) attachedRigidbody.gameObject.AddComponent(typeof(CharacterJoint));
			characterJoint.anchor = new Vector3(0, 1, 0);
			characterJoint.axis = new Vector3(1,0,0);
			characterJoint.swingAxis = new Vector3(0,0,1);
			SoftJointLimit jointLimit = characterJoint.lowTwistLimit;
			jointLimit.limit = 0;
			characterJoint.lowTwistLimit = jointLimit;
			jointLimit = characterJoint.highTwistLimit;
			jointLimit.limit = 0;
			characterJoint.highTwistLimit = jointLimit;
			
			jointLimit = characterJoint.swing1Limit;
			jointLimit.limit = GetComponent<RopeBuilder>().degreeOfFreedom;
			characterJoint.swing1Limit = jointLimit;
			
			jointLimit = characterJoint.swing2Limit;
			jointLimit.limit = 0;
			characterJoint.swing2Limit = jointLimit;
			
			characterJoint.connectedBody = positions[positions.Length - 1].rigidbody;
			// Parenting the body to the last segment makes it follow that segment's transform as
			// well as its joint.
			attachedRigidbody.transform.parent = positions[positions.Length - 1];

			if(r != null)
				((Rope_rubSoundInformer)attachedRigidbody.gameObject.AddComponent(typeof(Rope_rubSoundInformer))).Set(r, r.sensitivityTreshold * r.sensitivityTreshold);
		}

		return positions; //return the array
	}

	public virtual void  Update ()
	{
		//Updates current line 
		for(int i = 0; i < numPoints; i++)
		{
			// Vertex i follows segment i in the rope's start-to-end order.
			customLineRenderer.SetPosition(i, this.positions[i].localPosition);
		}
		customLineRenderer.UpdateMesh();
	}

}
