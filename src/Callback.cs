/*
 * Drives a fading ring that shrinks from a set radius and pulls followers toward a hero as they
 * leave its trigger. SetRadius, SetStrength and SetHero are expected after spawning, and the hero
 * must be set before any trigger exit. Update decays the scale each frame and destroys the object
 * once it is nearly gone.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Callback")]
public class Callback : MonoBehaviour
{
	private float maxRadius = 15, strength = 25, actScale = 15;
	private HeroController hero;

	[NonSerialized]
	private static int terrainLayerMask;

	public virtual void Start()
	{
		terrainLayerMask = (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("Rocks")) | (1 << LayerMask.NameToLayer("WithFollowersAndPlayer"));
	}

	public virtual void Update()
	{
		actScale = Mathf.Lerp(actScale, 0, 0.04f);
		transform.localScale = Vector3.one * actScale;
		// Alpha peaks at half the radius: with actScale equal to maxRadius, 1 - |1 - 0.5| * 2
		// gives 0, and at half it gives 1.
		float a = (1.0f - Mathf.Abs(actScale / maxRadius - 0.5f) * 2);
		var c = renderer.sharedMaterial.color;
		c.a = a;
		renderer.sharedMaterial.color = c;

		if (actScale <= 0.1f)
			Destroy(gameObject);
	}

	public virtual void OnTriggerExit(Collider other)
	{
		// Targets hidden behind terrain, rocks or the shared layer are ignored.
		if (Physics.Raycast(transform.position, other.transform.position - transform.position, Vector3.Distance(other.transform.position, transform.position), terrainLayerMask))
			return;

		FollowerController followerController = (FollowerController)other.GetComponent(typeof(FollowerController));

		if (followerController != null && followerController.followerType == FollowerType.follower)
		{
			float sqrDist = Vector3.SqrMagnitude(followerController.transform.position - hero.transform.position);
			// Followers of this hero within 7 units are left alone.
			if (followerController.GetMyHero() == hero && sqrDist <= 7 * 7)
				return;

			// Pull grows with squared distance up to full strength: with maxRadius 15 and sqrDist
			// 4, 4 / 8 gives 0.5, so strength 25 becomes 12.5.
			followerController.Callback(hero, strength * Mathf.Min(1, sqrDist / (maxRadius - 7)));
		}
	}

	public virtual void SetRadius(float r)
	{
		maxRadius = r;
		actScale = r;
		transform.localScale = Vector3.one * actScale;
		float a = (1.0f - Mathf.Abs(actScale / maxRadius - 0.5f)*2);
		var c = renderer.sharedMaterial.color;
		c.a = a;
		renderer.sharedMaterial.color = c;
	}

	public virtual void SetStrength(float s)
	{
		strength = s;
	}

	public virtual void SetHero(HeroController h_)
	{
		hero = h_;
	}

}
