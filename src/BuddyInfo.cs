using System;
using UnityEngine;

///<summary>
/// The BuddyInfo class.
///</summary>
[Serializable]
public class BuddyInfo : MonoBehaviour
{
    /// <summary>
    /// Per-object flags, saved by the serializer, unlike the unsaved fields elsewhere here.
    /// </summary>
    [SerializeThis] public bool buddyportEnabled = true;
    [SerializeThis] public bool alwaysFollowPlayer = true;
}
