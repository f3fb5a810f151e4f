/*
 * Shows the assigned texture through GUIController when any collider enters this trigger, except
 * during level loading, and hides it when disabled.
 */
using System;
using UnityEngine;

[Serializable]
public class TextureInGUI : MonoBehaviour
{
	[DoNotSerialize]
	public UnityEngine.Texture texture;

	public TextureInGUI()
	{
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		// Trigger events raised while LevelSerializer restores a saved level are ignored.
		if (LevelSerializer.IsDeserializing)
		{
			return;
		}
		GUIController.ShowTutorialTexture(texture);
	}

	public virtual void OnDisable()
	{
		GUIController.HideTutorialTexture();
	}

	public virtual void Main()
	{
	}
}
