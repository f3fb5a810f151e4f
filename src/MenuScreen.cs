using UnityEngine;

/// <summary>
/// The main menu's screens.
/// </summary>
public enum MenuScreen
{
	main,
	levels,
	about
}
