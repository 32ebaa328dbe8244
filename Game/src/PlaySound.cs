/*
 * Plays the sounds at this object's position on Awake, keyed by its instance ID.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {
	public AudioClip[] sounds;
	
	// Use this for initialization
	private void Awake () {
		AudioManager.Instance.Play(string.Empty + gameObject.GetInstanceID(), sounds, transform.position);
	}
}
