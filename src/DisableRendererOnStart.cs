/*
 * Hides this object and all its child objects at startup by switching off every Renderer they
 * have; the objects and their other components stay active.
 */
using System;

using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Disable renderer on start")]
public class DisableRendererOnStart : MonoBehaviour {
	public virtual void Start() {
		var children = GetComponentsInChildren<Renderer>();
		for (int i = 0, len = children.Length; i < len; i++)
			children[i].enabled = false;
	}
}
