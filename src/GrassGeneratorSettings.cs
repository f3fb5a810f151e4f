/*
 * Editor component whose gizmos show the local generating radius. The plain sphere is drawn only
 * when local generating is on and GrassGeneratorsActualGS refers back to this same component. When
 * the object is selected, a red sphere at the radius is framed by two white ones.
 */
using System;
using UnityEngine;

[Serializable]
public class GrassGeneratorSettings : MonoBehaviour
{
	[HideInInspector]
	public C_PrefabInGrassGenerator[] prefabs;

	[HideInInspector]
	public float density = 1f;

	[HideInInspector]
	public bool localGenerating;

	public float localGeneratingRadius = 15f;

	[HideInInspector]
	public GrassGeneratorSettings GrassGeneratorsActualGS;

	public virtual void OnDrawGizmos()
	{
		if (localGenerating && GrassGeneratorsActualGS == this)
		{
			Gizmos.DrawWireSphere(transform.position, localGeneratingRadius);
		}
	}

	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		// With the default radius of 15, the white guide spheres sit at 14.25 and 15.75.
		Gizmos.DrawWireSphere(transform.position, localGeneratingRadius * 0.95f);
		Gizmos.DrawWireSphere(transform.position, localGeneratingRadius * 1.05f);
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, localGeneratingRadius);
	}

	public virtual void Main()
	{
	}
}
