/*
 * Tags the object Web and registers its transform with GlobalUpdater while enabled, then untags
 * and unregisters it when disabled.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Web")]
public class Web : MonoBehaviour
{
	public Web ()
	{
	}

	public virtual void Start ()
	{
		if(enabled) OnEnable();
	}

	public virtual void OnDisable ()
	{
		tag = "Untagged";
		GlobalUpdater.UnregisterWeb(transform);
	}

	public virtual void OnEnable ()
	{
		tag = "Web";
		GlobalUpdater.RegisterWeb(transform);
	}
}
