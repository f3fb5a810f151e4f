using UnityEngine;
using System.Runtime.CompilerServices;

// Indicates whether the specified configuration should run in edit mode.
// Use this attribute on a MonoBehaviour class definition to cause it to execute in edit mode as well as when the game is being played.
[System.Serializable]
[ExecuteInEditMode()]
[AddComponentMenu("Hero/Follower edit helper")]
public class Follower_editHelper : MonoBehaviour {

	// Start is called on the frame when a script is enabled just before
	// any of the Update methods is called the first time.
	/// <summary>
	/// Start this instance.
	/// </summary>
	public virtual void Start()
	{
			if (Application.isPlaying) 
					enabled = false;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public virtual void Update()
	{
		if (Application.isPlaying) 
					return;
		((LevelController) GetComponent(typeof(LevelController))).Init();
	}

} // Class: Follower_editHelper

// Adds a component to a GameObject contextual menu.
// This attribute is called on the class used for the component.
// The functionality will then be accessible through "GameObject.Components" menu in the editor.
[System.Serializable]
[AddComponentMenu("Hero/Followers generator")]
public class FollowersGenerator : MonoBehaviour {

	/// The number of objects to generate per second.
	[DoNotSerialize()]
	public float objectsPerSecond;

	/// Random delay instead of fixed objectsPerSecond (current random value will be applied until next random delay). 0: random disabled
	[DoNotSerialize()]
	public Vector2 randomDelayInSeconds;

	/// The size of the generation area in world units.
	[DoNotSerialize()]
	public float generatorSize;

	/// Generate objects only on perimeter, otherwise generation is inside the area.
	[DoNotSerialize()]
	public bool generateOnlyOnPerimeter;

	/// The shape of the generator.
	[DoNotSerialize()]
	public GeneratorShape shape;

	/// level of each generated follower
	[DoNotSerialize()]
	public int levelOfFollowers;

	/// when set to positive number, objects generated will have random level between levelOfFollowers and levelOfFollowersMax
	[DoNotSerialize()]
	public int levelOfFollowersMax;

	/// type of generated follower (eg. classic, antifollower...)
	[DoNotSerialize()]
	public FollowerType followerType;

	/// The prefab object to generate.
	[DoNotSerialize()]
	public GameObject followerPrefab;

	/// total limit on num objects generated (set to 0 on unlimited)
	[DoNotSerialize()]
	public float numFollowersToGenerate;

	/// limit on num objects generated at a time (set to 0 on unlimited)
	[DoNotSerialize()]
	public int maxFollowersAlive;

	/// determines, for which objects within the camera view the generator is enabled
	[DoNotSerialize()]
	public UpdateMode updateMode;

	/// Generate always, even if updateMode is set to onlyOnScreen.
	[DoNotSerialize()]
	public bool generateAsIfModeWasAlways;

	// style of generated follower
	[DoNotSerialize()]
	public PreferedBehavior preferedBehavior;

	/// waypoints of generated follower will start at the beginning if it makes an end (be careful if same waypoints are shared across multiple enemies)
	[DoNotSerialize()]
	public bool cycleWaypoints;

	/// collision detection between given collider list and the follower (eg. door limit for enemies but not for hero)
	[DoNotSerialize()]
	public Collider[] collidersToIgnore;

	/// if Waypoints not assigned, generated followers will move around assigned guard area
	[DoNotSerialize()]
	public GuardArea guardArea;

	/// The waypoints for generated followers.
	[DoNotSerialize()]
	public Waypoint[] waypoints;

	/// if present, limit on followers alive can apply to the whole set of generators of this kind present on the scene
	[DoNotSerialize()]
	public FollowersGeneratorManager generatorManager;

	[SerializeThis()]
	private int numFollowersAlreadyGenerated;

	private int numFollowersAlive;

	private float delayNow;

	public FollowersGenerator() {
		this.objectsPerSecond = 1;
		this.randomDelayInSeconds = Vector2.zero;
		this.generatorSize = 1;
		this.shape = GeneratorShape.circle;
		this.levelOfFollowers = 1;
		this.followerType = FollowerType.follower;
		this.updateMode = UpdateMode.onlyOnScreen;
		this.preferedBehavior = PreferedBehavior.standardBehavior;
		this.cycleWaypoints = true;
		// The constructor runs before Unity applies serialized field values, so this first delay
		// always uses the default rate of 1 per second, giving 1 second.
		this.delayNow = (objectsPerSecond <= 0
				? Random.Range(randomDelayInSeconds.x, randomDelayInSeconds.y)
				: 1 / objectsPerSecond);
	}

