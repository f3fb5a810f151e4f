/*
 * Defines a circular area that followers are bound to. On start it pins the object to z = 0 and
 * passes itself to every FollowerController under each non-null entry in followers, child objects
 * included. In the editor, it keeps rewriting its own scale so that its world size matches the
 * radius diameter despite any parent scaling.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Guard area")]
public class GuardArea : MonoBehaviour
{
	[DoNotSerialize]
	public float radius = 5f;

	[DoNotSerialize]
	public Vector2 idleMovementSpeedMultiplier = new Vector2(0.2f, 0.6f);

	[DoNotSerialize]
	public GameObject[] followers;

	public virtual void Start()
	{
		Vector3 position = transform.position;
		position.z = 0;
		transform.position = position;
		if (followers == null)
		{
			return;
		}
		int i = 0;
		int followerCount = followers.Length;
		while (i < followerCount)
		{
			// A null slot in followers is skipped rather than ending the loop.
			if (followers[i] == null)
			{
				i++;
				continue;
			}
			int j = 0;
			FollowerController[] controllers = followers[i].GetComponentsInChildren<FollowerController>();
			int controllerCount = controllers.Length;
			while (j < controllerCount)
			{
				if (controllers[j] == null)
				{
					j++;
					continue;
				}
				controllers[j].SetGuardArea(this);
				j++;
			}
			i++;
		}
	}

	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1f, 1f, 1f, 0.2f);
		Gizmos.DrawWireSphere(transform.position, radius);
	}

	public virtual void OnDrawGizmos()
	{
		Vector3 parentScale = ParentGlobalScale();
		Vector3 localScaleX = transform.localScale;
		// Dividing by the parent chain's scale makes the world size equal the diameter: radius 5
		// under a parent scaled 2 gives a local x of 5 and a world width of 10.
		localScaleX.x = radius * 2f / parentScale.x;
		transform.localScale = localScaleX;
		Vector3 localScaleY = transform.localScale;
		localScaleY.y = radius * 2f / parentScale.y;
		transform.localScale = localScaleY;
		Vector3 localScaleZ = transform.localScale;
		localScaleZ.z = radius * 2f / parentScale.z;
		transform.localScale = localScaleZ;
	}

	/// <summary>
	/// Multiplies local scales axis by axis from the direct parent up to the root, so an object
	/// with no parent gets (1, 1, 1).
	/// </summary>
	public virtual Vector3 ParentGlobalScale()
	{
		Vector3 scale = Vector3.one;
		for (Transform current = transform.parent; current != null; current = current.parent)
		{
			scale.x *= current.localScale.x;
			scale.y *= current.localScale.y;
			scale.z *= current.localScale.z;
		}
		return scale;
	}

	public virtual void Main()
	{
	}
}
