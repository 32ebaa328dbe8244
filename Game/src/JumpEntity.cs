/*
 * A breakable jump obstacle: any trigger or collision contact raises EnterJump and plays the crash
 * effects, hiding the hologram, spawning debris and dust, shaking the camera and playing a sound.
 * Reset only re-shows the hologram.
 */
using UnityEngine;

public class JumpEntity : Entity
{
	public GameObject holo;
	public Transform destruction;
	public Transform destruction2;
	public AudioClip[] crashSounds;

	public override void Init()
	{
		base.Init();
	}

	public override void Reset()
	{
		holo.SetActiveRecursively(true);
	}

	void OnTriggerEnter(Collider collider)
	{
		GameEventManager.EnterJump(this);
		OnCollision(collider.transform);
	}

	void OnCollisionEnter(Collision collision)
	{
		GameEventManager.EnterJump(this);
		OnCollision(collision.transform);
	}

	private void OnCollision(Transform target)
	{
		holo.SetActiveRecursively(false);

		Transform debris = (Transform)Instantiate(destruction, transform.position, transform.rotation);
		debris.localScale = transform.parent.localScale * 0.7f;

		// Dust spawns halfway between this object and the contact: at (0, 0, 0) and (4, 0, 0) it
		// lands at (2, 0, 0).
		Vector3 dustPosition = transform.position - (transform.position - target.position) * 0.5f;

		Transform dust = (Transform)Instantiate(destruction2, dustPosition, transform.rotation);
		((ParticleEmitter)dust.GetComponent("ParticleEmitter")).emit = true;

		FollowCam2D.Instance.Shake(0.8f, 0.25f);

		AudioManager.Instance.Play("jumpcrash" + Random.value, crashSounds, transform.position);
	}
}
