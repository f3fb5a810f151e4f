// Replacement for the level serializer plug-in: the members the game calls.
using UnityEngine;

public static class LevelSerializer {
	public static bool IsDeserializing;
	public static void AddPrefabPath(string path) { }
	public static void LoadSavedLevelFromFile(string file) { }
}
