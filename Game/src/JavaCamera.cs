/*
 * Caches the object's Vignetting component at Awake so SetVignettingJava can set its chromatic
 * aberration.
 */
using UnityEngine;

[System.Serializable]
public class JavaCamera : MonoBehaviour
{
    public Vignetting vignetting;

    public virtual void Awake()
    {
        vignetting = (Vignetting)GetComponent("Vignetting");
    }

    public virtual void SetVignettingJava(float val)
    {
        // Does nothing when the lookup found no Vignetting component.
        if (vignetting != null)
            vignetting.chromaticAberration = val;
    }

    public virtual void Main()
    {
    }
}
