// Replacement for the camera fade plug-in: StartAlphaFade draws a full-screen colour whose alpha
// runs from clear to opaque (fade out) or back (fade in) over the duration.
using UnityEngine;

public class CameraFade : MonoBehaviour {
	Color color;
	bool fadeIn;
	float duration, started;
	Texture2D pixel;

	public static void StartAlphaFade(Color color, bool isFadeIn, float duration) {
		GameObject go = GameObject.Find("CameraFade") ?? new GameObject("CameraFade");
		CameraFade fade = go.GetComponent<CameraFade>() ?? (CameraFade)go.AddComponent(typeof(CameraFade));
		fade.color = color;
		fade.fadeIn = isFadeIn;
		fade.duration = duration;
		fade.started = Time.time;
		fade.pixel = new Texture2D(1, 1);
		fade.pixel.name = "CameraFade";
	}

	/// <summary>The fade's alpha now.</summary>
	public float alpha {
		get {
			float t = duration > 0 ? Mathf.Clamp01((Time.time - started) / duration) : 1;
			return fadeIn ? 1 - t : t;
		}
	}

	void OnGUI() {
		GUI.depth = -1000;
		GUI.color = new Color(color.r, color.g, color.b, alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), pixel, ScaleMode.StretchToFill);
	}
}
