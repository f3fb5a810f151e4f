/*
 * Makes a rigidbody drift around its starting point. Each frame it pushes the body toward a target
 * that moves along a periodic curve around that point.
 */
using System;
using UnityEngine;


[AddComponentMenu("Hero/On spot movement")]
[Serializable]
[RequireComponent(typeof(Rigidbody))]
public class OnSpotMovement : MonoBehaviour
{
	[DoNotSerialize]
	public float floatingRadiusX = 1.0f;

	[DoNotSerialize]
	public float floatingRadiusY = 1.0f;

	[DoNotSerialize]
	public float floatingSpeed = 1.0f;

	private Vector3 targetPos;

	public virtual void Start()
	{
		targetPos = transform.position;
	}

	public virtual void Update()
	{
		if (floatingRadiusX != 0f || floatingRadiusY != 0f)
		{
			Vector3 vector = targetPos;

			if (floatingRadiusX != 0f)
			{
				// Dividing by 1.325 gives x a different period from y, so the target traces a
				// Lissajous path rather than a circle.
				vector.x += Mathf.Cos(floatingSpeed / floatingRadiusX * Time.time / 1.325f) * floatingRadiusX;
			}

			if (floatingRadiusY != 0f)
			{
				vector.y += Mathf.Sin(floatingSpeed / floatingRadiusY * Time.time) * floatingRadiusY;
			}

			// The direction is normalized, so the force always has magnitude floatingSpeed
			// whatever the distance.
			rigidbody.AddForce(Vector3.Normalize(vector - transform.position) * floatingSpeed);
		}
	}

	public virtual void Main()
	{
	}
}
