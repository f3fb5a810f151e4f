/*
 * Execute is virtual and empty, so calling it on this base does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public partial class AbstractExternalEvent : MonoBehaviour
{
    public virtual void Execute()
    {
    }
}
