/*
 * A trigger that requests a save and removes itself when the player enters it, that is, a follower
 * player or a Hero-tagged object whose HeroController has player set.
 */
using System;
using UnityEngine;

[Serializable]
public partial class Savepoint : MonoBehaviour
{
    public virtual void Awake()
    {
        // Z is flattened to 0 on wake.
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        // In a trailer build, any trigger contact removes the savepoint without saving.
        if (GlobalUpdater.trailerBuild)
        {
            Destroy(gameObject);
        }
        else
        {
            // Contacts are ignored while a level is being loaded.
            if (LevelSerializer.IsDeserializing) return;
            FollowerController_Player player = (FollowerController_Player)other.GetComponent(typeof(FollowerController_Player));

            if (player != null || (other.tag == "Hero" && ((HeroController)other.GetComponent(typeof(HeroController))).player))
            {
                GlobalUpdater.RequestSave();
                Destroy(gameObject);
            }
        }
    }
}
