using UnityEngine;

/// <summary>
/// Settings of this build.
/// </summary>
public static class MySettings {
	public static TargetPlatform targetPlatform = TargetPlatform.android;
}
