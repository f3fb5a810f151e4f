/*
 * Copies the save flag and event list of the ScriptedProcedure on another object into this
 * object's ScriptedProcedure. It marks that procedure to destroy itself afterwards and runs it
 * with Execute(false). The source object reference is serialized, so after a saved level loads,
 * Start and OnDeserialized copy from it again.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

[Serializable]
public class ScriptedProcedureSaveHelper : MonoBehaviour {
	[SerializeThis]
    public GameObject objWithTargetProcedure;
    
    public virtual void Start()
    {
        if (LevelSerializer.IsDeserializing)
        {
            if(objWithTargetProcedure == null) return;
            ScriptedProcedure objProcedure = (ScriptedProcedure)objWithTargetProcedure.GetComponent(typeof(ScriptedProcedure));
            ScriptedProcedure myProcedure = (ScriptedProcedure)gameObject.GetComponent(typeof(ScriptedProcedure));
			myProcedure.saveAfter = objProcedure.saveAfter;
			myProcedure.destroyAfter = true;
            myProcedure.events = objProcedure.events;
			myProcedure.Execute(false);
		}
    }
    
    public virtual void Set(GameObject owtp, ScriptedProcedure p)
    {
        objWithTargetProcedure = owtp;
        ScriptedProcedure myProcedure = (ScriptedProcedure)gameObject.GetComponent(typeof(ScriptedProcedure));
        myProcedure.saveAfter = p.saveAfter;
        myProcedure.destroyAfter = true;
        myProcedure.events = p.events;
        // Only Set copies the triggering object; the deserializing path in Start does not.
        myProcedure.objectThatTriggeredMe = p.objectThatTriggeredMe;

        myProcedure.Execute(false);
    }

    public virtual void OnDeserialized()
    {
        if(objWithTargetProcedure == null) return;
        Set(objWithTargetProcedure, (ScriptedProcedure)objWithTargetProcedure.GetComponent(typeof(ScriptedProcedure)));
    }
}
