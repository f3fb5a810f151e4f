/*
 * While anything tagged Follower or Antifollower stays in contact, calls Bite on its
 * FollowerController every physics step, passing this object's transform. The component removes
 * itself at Start if its object has no HealthController.
 */
using System;
using UnityEngine;


[AddComponentMenu("Hero/On collision stay biting")]
[Serializable]
public class OnCollisionStayBiting : MonoBehaviour
{
	private HealthController healthController;

	public virtual void Start()
	{
		healthController = (HealthController)GetComponent(typeof(HealthController));

		if (healthController == null)
		{
			Destroy(this);
		}
	}

	public virtual void OnCollisionStay(Collision collision)
	{
		// This local holds the other object's transform; this.transform is the biter passed to
		// Bite.
		Transform transform = collision.transform;

		if (transform.tag == "Follower" || transform.tag == "Antifollower")
		{
			((FollowerController)transform.GetComponent(typeof(FollowerController))).Bite(this.transform);
		}
	}

	public virtual void Main()
	{
	}
}