	/// Start this instance.
	public virtual void Start()
	{
		if (generatorManager != null) 
					generatorManager.RegisterGenerator(this);
	}

	public virtual void OnDeserialized()
	{
		// On load the generator is disabled only when a positive total limit has already been
		// reached. Otherwise it is re-enabled.
		if (!(numFollowersAlreadyGenerated < numFollowersToGenerate) && numFollowersToGenerate > 0) 
					enabled = false; else
			enabled = true;
	}

	/// Update this instance.
	public virtual void Update()
	{
		// This skips generation while a saved level is being restored, so no extra followers
		// appear during loading.
		if (LevelSerializer.IsDeserializing) 
					return;
		if (updateMode != UpdateMode.always && !generateAsIfModeWasAlways) {
			Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);
			// Viewport coordinates run from 0 to 1 on screen. doubleScreen widens the range by
			// 0.45 on each side, which covers about 1.9 times the screen width and height.
			bool visible = updateMode == UpdateMode.onlyOnScreen && pos.x >= 0 && pos.x <= 1 && pos.y >= 0 && pos.y <= 1
					|| updateMode == UpdateMode.doubleScreen && pos.x >= -0.45f && pos.x <= 1.45f && pos.y >= -0.45f &&
						pos.y <= 1.45f;

			// While the generator is off screen its countdown is frozen rather than reset.
			if (!visible) 
							return;
		}
		delayNow -= Time.deltaTime;
		// This is a loop rather than an if, so a frame longer than the delay can spawn several
		// followers. For example, at 10 per second a 0.35 s frame spawns 3 and leaves -0.05 s
		// carried over.
		while (delayNow <= 0) {
			// The delay is added rather than assigned, so leftover time carries into the next
			// interval and the average rate stays exact.
			float delay = (objectsPerSecond <= 0
					? Random.Range(randomDelayInSeconds.x, randomDelayInSeconds.y)
					: 1 / objectsPerSecond);
			delayNow += delay;
			if (followerPrefab != null) 
								GenerateObject();
			if (
					numFollowersToGenerate > 0 && !(numFollowersAlreadyGenerated < numFollowersToGenerate)
			) {
				enabled = false;
				break;
			}
			// A delay of zero (no rate and the random range left at zero) spawns once a frame
			// instead of looping forever.
			if (delay <= 0) {
				delayNow = 0;
				break;
			}
		}
	}

