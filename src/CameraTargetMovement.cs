using System;
using UnityEngine;

/// <summary>
/// Moves this object (the menu camera) smoothly toward <c>player</c> in x and y, keeping its
/// own depth; the menu moves <c>player</c> to the screen it shows.
/// </summary>
[Serializable]
[AddComponentMenu("Hero/Camera target movement")]
public class CameraTargetMovement : MonoBehaviour {
	[DoNotSerialize] public Transform player;
	[DoNotSerialize] public float speed = 5;

	public virtual void LateUpdate() {
		if (player == null) return;
		Vector3 target = new Vector3(player.position.x, player.position.y, transform.position.z);
		transform.position = Vector3.Lerp(transform.position, target, speed * Time.deltaTime);
	}
}
