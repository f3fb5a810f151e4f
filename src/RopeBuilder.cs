/*
 * Builds a physics rope as a chain of new rigidbody GameObjects spaced segmentSize apart from
 * startPoint toward endPointT. Each segment after the first is joined to the one before it by a
 * CharacterJoint, so the segments must be created in order. The first segment is always kinematic,
 * and the last is kinematic when lastSegmentStatic is set. Afterwards the end marker is destroyed,
 * and the segments are passed to a Rope_rubSoundController if one is present.
 */
using System;
using UnityEngine;

[AddComponentMenu("Hero/Rope buider")]
[RequireComponent(typeof(CustomLineRenderer))]
[System.Serializable]
public class RopeBuilder : MonoBehaviour
{
	public float segmentSize = 1;
	public float segmentMass = 1;
	public float segmentDrag;
	public float degreeOfFreedom;
	
	// draws rope from startPoint to endPointT within needed number of segments segmentSize long
	// returns array of rope segments starting at startpoint segment
	public Transform[] BuildRope( Vector3 startPoint, Transform endPointT, bool lastSegmentStatic, Transform parentTransform )
	{
		Vector3 endPoint = endPointT.position;
		// Adds 1.5 segment lengths and then truncates: a length of 4 with segmentSize 1 gives
		// (4+1.5)/1 = 5 segments, placed at 0 through 4 so the last lands on the end point.
		int numOfSegemnts = (int)((Vector3.Magnitude( endPoint-startPoint ) + segmentSize*1.5f)/(segmentSize));
		
		if( numOfSegemnts == 0 )
			return null;
		
		Transform[] segmentsT = new Transform[numOfSegemnts];
		GameObject segment = null;
		Rigidbody b = null;
		SphereCollider sc = null;
		CharacterJoint j = null;
		
		Vector3 offset = Vector3.Normalize( endPoint-startPoint )*segmentSize;
		
		for( int i=0; i<numOfSegemnts; i++ )
		{
			segment = new GameObject( "Segment_" + i );
			b = (Rigidbody)segment.AddComponent(typeof(Rigidbody));

			// Adds CurrentHandler at the quarter, half and three-quarter indices, and at the last
			// index when that end is free; with 8 segments these are 2, 4, 6 and 7.
			if( i==(numOfSegemnts>>1) || i==(numOfSegemnts>>2) || i==(numOfSegemnts*3/4) || (!lastSegmentStatic && i==(numOfSegemnts-1)) )
				segment.AddComponent(typeof(CurrentHandler));

			segment.transform.position = startPoint + offset*i;
			segment.transform.parent = parentTransform;
			segment.transform.localScale = Vector3.one * segmentSize;
			
			// static only for start & end points
			if (i == 0 || (lastSegmentStatic && i == numOfSegemnts-1)) {
				b.isKinematic = true;
				b.useGravity = false;
			} else {
				b.isKinematic = false;
				b.useGravity = true;
			}

			b.mass = segmentMass;
			b.drag = segmentDrag;

			// Keeps each segment in the XY plane, turning only around Z.
			b.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
			
			if (i > 0) {
				// collider needed for everyone except end point
				if (!lastSegmentStatic || i < numOfSegemnts-1) segment.AddComponent(typeof(SphereCollider));
				
				// add end of connector
				segment.AddComponent(typeof(CharacterJoint));
				
				j = (CharacterJoint)segment.GetComponent(typeof(CharacterJoint));
				
				// joint settings force
				j.anchor = new Vector3(0, 1, 0);
			    j.axis = new Vector3(1, 0, 0);
			    j.swingAxis = new Vector3(0, 0, 1);
				
				SoftJointLimit l = j.lowTwistLimit;
				l.limit = 0;
				j.lowTwistLimit = l;
				
				l = j.highTwistLimit;
				l.limit = 0;
				j.highTwistLimit = l;
				
				l = j.swing1Limit;
				l.limit = degreeOfFreedom;
				j.swing1Limit = l;
				
				// Needs segment i-1, which the previous loop pass has already stored.
				j.connectedBody = segmentsT[i-1].rigidbody;
			}

			segmentsT[i] = segment.transform;
		}

		// endPointT is destroyed after its position is read, so callers must not use it
		// afterwards.
		Destroy(endPointT.gameObject);
		
		// react if rubbed by hero
		Rope_rubSoundController rrsc = (Rope_rubSoundController)GetComponent(typeof(Rope_rubSoundController));
		if (rrsc != null)
			rrsc.Prepare(segmentsT);
		
		return segmentsT;
	}
}
