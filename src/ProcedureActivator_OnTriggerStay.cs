/*
 * Runs the target procedure with true on every physics step that the configured subject collider
 * stays inside this trigger.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Procedure activator - On trigger stay")]
public partial class ProcedureActivator_OnTriggerStay : MonoBehaviour
{
    [DoNotSerialize] public ScriptedProcedure targetProcedure;
    [DoNotSerialize] public Collider subject;

    public virtual void OnTriggerStay(Collider other)
    {
        if (other == subject) targetProcedure.Execute(true);
    }
}
