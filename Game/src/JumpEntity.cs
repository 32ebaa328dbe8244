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
		// Does not call base.Reset, so the ramp's transform is never restored.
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

		// Debris is scaled from the parent so it matches the chunk's scale.
		Transform d1 = (Transform)Instantiate(destruction, transform.position, transform.rotation);
		d1.localScale = transform.parent.localScale * 0.7f;

		// Dust spawns halfway between the ramp and whatever hit it.
		Vector3 p = transform.position - (transform.position - target.position) * 0.5f;

		Transform d2 = (Transform)Instantiate(destruction2, p, transform.rotation);
		((ParticleEmitter)d2.GetComponent("ParticleEmitter")).emit = true;

		FollowCam2D.Instance.Shake(0.8f, 0.25f);

		AudioManager.Instance.Play("jumpcrash" + Random.value, crashSounds, transform.position);
	}
}
