/*
 * Keeps static loading values, a level id starting at 2 and the last loading image, on an object
 * kept across scene loads.
 */
using System;
using UnityEngine;

[Serializable]
public class WhatToLoad : MonoBehaviour
{
	[NonSerialized]
	[DoNotSerialize]
	public static int lastLoadingImg;

	public WhatToLoad ()
	{
	}

	[NonSerialized]
	[DoNotSerialize]
	public static int levelId = 2;

	public virtual void Awake ()
	{
		DontDestroyOnLoad(gameObject);
	}
}
