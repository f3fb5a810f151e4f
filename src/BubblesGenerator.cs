/*
 * Spawns bubble prefabs at random points in a circle at a set rate, optionally scaled by the
 * circle's area. It can give each bubble a random lifetime and destroys itself after a set count.
 * Fractional spawns carry over between frames in a serialized accumulator.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

[Serializable]
[AddComponentMenu("Hero/Bubbles egnerator")]
public class BubblesGenerator : MonoBehaviour {
	[DoNotSerialize]
	public float objectsPerSecond = 1;
	[DoNotSerialize]
	public bool perSurfaceUnit;
	
	[DoNotSerialize]
	public float generatorSize = 1;
	[DoNotSerialize]
	public GeneratorShape shape = GeneratorShape.circle;

	[DoNotSerialize]
	public float bubbleLifetimeMin;
	[DoNotSerialize]
	public float bubbleLifetimeMax;

	[DoNotSerialize]
	public GameObject bubble;

	[DoNotSerialize]
	public float numObjectsToGenerate = 5;

	[SerializeThis]
	private int numObjectsAlreadyGenerated;
	[SerializeThis]
	private float numObjectsToGenerateNow = 0;

	private float surface = 1;

	public virtual void Start()
	{
		switch(shape)
		{
			case GeneratorShape.circle:
				// Area of a circle whose diameter is generatorSize: size 2 gives pi.
				surface = Mathf.PI * (generatorSize*generatorSize) / 4;
				break;
		}
		
		float lifetimeMin = bubbleLifetimeMin;
		// The two lifetime bounds are swapped if given in reverse order.
		bubbleLifetimeMin = Mathf.Min(lifetimeMin, bubbleLifetimeMax);
		bubbleLifetimeMax = Mathf.Max(lifetimeMin, bubbleLifetimeMax);
	}

	public virtual void Update()
	{
		if(perSurfaceUnit) numObjectsToGenerateNow += Time.deltaTime * objectsPerSecond * surface;
		else numObjectsToGenerateNow += Time.deltaTime * objectsPerSecond;
		// At 3 per second and 0.02 s frames the total grows 0.06 per frame; a bubble spawns only
		// once it passes 1.
		while(numObjectsToGenerateNow > 1)
		{
			numObjectsToGenerateNow -= 1;
			
			GenerateBubble();
			numObjectsAlreadyGenerated++;
			
			// A count of zero or less never ends generation.
			if(numObjectsToGenerate > 0 && numObjectsAlreadyGenerated >= numObjectsToGenerate)
			{
				Destroy(gameObject);
				break;
			}
		}
	}

	public virtual void GenerateBubble()
	{
		Vector3 bubblePos = new Vector3();
		switch(shape)
		{
			case GeneratorShape.circle:
				// Radius is half of generatorSize, in the XY plane only.
				bubblePos = transform.position + (Vector3)(Random.insideUnitCircle*generatorSize/2);     //XY only
				break; 
		}
		GameObject bb =(GameObject)Instantiate(bubble, bubblePos, transform.rotation);
		// A maximum lifetime of zero or less leaves bubbles without a timed destroy.
		if(bubbleLifetimeMax > 0)
		{
			bb.AddComponent(typeof(DelayedDestroy));
			DelayedDestroy dd = (DelayedDestroy)bb.GetComponent(typeof(DelayedDestroy));
			dd.delay = Random.Range(bubbleLifetimeMin, bubbleLifetimeMax);
		}
	}
}
