/*
 * Reacts to any trigger or physical contact by hiding the cube's graphics, spawning a debris copy
 * and a particle burst, playing a random crash clip and raising the destroyed event. Reset turns
 * the graphics back on, and nothing here disables the collider.
 */
using UnityEngine;

public class DynamicCubeDestroyer : MonoBehaviour
{
    public GameObject gfx;
    public Transform destruction;
    public Transform destruction2;

    public AudioClip[] crashSounds;

    public void Reset()
    {
        gfx.SetActiveRecursively(true);
    }

    private void OnTriggerEnter(Collider collider)
    {
        OnCollision(collider.transform);
    }

    private void OnCollisionEnter( Collision collision )
    {
        OnCollision(collision.transform);
    }

    private void OnCollision(Transform target)
    {
        FullScreenNoise.Instance.Activate();
        
        gfx.SetActiveRecursively(false);
        Transform t = (Transform)Instantiate(destruction, transform.position, Quaternion.identity);
        // Debris is sized from the parent's scale, not from this object's own scale.
        t.localScale = transform.parent.localScale * 0.7f;

        // Midpoint between this cube and the object hit. For example, a cube at x=0 and a target
        // at x=4 put the burst at x=2.
        Vector3 pos = transform.position - (transform.position- target.position)*0.5f;

        Transform e = (Transform)Instantiate(destruction2, pos, Quaternion.identity);

        ((ParticleEmitter)e.GetComponent("ParticleEmitter")).emit = true;

        AudioManager.Instance.Play("cubecrash" + Random.value, crashSounds, transform.position);

        GameEventManager.DynamicCubeDestroyed();
    }
}
