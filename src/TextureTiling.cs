/*
 * In play mode, sets the shared material's texture tiling once from the object's scale, then
 * removes itself.
 */
using System;
using UnityEngine;


[Serializable]
[ExecuteInEditMode]
public class TextureTiling : MonoBehaviour
{
	public float tilesPerUnit;

	public TextureTiling ()
	{
		tilesPerUnit = 2;
	}

	public virtual void Update ()
	{
		if(Application.isPlaying)
		{
			// A scale of (400, 200, 1) with 2 tiles per unit gives tiling (8, 4), and every object
			// sharing the material gets that tiling.
			renderer.sharedMaterial.mainTextureScale = transform.localScale * (tilesPerUnit/100f);
			Destroy(this);
		}
	}
}
