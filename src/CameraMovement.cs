using System;
using UnityEngine;

/// <summary>
/// The level camera. While the camera is fixed to the player it follows the player hero, drawn
/// aside by the nearest focus point in reach and toward the line of a linear one; focus points
/// and SetBonusCamHeight raise it (a larger orthographic size), and blasts, rock impacts and
/// scripted shakes make it vibrate.
/// </summary>
[Serializable]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("Hero/Camera movement")]
public class CameraMovement : MonoBehaviour {
	[DoNotSerialize] public float followSpeed = 5;
	[DoNotSerialize] public float heightSpeed = 2;
	/// <summary>
	/// A focus point's radii are given in percent of this height.
	/// </summary>
	[DoNotSerialize] public float maxCamAltitude = 15;
	/// <summary>
	/// A blast of strength 100 at the camera shakes it by this much; farther away it shakes less.
	/// </summary>
	[DoNotSerialize] public float vibrationAmplitude = 0.5f;
	[DoNotSerialize] public float vibrationDuration = 0.5f;
	[DoNotSerialize] public float vibrationDistance = 30;

	[NonSerialized] static CameraMovement current;
	float baseHeight;
	float bonusHeight, bonusFrom, bonusTo, bonusStart, bonusDuration;
	float shakeStrength, shakeUntil, shakeLength;
	Vector3 shake;
	bool shakeFading;
	Camera myCamera;

	public virtual void Awake() {
		current = this;
		myCamera = camera;
		baseHeight = myCamera.orthographicSize;
	}

	public virtual void OnDestroy() {
		if (current == this) current = null;
	}

	public virtual void LateUpdate() {
		float dt = Time.deltaTime;
		Transform player = HeroController.playerHero;
		Vector3 pos = transform.position - shake;
		float focusHeight = 0;
		if (player != null && GlobalUpdater.CameraFixed()) {
			Vector3 target = player.position + Drag(player, ref focusHeight);
			pos = Vector3.Lerp(pos, new Vector3(target.x, target.y, pos.z), followSpeed * dt);
		}
		float t = bonusDuration > 0 ? (Time.time - bonusStart) / bonusDuration : 1;
		bonusHeight = Mathf.Lerp(bonusFrom, bonusTo, t);
		myCamera.orthographicSize = Mathf.Lerp(myCamera.orthographicSize, baseHeight + bonusHeight + focusHeight, heightSpeed * dt);
		shake = Shake();
		transform.position = pos + shake;
	}

	/// <summary>
	/// How far the focus points draw the camera from the player, and the height they add.
	/// </summary>
	Vector3 Drag(Transform player, ref float height) {
		Vector3 offset = Vector3.zero;
		Focuspoint nearest = null;
		float nearestSq = float.PositiveInfinity;
		foreach (Focuspoint f in GlobalUpdater.focuspoints) {
			float distSq = f.DragDistFromTargetSq(player);
			if (distSq < nearestSq) { nearestSq = distSq; nearest = f; }
			float zoomRadius = f.zoomRadius * maxCamAltitude / 100;
			float inner = zoomRadius * f.zoomStrength / 100;
			float dist = Vector3.Distance(player.position, f.transform.position);
			if (dist < zoomRadius)
				height = Mathf.Max(height, f.bonusCamHeight * Mathf.Clamp01((zoomRadius - dist) / Mathf.Max(zoomRadius - inner, 0.001f)));
		}
		if (nearest != null)
			offset = (nearest.transform.position - player.position) * nearest.dragStrength / 100
				* (1 - Mathf.Sqrt(nearestSq) / Mathf.Max(nearest.dragRadius, 0.001f));
		foreach (Focuspoint_Linear f in GlobalUpdater.linearFocuspoints) {
			float along = f.DistFromTarget(player);
			if (float.IsPositiveInfinity(along) || along > f.GetSizeX()) continue;
			Vector3 diff = player.position - f.transform.position;
			float across = f.transform.right.x * diff.y - f.transform.right.y * diff.x;
			Vector3 toLine = new Vector3(f.transform.right.y, -f.transform.right.x, 0) * across;
			offset += toLine * f.dragStrength / 100 * Mathf.Clamp01(f.GetStrengthVertical(player));
		}
		return offset;
	}

	Vector3 Shake() {
		if (Time.time >= shakeUntil) return Vector3.zero;
		float strength = shakeFading ? shakeStrength * (shakeUntil - Time.time) / shakeLength : shakeStrength;
		return (Vector3)(UnityEngine.Random.insideUnitCircle * strength);
	}

	void StartShake(float strength, float duration, bool fading) {
		if (Time.time < shakeUntil && strength < shakeStrength) return;
		shakeStrength = strength;
		shakeLength = Mathf.Max(duration, 0.001f);
		shakeUntil = Time.time + duration;
		shakeFading = fading;
	}

	/// <summary>
	/// Raises the camera by <paramref name="height"/> over <paramref name="duration"/> seconds.
	/// </summary>
	public static void SetBonusCamHeight(float height, float duration) {
		if (current == null) return;
		current.bonusFrom = current.bonusHeight;
		current.bonusTo = height;
		current.bonusStart = Time.time;
		current.bonusDuration = duration;
	}

	/// <summary>
	/// A scripted shake of the given strength for the given time; fading ones die down.
	/// </summary>
	public static void Vibrate(float strength, float duration, bool fading) {
		if (current == null) return;
		current.StartShake(strength * current.vibrationAmplitude, duration, fading);
	}

	/// <summary>
	/// A blast at <paramref name="position"/>: strength 100 at the camera gives the full
	/// amplitude, less with distance, none beyond vibrationDistance.
	/// </summary>
	public static void Vibrate(Vector3 position, float strength) {
		if (current == null) return;
		Vector3 diff = position - current.transform.position;
		diff.z = 0;
		float falloff = 1 - diff.magnitude / current.vibrationDistance;
		if (falloff <= 0) return;
		current.StartShake(strength / 100 * current.vibrationAmplitude * falloff, current.vibrationDuration, true);
	}

	public static void RockImpactNearby(Transform rock, float intensity) {
		Vibrate(rock.position, 100 * Mathf.Clamp01(intensity));
	}
}
