/*
 * Pre-runs each listed emitter in one-second steps during Awake.
 */
using UnityEngine;

public class ParticleSimulator : MonoBehaviour {

	public Simulation[] simulations;

	private void Awake()
	{
		foreach( Simulation s in simulations ) {
			// Fractional times round up: 2.5 gives steps at i = 0, 1 and 2.
			for( int i = 0; i < s.time; i++ )
				s.emitter.Simulate( 1.0F );
		}
	}

	[System.Serializable]
	public class Simulation {
		public ParticleEmitter emitter;
		public float time;
	}
}