	/// Generates an object with random size, rotation, position and color.
	/// Objects are generated in the predefined area with values are within a range of the initialization.
	public virtual void GenerateObject()
	{
		// The manager may destroy a distant unseen follower to make room before it answers, so it
		// can permit generation even when the scene was full.
		if (generatorManager != null && !(generatorManager.CanGenerate(this))) 
				return;
		// A maxFollowersAlive of 0 or less means there is no per-generator cap on live followers.
		if (!(maxFollowersAlive > 0 && numFollowersAlive >= maxFollowersAlive)) {
			Vector3 spawnPosition = new Vector3();
			switch (shape) {
			case GeneratorShape.circle:
				if (generateOnlyOnPerimeter) {
					// Degrees are converted to radians. With the int overload of Random.Range this
					// picks only whole-degree angles from 0 to 359.
					var angle = Mathf.Deg2Rad * Random.Range(0, 360);
					Vector2 dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
					// The generatorSize is a diameter, so points sit at half of it from the
					// centre. Spawning only offsets x and y.
					spawnPosition = transform.position + (Vector3)(dir * generatorSize / 2);
				} else {
					spawnPosition = transform.position + (Vector3)(Random.insideUnitCircle * generatorSize / 2);
				}
				break;
			}
			GameObject follower = (GameObject)GameObject.Instantiate(followerPrefab, spawnPosition, transform.rotation);

			// Both counters go up before the components are configured. numFollowersAlive goes
			// down again only through FollowerDied.
			numFollowersAlreadyGenerated += 1;
			numFollowersAlive += 1;

			if (generatorManager != null) 
								generatorManager.RegisterFollower(follower.transform, followerType != default(FollowerType));


			// The death callback is wired only when something tracks live counts. The prefab must
			// carry the informer component.
			if (maxFollowersAlive > 0 || generatorManager != null)
				((FollowersGenerator_informer_destroy) follower.GetComponent(typeof(FollowersGenerator_informer_destroy)))
						.responsibleScript = this;

			{
				var controller = (FollowerController) follower.GetComponent(typeof(FollowerController));
				controller.updateMode = updateMode;
				controller.SetType(followerType, false);
			}


			((LevelController) follower.GetComponent(typeof(LevelController))).SetActualLevel(
					levelOfFollowersMax <= 0 ? levelOfFollowers : Random.Range(levelOfFollowers, levelOfFollowersMax + 1)
			);

			{
				var scr = (ScriptedMovementController) follower.GetComponent(typeof(ScriptedMovementController));
				scr.preferedBehavior = preferedBehavior;
				scr.cycleWaypoints = cycleWaypoints;
				// A guard area is used only when there are no waypoints. Otherwise the waypoints
				// are assigned, even a null or empty array.
				if ((waypoints == null || waypoints.Length == 0) && guardArea != null)
							((FollowerController) follower.GetComponent(typeof(FollowerController))).SetGuardArea(guardArea);
				else
					scr.waypoints = waypoints;
			}

			if (collidersToIgnore != null) {
				foreach (Collider col in collidersToIgnore) {
					if (col != null && col.enabled) 
										Physics.IgnoreCollision(follower.collider, col);
				}
			}
		}
	}


	/// Callback assigned by followeObject (when maxFollowersAlive > 0 || generatorManager != null)
	public virtual void FollowerDied(Transform tr)
	{
		// The countdown restarts when the generator was at its cap, which stopped it. The check
		// runs before the decrement below.
		if (maxFollowersAlive > 0 && numFollowersAlive >= maxFollowersAlive) 
					delayNow = objectsPerSecond <= 0
					? Random.Range(randomDelayInSeconds.x, randomDelayInSeconds.y)
					: 1 / objectsPerSecond;
		// The count is decremented only when a cap exists, matching the case in which it gates
		// generation.
		if (maxFollowersAlive > 0) 
					numFollowersAlive -= 1;
		if (generatorManager != null) 
					generatorManager.FollowerDied(tr);
	}

	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1, 1, 1, 0.5f);
		// The drawn sphere's radius matches the spawn radius, which is half of generatorSize.
		Gizmos.DrawWireSphere(transform.position, generatorSize / 2);
	}

} // Class: FollowersGenerator

// Adds a component to a GameObject contextual menu.
// This attribute is called on the class used for the component.
// The functionality will then be accessible through "GameObject.Components" menu in the editor.
[System.Serializable]
[AddComponentMenu("Hero/Followers generator manager")]
public class FollowersGeneratorManager : MonoBehaviour {

	/// maximal num followers within scene (when too many followers, this manager will start to destroy invisible ones from this scene)
	[DoNotSerialize()]
	public int maxFollowersAlive;

	[DoNotSerialize()]
	public int maxAntifollowersAlive;

	/// If true, invisible followers that are too much will be killed. If false, will just remove generation ability.
	[DoNotSerialize()]
	public bool maxActionOnScene;

	// modes of counting found followers

	/// global mode counts all domain followers on the scene regardless this manger.
	[DoNotSerialize()]
	public bool countAllExistingFollowers;

	private System.Collections.Generic.List<FollowersGenerator> myGenerators;

	private System.Collections.Generic.List<FollowersGenerator> myAntigenerators;

	private System.Collections.Generic.List<Transform> myFollowers;

	private System.Collections.Generic.List<Transform> myAntifollowers;

	/// <summary>
	/// These static lists are shared by every manager. ResetGlobalFollowers must run before the
	/// first global registration, or Add will fail on a null list.
	/// </summary>
	[System.NonSerialized]
	public static System.Collections.Generic.List<Transform> allFollowers;

	[System.NonSerialized]
	public static int numAllFollowers;

	/// num followers present on the scene (ignoring just spawned but dying, and will be destroyed now; also ignores those with buddy assigned)
	public int numFollowers;

