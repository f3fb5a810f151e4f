/*
 * Holds arrays of sounds, textures, materials and objects, and keeps its GameObject alive across
 * scene loads so these references stay held.
 */
using System;
using UnityEngine;

[Serializable]
public partial class Script_ObjectWithAllReferences : MonoBehaviour
{
    [DoNotSerialize] public AudioClip[] allSounds;
    [DoNotSerialize] public Texture[] allTextures;
    [DoNotSerialize] public Material[] allMaterials;
    [DoNotSerialize] public GameObject[] allGameObjects;

    public virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
