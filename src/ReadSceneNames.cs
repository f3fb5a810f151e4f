using System;
using UnityEngine;

/// <summary>
/// The names of the scenes in the build, by build index, for the menu's plain level list.
/// </summary>
[Serializable]
public class ReadSceneNames : MonoBehaviour {
	public string[] scenes;
}
