/*
 * Serializable settings for a blast: prefab, optional restore visual and sound, radius, strength,
 * delay, enabled flag, hidden last-performed time.
 */
using UnityEngine;

[System.Serializable]
public class C_BlastProperties {
	public GameObject prefab;
	public GameObject restoredVisual = null;
	public AudioClip restoredSound = null;
	public float radius = 15.0f;
	public float strength = 20.0f;
	public float delay = 1.0f;
	public bool enabled = true;
	[HideInInspector]
	public float lastTimePerformed;
}
