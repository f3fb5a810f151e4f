using UnityEngine;

/// <summary>
/// When a creature keeps updating: always, only on screen, or within twice the screen.
/// </summary>
public enum UpdateMode
{
	always,
	onlyOnScreen,
	doubleScreen
}
