/*
 * Switches the screen to fullscreen 320 by 240 at startup.
 */
using UnityEngine;

[System.Serializable]
public class LimitResolution : MonoBehaviour {

	public void Start () {
		Screen.SetResolution (320, 240, true);
	}
}
