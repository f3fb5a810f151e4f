/*
 * Spawns mud drops at a steady rate inside a circular area. It can cycle on and off, with a
 * particle warning shortly before each on phase. Update adds up fractional spawn counts, and
 * GenerateObject instantiates mudPrefab for each whole unit. It copies the C_MudDrop settings onto
 * the new drop's MudDrop and rigidbody, and links the drop with the previous one as neighbours.
 * Rocks inside the trigger pause spawning. An optional count limit or time limit destroys the
 * generator.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Per-drop settings that GenerateObject copies onto every spawned drop.
/// </summary>
[Serializable]
public class C_MudDrop
{
	[DoNotSerialize]
	public float mudDropDuration = 10f;

	[DoNotSerialize]
	public float mudDropMass = 20f;

	[DoNotSerialize]
	public float mudDropDrag = 0.65f;

	/// <summary>
	/// x bounds the launch speed along transform.right, y along transform.up; each is picked
	/// uniformly between the min and max vectors.
	/// </summary>
	[DoNotSerialize]
	public Vector2 minDropInitSpeed = new Vector2(-0.5f, 4f);

	[DoNotSerialize]
	public Vector2 maxDropInitSpeed = new Vector2(0.5f, 6f);

	[DoNotSerialize]
	public float minDropScale = 2f;

	[DoNotSerialize]
	public float maxDropScale = 3.5f;

	[DoNotSerialize]
	public bool useGravity = true;
}

[AddComponentMenu("Hero/Mud generator")]
[Serializable]
public class MudGenerator : MonoBehaviour
{
	[DoNotSerialize]
	public float objectsPerSecond = 1;

	[DoNotSerialize]
	public bool perSurfaceUnit;

	[DoNotSerialize]
	public float generatorSize = 1;

	[DoNotSerialize]
	public GeneratorShape shape = GeneratorShape.circle;

	[DoNotSerialize]
	public GameObject mudPrefab;

	/// <summary>
	/// Seconds of active spawning before self-destruction; 0 or less means no limit. Time counts
	/// only while the generator is on and free of rocks.
	/// </summary>
	[DoNotSerialize]
	public float duration;

	/// <summary>
	/// Total drops before self-destruction; 0 or less means unlimited.
	/// </summary>
	[DoNotSerialize]
	public float numObjectsToGenerate;

	[DoNotSerialize]
	public float updateDistFromScreenBorder = 0.2f;

	[DoNotSerialize]
	public C_MudDrop mudDrop;

	/// <summary>
	/// Lengths of the on and off phases. A durationOff of 0 disables cycling, so the generator
	/// stays on.
	/// </summary>
	[DoNotSerialize]
	public float durationOn = 1;

	[DoNotSerialize]
	public float durationOff;

	[DoNotSerialize]
	public float warningTime = 2;

	[DoNotSerialize]
	public ParticleSystem warningParticleSystem;

	/// <summary>
	/// Used only when durationOff is nonzero. The generator starts off with its timer advanced, so
	/// the first on phase begins after delay seconds.
	/// </summary>
	[DoNotSerialize]
	public float delay;

	private bool isOn = true;

	private float timer;

	[SerializeThis]
	private float lifetime;

	[SerializeThis]
	private int numObjectsAlreadyGenerated;

	[SerializeThis]
	private float numObjectsToGenerateNow;

	private float surface = 1f;

	private MudDrop prevDrop;

	private int numRocksInGenerator;

	public virtual void Start()
	{
		switch (shape)
		{
			case GeneratorShape.circle:
				// Area of a circle whose diameter is generatorSize; a size of 2 gives π, about
				// 3.14, matching the radius used in GenerateObject.
				surface = Mathf.PI * (generatorSize * generatorSize) / 4f;
				break;
		}

		if (delay != 0f && durationOff != 0f)
		{
			isOn = false;
			timer = durationOff - delay;
		}

		if (warningParticleSystem != null)
		{
			warningParticleSystem.enableEmission = false;
		}
	}

	public virtual void Update()
	{
		if (durationOff != 0f)
		{
			timer += Time.deltaTime;

			// The timer is compared with the current phase's length. Resetting it to 0 discards
			// any overshoot.
			if (timer > ((!isOn) ? durationOff : durationOn))
			{
				isOn = !isOn;
				timer = 0f;
			}

			// The warning emits during the last warningTime seconds of an off phase; with off 5
			// and warning 2, it starts at timer 3.
			if (!isOn && durationOff - timer < warningTime && warningParticleSystem != null)
			{
				warningParticleSystem.enableEmission = true;
			}
			else if (warningParticleSystem != null)
			{
				warningParticleSystem.enableEmission = false;
			}
		}

		// Rocks block spawning and also freeze lifetime.
		if (!isOn || numRocksInGenerator > 0)
		{
			return;
		}

		lifetime += Time.deltaTime;

		if (perSurfaceUnit)
		{
			// perSurfaceUnit turns the rate into a density; rate 1 on surface π gives about 3.14
			// drops per second.
			numObjectsToGenerateNow += Time.deltaTime * objectsPerSecond * surface;
		}
		else
		{
			numObjectsToGenerateNow += Time.deltaTime * objectsPerSecond;
		}

		// Each whole unit spawns one drop and the remainder carries over to later frames. Because
		// the test is strict, an exact 1.0 waits for the next frame.
		while (numObjectsToGenerateNow > 1f)
		{
			numObjectsToGenerateNow -= 1f;
			GenerateObject();
			numObjectsAlreadyGenerated++;

			if (numObjectsToGenerate > 0f && numObjectsAlreadyGenerated >= numObjectsToGenerate)
			{
				// Destroy takes effect only after the frame, so the return is what stops the loop
				// from spawning more.
				Destroy(gameObject);
				return;
			}
		}

		if (duration > 0f && lifetime >= duration)
		{
			Destroy(gameObject);
		}
	}

	public virtual void GenerateObject()
	{
		Vector3 position = new Vector3();
		switch (shape)
		{
			case GeneratorShape.circle:
				// A uniform random point in a disc of radius generatorSize/2 around the generator,
				// offset in world x and y only.
				position = transform.position + (Vector3)Random.insideUnitCircle * generatorSize / 2f;
				break;
		}

		GameObject dropObject = (GameObject)Instantiate(mudPrefab, position, transform.rotation);
		// The prefab is expected to carry a MudDrop and a Rigidbody.
		MudDrop mudDrop = (MudDrop)dropObject.GetComponent(typeof(MudDrop));
		mudDrop.SetDuration(this.mudDrop.mudDropDuration);
		mudDrop.SetScaleKoef(Random.Range(this.mudDrop.minDropScale, this.mudDrop.maxDropScale));
		dropObject.rigidbody.useGravity = this.mudDrop.useGravity;
		dropObject.rigidbody.mass = this.mudDrop.mudDropMass;
		dropObject.rigidbody.drag = this.mudDrop.mudDropDrag;
		dropObject.rigidbody.velocity = transform.right * Random.Range(this.mudDrop.minDropInitSpeed.x, this.mudDrop.maxDropInitSpeed.x) + transform.up * Random.Range(this.mudDrop.minDropInitSpeed.y, this.mudDrop.maxDropInitSpeed.y);

		// Links each new drop with the previous one in both directions, which builds the chain
		// MudDrop.FixedUpdate pulls along. prevDrop compares equal to null once that drop is
		// destroyed.
		if (prevDrop != null)
		{
			mudDrop.SetNeighboringDrop(prevDrop.transform);
			prevDrop.SetNeighboringDrop(dropObject.transform);
		}

		prevDrop = mudDrop;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Rock")
		{
			// A counter rather than a flag, so every overlapping rock has to leave before spawning
			// resumes.
			numRocksInGenerator++;
		}
	}

	public virtual void OnTriggerExit(Collider other)
	{
		if (other.tag == "Rock")
		{
			numRocksInGenerator--;
		}
	}

	public virtual void Main()
	{
	}
}