	private int numAntifollowers;

	private bool initialized;

	public FollowersGeneratorManager() {
		this.maxFollowersAlive = 20;
		this.maxAntifollowersAlive = 20;
		this.maxActionOnScene = true;
	}

	/// OnStart this instance.
	public virtual void Start()
	{
		if (!initialized) 
					Init();
	}

	public static void ResetGlobalFollowers()
	{
		allFollowers = new System.Collections.Generic.List<Transform>();
		numAllFollowers = 0;
	}

	public static void RegisterFollower_Global(Transform tr)
	{
		allFollowers.Add(tr);
		numAllFollowers++;
	}

	public static void UnregisterFollower_Global(Transform tr)
	{
		// The count is decremented only when the follower was actually in the list, so a repeated
		// unregister does not skew it.
		if (allFollowers.Remove(tr)) 
					numAllFollowers--;
	}

	public virtual void Init()
	{
		myGenerators = new System.Collections.Generic.List<FollowersGenerator>();
		myAntigenerators = new System.Collections.Generic.List<FollowersGenerator>();
		myFollowers = new System.Collections.Generic.List<Transform>();
		myAntifollowers = new System.Collections.Generic.List<Transform>();
		initialized = true;
	}

	public virtual void RegisterGenerator(FollowersGenerator fg)
	{
		if (!initialized) 
					Init();
		if (fg.followerType == FollowerType.follower) 
					myGenerators.Add(fg); else
			myAntigenerators.Add(fg);
	}

	public virtual void RegisterFollower(Transform tr, bool isEvil)
	{
		if (!initialized) 
					Init();
		if (isEvil) {
			myAntifollowers.Add(tr);
			numAntifollowers++;
		} else {
			myFollowers.Add(tr);
			numFollowers++;
		}
	}

	public virtual void FollowerDied(Transform tr)
	{
		// A follower can sit in only one of the two lists, and Remove guards the counts against
		// duplicate death reports.
		if (myFollowers.Remove(tr)) 
					numFollowers--;
		if (myAntifollowers.Remove(tr)) 
					numAntifollowers--;
	}

	/// Permition given to generation by some registered generator.
	public virtual bool CanGenerate(FollowersGenerator fg)
	{
		// Followers are culled only while GlobalUpdater reports a fixed camera.
		if (maxActionOnScene && !CanAddFollower(fg.followerType == FollowerType.antifollower) &&
				GlobalUpdater.CameraFixed()) 
					DestroyFurthestInvisibleFollower(fg.followerType == FollowerType.antifollower);
		return CanAddFollower(fg.followerType == FollowerType.antifollower);
	}

	/// function for generator script, to check if it is permitted to generate another object (followem/antifollower).
	public virtual bool CanAddFollower(bool evilFollower)
	{
		return (!evilFollower
				? (!countAllExistingFollowers ? numFollowers < maxFollowersAlive : numAllFollowers < maxFollowersAlive)
				: (numAntifollowers < maxAntifollowersAlive));
	}

	public virtual void DestroyFurthestInvisibleFollower(bool evilFollower)
	{
		var followers = (!evilFollower ? (!countAllExistingFollowers ? myFollowers : allFollowers) : myAntifollowers);

		Transform maxFolTr = null;
		float maxFolSqrMagn = -1;
		Vector3 cameraPos = Camera.main.transform.position;
		foreach (Transform fol in followers) {
			if (fol == null) {
				continue;
			}
			var magn = Vector3.SqrMagnitude(cameraPos - fol.position);
			if (!fol.renderer.isVisible && magn > maxFolSqrMagn) {
				// Followers that have a buddy are never culled. Antifollowers are culled without
				// this check.
				if (evilFollower || !((FollowerController) fol.GetComponent(typeof(FollowerController))).buddy) {
					maxFolSqrMagn = magn;
					maxFolTr = fol;
				}
			}
		}

		// If nothing qualified, nothing is destroyed. FollowerDied runs first so the counts drop
		// before Destroy triggers OnDestroy callbacks.
		if (maxFolSqrMagn >= 0) {
			FollowerDied(maxFolTr);
			Destroy(maxFolTr.gameObject);
		}
	}

} // Class: FollowersGeneratorManager
