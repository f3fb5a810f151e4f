using UnityEngine;

/// <summary>
/// The platform a build is made for.
/// </summary>
public enum TargetPlatform
{
	android
}
