/*
 * Places every live particle of this object's particle system on a spiral arm each frame, pulling
 * it toward the centre as its remaining lifetime runs out, while spinning the object about its
 * local Z axis. It also runs in edit mode.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class Particles_SpiralIn : MonoBehaviour
{
	public int numParticles = 10;
	public float radius = 20;
	public float rotAngle = 135;
	public int numArms = 3;
	public float parentZRotationPerSecond = 455;
	
	Transform myTransform;
	ParticleSystem pSystem;
	ParticleSystem.Particle[] particles;
	int numParticlesNow;
	
	public virtual void Start ()
	{
		myTransform = transform;
		pSystem = (ParticleSystem) GetComponent(typeof(ParticleSystem));
		particles = new ParticleSystem.Particle[numParticles];
		numParticlesNow = pSystem.GetParticles(particles);
	}

	public virtual void Update ()
	{
		Quaternion rotation = myTransform.localRotation;
		Vector3 euler = rotation.eulerAngles;
		euler.z = myTransform.localRotation.eulerAngles.z + parentZRotationPerSecond * Time.deltaTime;
		rotation.eulerAngles = euler;
		myTransform.localRotation = rotation;
		// In edit mode the buffer is rebuilt each frame so a changed numParticles shows at once.
		if (!Application.isPlaying)
			particles = new ParticleSystem.Particle[numParticles];
		numParticlesNow = pSystem.GetParticles(particles);
		float angle;
		int x;
		int i = 0;
		while(i < numParticlesNow)
		{
			if (numArms > 0)
			{
				x = (int) particles[i].rotation;
				// Remaining lifetime falls from startLifetime to 0, so with numArms 3 and rotation
				// 7 the particle sits on arm 1 (120°), turned a further 67.5° and 10 units out at
				// half life when radius is 20.
				angle = x % numArms * ((Mathf.PI*2.0f) / numArms) + particles[i].lifetime / particles[i].startLifetime * rotAngle*Mathf.Deg2Rad;
			}
			else
				angle = (particles[i].rotation + particles[i].lifetime / particles[i].startLifetime * rotAngle)*Mathf.Deg2Rad;
			
			float newX = radius * Mathf.Cos(angle) * (particles[i].lifetime / particles[i].startLifetime);
			Vector3 newPos = particles[i].position;
			newPos.x = newX;
			particles[i].position = newPos;
			
			float newY = radius * Mathf.Sin(angle) * (particles[i].lifetime / particles[i].startLifetime);
			newPos = particles[i].position;
			newPos.y = newY;
			particles[i].position = newPos;
			
			newPos = particles[i].position;
			newPos.z = 0;
			particles[i].position = newPos;
			
			++i;
		}
		pSystem.SetParticles(particles, numParticlesNow);
	}

	public virtual void OnDrawGizmos ()
	{
		Gizmos.color = new Color ( 1, 1, 1, 0.2f);
		Gizmos.DrawWireSphere(transform.position, radius);
	}
}
