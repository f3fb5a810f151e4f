/*
 * Assigns headMat to this object's renderer and finMat to its first child's renderer, skipping the
 * child when there is none.
 */
using UnityEngine;

[AddComponentMenu("Hero/Follower model updater")]
public class FollowerModelUpdater : MonoBehaviour {
	public virtual void UpdateMaterial (Material headMat, Material finMat) {
		renderer.sharedMaterial = headMat;
		if (transform.childCount > 0)
			transform.GetChild(0).renderer.sharedMaterial = finMat;
	}
}
