using UnityEngine;

/// <summary>
/// The area a generator spawns its objects in.
/// </summary>
public enum GeneratorShape
{
	circle
}
