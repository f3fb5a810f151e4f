using UnityEngine;

[AddComponentMenu("Hero/Custom object generator")]
public class CustomObjectGenerator : MonoBehaviour {
	/// <summary>
	/// Color of generated particles.
	/// </summary>
	[DoNotSerialize] public Color particlesColor = new Color(1,1,1,1);
	
	/// <summary>
	/// Determines whether the generator will try to colorize the particles or not. Use light particles like spheres of few renderers :)
	/// </summary>
	[DoNotSerialize] public bool changeObjectColor = true;
	
	/// <summary>
	/// How many objects will be generated per second. In case "perSurfaceUnit" is true, this value determines objects per surface unit.
	/// </summary>
	[DoNotSerialize] public float objectsPerSecond = 1;
	
	/// <summary>
	/// If true, "objectsPerSecond" parameter means objects generated per surface unit.
	/// </summary>
	[DoNotSerialize] public bool perSurfaceUnit;
	
	/// <summary>
	/// Generator's size. Used to determine surface, in case "perSurfaceUnit" is true.
	/// </summary>
	[DoNotSerialize] public float generatorSize = 1;
	
	/// <summary>
	/// Generator's shape - relevant to determine surface, in case "perSurfaceUnit" is true.
	/// </summary>
	[DoNotSerialize] public GeneratorShape shape = GeneratorShape.circle;
	
	/// <summary>
	/// Objects that will be generated.
	/// </summary>
	[DoNotSerialize] public GameObject[] objects;

	
	/// <summary>
	/// Duration (in seconds) for particle generating; 0 = infinitive.
	/// </summary>
	[DoNotSerialize] public float duration;
	
	/// <summary>
	/// Number of objects that will be spawned during one run of the script; value of 0 means that the number is dynamically calculated by generatorLifetime * objectsPerSecond
	/// </summary>
	[DoNotSerialize] public float numObjectsToGenerate;
	
	/// <summary>
	/// If true, objects will be updated even if they are not visible.
	/// </summary>
	[DoNotSerialize] public bool updateAtAnyCost;
	
	//Runtime data
	[SerializeThis]
	float lifetime;
	/// <summary>
	/// Counters kept between saves so a generator that is restored continues its run instead of
	/// starting again.
	/// </summary>
	[SerializeThis]
	int numObjectsAlreadyGenerated;
	[SerializeThis]
	float numObjectsToGenerateNow;
	
	float surface = 1;
	
	/// <summary>
	/// Determine the surface, if we are using surface relative objects per second parameter
	/// </summary>
	public virtual void Awake()
	{
		switch (shape)
		{
			case GeneratorShape.circle:
				// Area of a circle whose diameter is generatorSize, e.g. a size of 2 gives pi.
				// Other shapes keep a surface of 1.
				surface = Mathf.PI * (generatorSize * generatorSize) / 4;
				break;
			default:
				break;
		}
	}
	
	public virtual void Update()
	{
		//First of all, check if the generator is visible (if not - don't bother!)
		if (Camera.main != null && (updateAtAnyCost || (Camera.main.WorldToViewportPoint(transform.position).x >=-0.2f && Camera.main.WorldToViewportPoint(transform.position).x <= 1.2f && Camera.main.WorldToViewportPoint(transform.position).y >=-0.2f && Camera.main.WorldToViewportPoint(transform.position).y <= 1.2f)))
		{
			// Lifetime and the spawn budget only advance while the generator is near the view, so
			// time off-screen does not count towards duration.
			lifetime += Time.deltaTime;
			
			if (perSurfaceUnit)
				numObjectsToGenerateNow += Time.deltaTime * objectsPerSecond * surface;
			else
				numObjectsToGenerateNow += Time.deltaTime * objectsPerSecond;
			// Fractional amounts build up across frames, e.g. 0.5 per second spawns once every two
			// seconds. Spawning needs more than 1, so an exact 1 waits until the next frame.
			while (numObjectsToGenerateNow > 1)
			{
				numObjectsToGenerateNow -= 1;
				// An empty objects array spawns nothing but still counts toward
				// numObjectsToGenerate.
				if (objects.Length > 0)
					GenerateObject(Random.Range(0, objects.Length));
				numObjectsAlreadyGenerated++;
				
				if (numObjectsToGenerate > 0 && numObjectsAlreadyGenerated >= numObjectsToGenerate)
				{//destroy yourself
					Destroy(gameObject);
					return;
				}
			}
			
			if (duration > 0 && lifetime >= duration)
			{//destroy yourself
				Destroy(gameObject);
			}
		}
	}
	
	/// <summary>
	/// Generates the object. id determines the appropriate object from the array of objects user provided.
	/// </summary>
	public virtual void GenerateObject(int id)
	{
		Vector3 pos = new Vector3();
		switch (shape)
		{
			case GeneratorShape.circle:
				// Random point inside a circle of radius generatorSize/2, in the XY plane,
				// consistent with the circle area used in Awake.
				pos = transform.position + (Vector3)(Random.insideUnitCircle * generatorSize/2);
				break;
			default:
				break;
		}
		GameObject go = (GameObject)Instantiate(objects[id],pos, transform.rotation);
		// Setting material.color makes an instance of the material for each spawned object.
		if (changeObjectColor && go.renderer != null)
			go.renderer.material.color = particlesColor;
		
		BasicParticle bp = go.GetComponent(typeof(BasicParticle)) as BasicParticle;
		if (bp != null)
		{ bp.SetUpdateAtAnyCost(updateAtAnyCost); }
	}
	
	public virtual void SetColor(Color col)
	{
		particlesColor = col;
	}
}
