/*
 * Multiplies the emitter's current z velocity by speed*0.03, so a speed of 100 triples it, and
 * repeated calls compound.
 */
using UnityEngine;

public class CrashSpeed : MonoBehaviour 
{
	public ParticleEmitter emitter;

	public void SetSpeed(float speed)
	{
		emitter.localVelocity = new Vector3(emitter.localVelocity.x,emitter.localVelocity.y,emitter.localVelocity.z * (speed * 0.03f));
	}
}
