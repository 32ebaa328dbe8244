/*
 * Switches two emitters and a looping "Sparks" sound on and off together. _isOn makes repeated On
 * or Off calls do nothing, and Off is also skipped while _oneShot is set.
 */
using UnityEngine;

public class Sparks : MonoBehaviour 
{
	public AudioClip sound;
	private ParticleEmitter _emitter;

	private bool _isOn = false;
	private bool _oneShot = false;

	public ParticleEmitter emitter1;
	public ParticleEmitter emitter2;

	void Awake()
	{
		emitter1.emit = false;
		emitter2.emit = false;
	}

	public void On()
	{
		if(!_isOn)
		{
			emitter1.emit = true;
			emitter2.emit = true;

			AudioManager.Instance.Loop("Sparks",sound, transform);
			AudioSource source = AudioManager.Instance.GetAudioSource("Sparks");

			if(source != null)
			{
				// Starts the loop at a random point within the first second, so repeated starts do
				// not all sound the same.
				source.time = Random.value;
			}

			_isOn = true;
		}
	}

	public void Off()
	{
		if(_isOn && !_oneShot)
		{
			emitter1.emit = false;
			emitter2.emit = false;
			AudioManager.Instance.Stop("Sparks");
			_isOn = false;
		}
	}
}
