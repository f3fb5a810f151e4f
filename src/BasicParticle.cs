/*
 * Short-lived particle that picks a random texture, lifetime, scale and starting velocity on
 * start. It then fades its alpha and can grow until its lifetime passes, when it destroys itself.
 * Unless told to update at any cost, it also destroys itself once it drifts past a margin of 0.2
 * outside the main camera's viewport.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

[Serializable]
[AddComponentMenu("Hero/Basic particle")]
public class BasicParticle : MonoBehaviour {
	[DoNotSerialize]
	public Texture[] textures;

	[DoNotSerialize]
	public float minDuration = 0.5f;
	
	[DoNotSerialize]
	public float maxDuration = 1.5f;

	[DoNotSerialize]
	public float minScale = 0.4f;
	[DoNotSerialize]
	public float maxScale = 0.7f;
	
	
	[DoNotSerialize]
	public Vector2 minInitSpeed = new Vector2(-0.075f, -0.075f); //local-space
	[DoNotSerialize]
	public Vector2 maxInitSpeed = new Vector2(0.075f, 0.075f);
	
	[DoNotSerialize]
	public float startAlpha = 1.0f;
	[DoNotSerialize]
	public bool fadeOverTime = true;

	[DoNotSerialize]
	public bool growOverTime = false;
	[DoNotSerialize]
	public float growKoef = 1;
	
	private bool updateAtAnyCost = true;
	private float startScale = 1;
	private float targetScale = 1;
	private float lifetime;
	private float duration;
	private bool hasRigidbody = true;
	
	public virtual void Start () {
        if (textures.Length > 0) renderer.material.mainTexture = textures[Random.Range(0, textures.Length)];
		duration = Random.Range(minDuration, maxDuration);
		hasRigidbody = rigidbody != null;
		// Speed ranges are along the local right and up axes; without a rigidbody no velocity is
		// set.
		if(hasRigidbody) rigidbody.velocity = transform.right*Random.Range(minInitSpeed.x, maxInitSpeed.x) + transform.up*Random.Range(minInitSpeed.y, maxInitSpeed.y);
		startScale = Random.Range(minScale, maxScale);
		// A growKoef of 1 keeps the size; 2 doubles it by the end of the particle's life.
		targetScale = startScale*growKoef;
		transform.localScale = new Vector3(startScale, startScale, startScale);
	}
	
	public virtual void Update () {
		if(!updateAtAnyCost)
		{
			Vector3 screenPoint = Camera.main.WorldToViewportPoint(transform.position);
			if(screenPoint.x < -0.2f || screenPoint.x > 1.2f || screenPoint.y < -0.2f || screenPoint.y > 1.2f)
			{
				Destroy(gameObject);
				return;
			}
		}
		lifetime += Time.deltaTime;
		if(fadeOverTime)
		{
			Color color = renderer.material.color;
			// Alpha falls linearly: with startAlpha 1 and duration 2, after 0.5 s alpha is 0.75.
			color.a = startAlpha * (1-lifetime/duration);
			renderer.material.color = color;
		}
		if(growOverTime) transform.localScale = Vector3.one * Mathf.Lerp(startScale, targetScale, lifetime/duration);
		if(lifetime > duration) Destroy(gameObject);
	}

	public virtual void SetUpdateAtAnyCost(bool uaac)
	{
		updateAtAnyCost = uaac;
	}
}
