/*
 * Waits a random 0.5 to 3 s after Awake, then spawns the explosion prefab at its position and
 * destroys itself. Collisions with a relative speed above 4 play the sounds given to SetSounds,
 * under a key that includes the object's instance ID.
 */
using UnityEngine;
using System.Collections;

public class ExplodeAndDestroy : MonoBehaviour 
{
	public Transform explosionPrefab;

	private AudioClip[] _sounds;

	void Awake()
	{
		StartCoroutine(Explode(Random.Range(0.5f,3f)));
	}

	IEnumerator Explode(float pTime)
	{
		yield return new WaitForSeconds(pTime);
		Instantiate(explosionPrefab, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}

	public void SetSounds(AudioClip[] sounds)
	{
		_sounds = sounds;
	}

	void OnCollisionEnter(Collision collision) 
	{
		if(collision.relativeVelocity.magnitude > 4)
		{
			AudioManager.Instance.Play("Collision"+gameObject.GetInstanceID(),_sounds, transform.position);
		}
	}
}
