/*
 * Sits on a rope segment and tells its controller whenever a collision outside the Terrain layer
 * has a relative speed at or above the threshold.
 */
using System;
using UnityEngine;

[Serializable]
public partial class Rope_rubSoundInformer : MonoBehaviour
{
    private Rope_rubSoundController parentScript;
    private float sensitivityTresholdSq;
    [NonSerialized] public static int terrainLayerId = -1;

    public virtual void Set(Rope_rubSoundController ps, float stSq)
    {
        // The layer id is looked up once and shared by all informers through the static field.
        if (Rope_rubSoundInformer.terrainLayerId < 0) Rope_rubSoundInformer.terrainLayerId = LayerMask.NameToLayer("Terrain");
        sensitivityTresholdSq = stSq;
        parentScript = ps;
    }

    public virtual void OnCollisionStay(Collision collis)
    {
        if (collis.gameObject.layer == Rope_rubSoundInformer.terrainLayerId) return;
        float sqDistVelocity = collis.relativeVelocity.sqrMagnitude;
        // Speeds are compared squared: a threshold of 5 gives 25, so any speed of 5 or more is
        // reported.
        if (!(sqDistVelocity < sensitivityTresholdSq))
        {
            parentScript.CollisionDetected();
        }
    }
}
