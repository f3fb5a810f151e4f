using System;
using UnityEngine;

[Serializable]
public class FPSLimitter : MonoBehaviour {
	public virtual void Start() {
		// Caps the frame rate at 30 when the component starts.
		Application.targetFrameRate = 30;
	}
	
	/// <summary>
	/// Sets the cap again after each level load.
	/// </summary>
	public virtual void OnLevelWasLoaded() {
		Application.targetFrameRate = 30;
	}
}
