using UnityEngine;
using System.Runtime.CompilerServices;
using System;

[System.Serializable]
public class FollowersGenerator_informer_destroy : MonoBehaviour {

    public FollowersGenerator responsibleScript;

    /// Raises the destroy and tell the script that generated the enemy it died (this is used for decrementation of numObjectsAlive in maxFollowersAlive case).
    /// OnDestroy is always called regardless whether the number of alive objects is limited.
    public virtual void OnDestroy()
    {
        // No callback is sent while the application quits, because the generators may already be
        // torn down.
        if (GlobalUpdater.appIsQuitting || responsibleScript == null) // second condition is for security, shouldn't happen
            return;

        responsibleScript.FollowerDied(transform);
    }

} // Class: FollowersGenerator_informer_destroy
