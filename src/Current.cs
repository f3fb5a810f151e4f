using System;
using UnityEngine;

/// <summary>
/// A water-current zone (a trigger): the CurrentHandler of each body inside is told of it and
/// pushes the body along this object's up axis by its intensity. With durationA above zero the
/// intensity swings from intensityA to intensityB and back, durationA seconds each way.
/// </summary>
[Serializable]
[AddComponentMenu("Hero/Current")]
public class Current : MonoBehaviour {
	[DoNotSerialize] public float intensityA = 20;
	[DoNotSerialize] public float intensityB;
	[DoNotSerialize] public float durationA;
	[DoNotSerialize] public bool testVisibility = true;
	[DoNotSerialize] public bool ignoreMass;
	[HideInInspector] public float intensity;

	public virtual void Awake() {
		intensity = intensityA;
	}

	public virtual void Update() {
		if (durationA > 0)
			intensity = Mathf.Lerp(intensityA, intensityB, (1 - Mathf.Cos(Mathf.PI * Time.time / durationA)) / 2);
	}

	public virtual void OnTriggerEnter(Collider other) {
		CurrentHandler handler = (CurrentHandler)other.GetComponent(typeof(CurrentHandler));
		if (handler != null)
			handler.RegisterCurrent(this);
	}

	public virtual void OnTriggerExit(Collider other) {
		CurrentHandler handler = (CurrentHandler)other.GetComponent(typeof(CurrentHandler));
		if (handler != null)
			handler.UnregisterCurrent(this);
	}
}
