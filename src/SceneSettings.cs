/*
 * On Start, copies this scene's maximum follower level, 6 by default, into the static
 * LevelController.maxLevel.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Scene settings")]
public partial class SceneSettings : MonoBehaviour
{
    [DoNotSerialize] public int maxFollowerLevel;

    public SceneSettings()
    {
        maxFollowerLevel = 6;
    }

    public virtual void Start()
    {
        LevelController.maxLevel = maxFollowerLevel;
    }
}
