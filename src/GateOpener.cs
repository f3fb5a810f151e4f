/*
 * Moves a set of door transforms between their scene-placed closed pose and a derived open pose.
 * Start builds both poses per door from its current transform and its C_TransformChangeOverTime
 * entry, storing the one for the default state in defaultSimpleTransforms and the other in
 * targetSimpleTransforms. Open and Close go through SetState, which hands both poses, in the
 * needed order, to each door's TransformChangeOverTime component to animate. actuallyClosed is the
 * saved state; Start and OnDeserialized use it to put the doors in the matching pose without
 * animation.
 */
using System;
using UnityEngine;
[Serializable]
[AddComponentMenu("Hero/Gate opener")]
public class GateOpener : MonoBehaviour
{
	[DoNotSerialize]
	public Transform[] doors;
	/// <summary>
	/// Per-door settings; doors past the end reuse the last entry, so 3 doors with 1 entry all use
	/// entry 0.
	/// </summary>
	[DoNotSerialize]
	public C_TransformChangeOverTime[] doorsTransformChange;
	[DoNotSerialize]
	public bool closedByDefault = true;
	/// <summary>
	/// Pose for when actuallyClosed equals closedByDefault; targetSimpleTransforms holds the other.
	/// In both branches of Start the scene-placed pose becomes the closed one and the derived pose
	/// the open one.
	/// </summary>
	private C_SimpleTransform[] defaultSimpleTransforms;
	private C_SimpleTransform[] targetSimpleTransforms;
	[SerializeThis]
	private bool actuallyClosed = true;
	public virtual void Start()
	{
		defaultSimpleTransforms = new C_SimpleTransform[doors.Length];
		targetSimpleTransforms = new C_SimpleTransform[doors.Length];
		int i = 0;
		C_SimpleTransform t = null;
		if (closedByDefault)
		{
			i = 0;
			while (i < doors.Length)
			{
				t = doorsTransformChange[Mathf.Clamp(i, 0, doorsTransformChange.Length - 1)].targetTransform;
				defaultSimpleTransforms[i] = new C_SimpleTransform();
				defaultSimpleTransforms[i].position = doors[i].localPosition;
				defaultSimpleTransforms[i].rotation = doors[i].localEulerAngles;
				defaultSimpleTransforms[i].scale = doors[i].localScale;
				targetSimpleTransforms[i] = new C_SimpleTransform();
				if (doors[i].parent != null)
				{
					// The offset is turned by the door's rotation through TransformDirection,
					// added in world space, then brought into the parent's space to match
					// localPosition; the default (-2, 0, 0) moves the door 2 units against its own
					// right axis.
					targetSimpleTransforms[i].position = doors[i].parent.InverseTransformPoint(doors[i].position + doors[i].TransformDirection(t.position));
				}
				else
				{
					targetSimpleTransforms[i].position = doors[i].position + doors[i].TransformDirection(t.position);
				}
				// Rotation is added per Euler axis and scale is multiplied per axis; the defaults
				// turn the door -15 degrees about y and halve its x scale.
				targetSimpleTransforms[i].rotation = doors[i].localEulerAngles + t.rotation;
				targetSimpleTransforms[i].scale = new Vector3(doors[i].localScale.x * t.scale.x, doors[i].localScale.y * t.scale.y, doors[i].localScale.z * t.scale.z);
				i++;
			}
		}
		else
		{
			i = 0;
			while (i < doors.Length)
			{
				t = doorsTransformChange[Mathf.Clamp(i, 0, doorsTransformChange.Length - 1)].targetTransform;
				defaultSimpleTransforms[i] = new C_SimpleTransform();
				if (doors[i].parent != null)
				{
					// Same derivation as above, stored as the default pose because here the open
					// pose is the default.
					defaultSimpleTransforms[i].position = doors[i].parent.InverseTransformPoint(doors[i].position + doors[i].TransformDirection(t.position));
				}
				else
				{
					defaultSimpleTransforms[i].position = doors[i].position + doors[i].TransformDirection(t.position);
				}
				defaultSimpleTransforms[i].rotation = doors[i].localEulerAngles + t.rotation;
				defaultSimpleTransforms[i].scale = new Vector3(doors[i].localScale.x * t.scale.x, doors[i].localScale.y * t.scale.y, doors[i].localScale.z * t.scale.z);
				targetSimpleTransforms[i] = new C_SimpleTransform();
				targetSimpleTransforms[i].position = doors[i].localPosition;
				targetSimpleTransforms[i].rotation = doors[i].localEulerAngles;
				targetSimpleTransforms[i].scale = doors[i].localScale;
				i++;
			}
		}
		// When loading a save, the saved actuallyClosed is kept and OnDeserialized applies the
		// other pose where it differs from the default.
		if (!LevelSerializer.IsDeserializing)
		{
			actuallyClosed = closedByDefault;
		}
		// Opening by default sets the doors to the derived open pose at start, on a load too
		// when the saved state is the default one.
		if (!closedByDefault && !actuallyClosed)
		{
			i = 0;
			while (i < doors.Length)
			{
				C_SimpleTransform s = defaultSimpleTransforms[i];
				doors[i].localPosition = s.position;
				doors[i].localEulerAngles = s.rotation;
				doors[i].localScale = s.scale;
				i++;
			}
		}
	}
	/// <summary>
	/// On load, applies the target pose when the saved state differs from the default; otherwise
	/// the door keeps the pose Start gave it.
	/// </summary>
	public virtual void OnDeserialized()
	{
		if (gameObject.name == "asdf")
		{
			Debug.Log("asdf - " + actuallyClosed);
		}
		int i = 0;
		C_SimpleTransform s = null;
		if (actuallyClosed != closedByDefault)
		{
			i = 0;
			while (i < doors.Length)
			{
				s = targetSimpleTransforms[i];
				doors[i].localPosition = s.position;
				doors[i].localEulerAngles = s.rotation;
				doors[i].localScale = s.scale;
				i++;
			}
		}
	}
	public virtual void Open()
	{
		SetState(false);
	}
	public virtual void Close()
	{
		SetState(true);
	}
	/// <summary>
	/// Does nothing if the gate is already in the requested state. Leaving the default state
	/// animates each door from default to target over transformDuration; returning animates target
	/// to default, using secondaryDuration instead when it is above 0. Each door needs a
	/// TransformChangeOverTime component.
	/// </summary>
	public virtual void SetState(bool closed)
	{
		if (actuallyClosed == closed)
		{
			return;
		}
		actuallyClosed = closed;
		int i = 0;
		TransformChangeOverTime transformChange = null;
		C_TransformChangeOverTime cTransform = null;
		if (closedByDefault != closed)
		{
			i = 0;
			for (; i < doors.Length; i++)
			{
				if (doors[i] == null)
				{
					continue;
				}
				transformChange = (TransformChangeOverTime)doors[i].gameObject.GetComponent(typeof(TransformChangeOverTime));
				cTransform = doorsTransformChange[Mathf.Clamp(i, 0, doorsTransformChange.Length - 1)];
				transformChange.SetProperties(cTransform.transformDuration, cTransform.easing, defaultSimpleTransforms[i], targetSimpleTransforms[i]);
			}
		}
		else
		{
			i = 0;
			while (i < doors.Length)
			{
				transformChange = (TransformChangeOverTime)doors[i].gameObject.GetComponent(typeof(TransformChangeOverTime));
				cTransform = doorsTransformChange[Mathf.Clamp(i, 0, doorsTransformChange.Length - 1)];
				if (!(cTransform.secondaryDuration > 0))
				{
					transformChange.SetProperties(cTransform.transformDuration, cTransform.easing, targetSimpleTransforms[i], defaultSimpleTransforms[i]);
				}
				else
				{
					transformChange.SetProperties(cTransform.secondaryDuration, cTransform.easing, targetSimpleTransforms[i], defaultSimpleTransforms[i]);
				}
				i++;
			}
		}
	}
	/// <summary>
	/// Draws each door's offset along its right, up and forward axes, the same directions
	/// TransformDirection uses at runtime, with a small sphere at the door and a larger one at the
	/// end point.
	/// </summary>
	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1, 1, 1, 0.6f);
		for (int i = 0; i < doors.Length; i++)
		{
			C_SimpleTransform t = doorsTransformChange[Mathf.Clamp(i, 0, doorsTransformChange.Length - 1)].targetTransform;
			Gizmos.DrawLine(doors[i].position, doors[i].position + doors[i].right * t.position.x + doors[i].up * t.position.y + doors[i].forward * t.position.z);
			Gizmos.DrawWireSphere(doors[i].position, 0.15f);
			Gizmos.DrawWireSphere(doors[i].position + doors[i].right * t.position.x + doors[i].up * t.position.y + doors[i].forward * t.position.z, 0.4f);
		}
	}
	public virtual void Main() { }
}
