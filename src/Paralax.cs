/*
 * Places layers as this object moves to give a parallax effect. At Start each layer is shrunk by
 * its pseudo distance and its position is recorded. Each frame the layer is placed at that
 * position plus a fraction of the offset toward this object. Mismatched or null inputs log an
 * error and disable updates.
 */
using System;
using UnityEngine;


[AddComponentMenu("Hero/Paralax")]

[Serializable]

public class Paralax : MonoBehaviour
{
	[DoNotSerialize]
	public Transform[] layers;

	[DoNotSerialize]
	public float[] pseudoDistance;

	private Vector3[] layersCenter;

	private Vector3 playerStartPos;

	private bool isOk = true;

	public virtual void Start()
	{
		if (layers == null || pseudoDistance == null || layers.Length != pseudoDistance.Length)
		{
			isOk = false;
			Debug.Log("Paralax error!");
		}
		else
		{
			layersCenter = new Vector3[layers.Length];
			for (int i = 0; i < layers.Length; i++)
			{
				if (layers[i] == null)
				{
					isOk = false;

					Debug.Log("Paralax error!");

					break;
				}
				else
				{
					// pseudoDistance 2 shrinks a layer to 80% of its scale; 10 shrinks it to
					// nothing.
					layers[i].localScale = layers[i].localScale * (1f - pseudoDistance[i] / 10f);
					layersCenter[i] = layers[i].position;
				}
			}
		}
	}

	public virtual void Update()
	{
		if (isOk)
		{
			for (int i = 0; i < layers.Length; i++)
			{
				// pseudoDistance 2 moves the layer 20% of the way from its start toward this
				// object in x and y; z stays fixed.
				Vector3 vector = pseudoDistance[i] * (transform.position - layersCenter[i]) / 10f;
				vector.z = 0f;
				layers[i].position = layersCenter[i] + vector;
			}
		}
	}

	public virtual void Main()
	{
	}
}
