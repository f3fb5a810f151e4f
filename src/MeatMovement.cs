/*
 * Update picks a target each frame and FixedUpdate pushes the body toward it with a speed-limited
 * force. The target is a home point jittered by up to randomMoveRadius; when the hero comes within
 * scareDistFromPlayer, the home point jumps away from the hero. Idle sounds play on a countdown,
 * and the hero transform is static, shared by all instances.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Meat movement")]
public class MeatMovement : MonoBehaviour {
	[DoNotSerialize]
	public float acceleration = 25;
	[DoNotSerialize]
	public float maxSpeed = 13;
	[DoNotSerialize]
	public float scareDistFromPlayer = 5;
	float idleSoundTimer;
	[DoNotSerialize]
	public AudioClip[] idleSounds;
	[DoNotSerialize]
	public Vector2 idleSoundDelay = new Vector2(10, 25);
	float lastRandomDelay;
	static Transform player;
	static float randomMoveRadius = 4.0f;
	float scareDistFromPlayerSq;
	Vector3 defaultPos;
	public Vector3 targetPos;

	public void Start () {
		idleSoundTimer = UnityEngine.Random.Range(0, idleSoundDelay.y);
		GameObject hero = GameObject.FindWithTag("Hero");
		if (hero != null) {
			player = hero.transform;
		}
		// Squared once so that Update can compare squared distances.
		scareDistFromPlayerSq = scareDistFromPlayer * scareDistFromPlayer;
		defaultPos = transform.position;
	}

	public virtual void OnDeserialized () {
		defaultPos = transform.position;
	}

	public virtual void Update () {
		targetPos = defaultPos;
		idleSoundTimer -= Time.deltaTime;
		if ((player != null) && (Vector3.SqrMagnitude(transform.position - player.position) < scareDistFromPlayerSq)) {
			targetPos = transform.position + Vector3.Normalize(transform.position - player.position) * randomMoveRadius;
			defaultPos = targetPos;
			// While scared, a new sound can start once the previous clip has finished: with a 2 s
			// clip and a 15 s delay, the timer starts at 17 and a retrigger is allowed below 15.
			if (idleSoundTimer < lastRandomDelay) {
				PlayIdleSound();
			}
		}
		else if (idleSoundTimer < 0) {
			PlayIdleSound();
		}
		Vector2 randomOffset = UnityEngine.Random.insideUnitCircle;
		targetPos.x += randomOffset.x * randomMoveRadius;
		targetPos.y += randomOffset.y * randomMoveRadius;
	}

	public void FixedUpdate () {
		Vector3 targetvelocity = Vector3.Normalize(targetPos - transform.position) * acceleration;
		float velocityDiff = (1 - rigidbody.velocity.magnitude / maxSpeed);
		float velocityDot = Vector3.Dot(rigidbody.velocity, targetvelocity);
		Vector3 reducedAcceleration = targetvelocity * velocityDiff;
		// Vector3.Lerp clamps t, so a dot of 0 or less applies full force, and a dot of 1 or more
		// scales the force by 1 - speed/maxSpeed, which is zero at maxSpeed.
		Vector3 totalAcceleration = Vector3.Lerp(targetvelocity, reducedAcceleration, velocityDot);
		rigidbody.AddForce(totalAcceleration);
		if (rigidbody.velocity != Vector3.zero) {
			transform.up = Vector3.Lerp(transform.up, rigidbody.velocity, 0.1f);
		}
	}

	public virtual void PlayIdleSound () {
		AudioClip clip = idleSounds[UnityEngine.Random.Range(0, idleSounds.Length)];
		if (clip != null) {
			AudioSource.PlayClipAtPoint(clip, transform.position);
			lastRandomDelay = UnityEngine.Random.Range(idleSoundDelay.x, idleSoundDelay.y);
			idleSoundTimer = clip.length + lastRandomDelay;
		}
	}

	public virtual void Main () {
	}
}
