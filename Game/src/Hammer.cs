/*
 * Hammer vehicle whose pickup perk flashes a UV-animated overlay. Once, early in its life, it
 * widens every Pickup-tagged sphere collider by 45%. Each pickup restarts a coroutine that uses
 * iTween to ramp _perkLerp to 1, holds it for 0.3 s, then fades it to 0 and hides the effect.
 * While the effect is flagged on, UpdateLoop turns _perkLerp into a flickering blend value.
 */
using UnityEngine;
using System.Collections;

public class Hammer : VehicleEntity {

    private bool _isPerkEffectOn = false;
    public Transform perkEffect;
    private float _perkLerp = 0.0f;
    private float _perkFade = 1.0f;
    private float _maxLerp = 0.7f;
    private int _perkSetupCounter = 0;
    private bool _doPerkSetup = true;

    public UvAnim uvAnim;

    protected override void Init()
    {
        perkEffect.gameObject.SetActiveRecursively( false );
    }

    public override void UpdateLoop()
    {
        _perkSetupCounter++;

        // Runs once, on the sixth UpdateLoop call (counter 6 > 5). After that the counter keeps
        // growing but is ignored.
        if (_perkSetupCounter > 5 && _doPerkSetup)
        {
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("Pickup"))
            {
                SphereCollider sph = (SphereCollider)go.GetComponent("SphereCollider");

                if (sph != null)
                {
                    // Multiplies the current radius, so each Hammer that runs this setup enlarges
                    // the same colliders again.
                    sph.radius = sph.radius*1.45f;
                }
            }

            _doPerkSetup = false;
        }

        if( _isPerkEffectOn )
        {
            // _perkFade swings between 0 and 1, so opacity spans 0.3 to 1.1. The lerp is capped at
            // _maxLerp (0.7), so the peak blend is 1.1*0.7=0.77.
            _perkFade = 0.5f + Mathf.Sin( Time.time * 30.0f ) / 2.0f;
			float opacity = 0.3f + _perkFade*0.8f;
            uvAnim.blend = opacity*Mathf.Clamp(_perkLerp,0,_maxLerp);
        }

        base.UpdateLoop();
    }

    private void SetPerkLerp( float val )
    {
        _perkLerp = val;
    }

    public override void OnPickup()
    {
        base.OnPickup();

        perkEffect.gameObject.SetActiveRecursively( true );
        // Stopping the named coroutine first means a pickup during a running effect restarts it
        // rather than running two sequences at once.
        StopCoroutine( "Effect" );
        StartCoroutine( "Effect" );
    }

    private IEnumerator Effect()
    {
        uvAnim.Rewind();

        // Cancels a fade still running on the effect object, so its OnPerkComplete cannot hide the
        // effect that is being restarted.
        iTween.Stop( perkEffect.gameObject );
        _isPerkEffectOn = true;

        iTween.ValueTo( perkEffect.gameObject, iTween.Hash( 
            "name", "PerkStart",
            "from", _perkLerp,
            "to", 1.0f, 
            "time", 0.05f, 
            "onupdate", "SetPerkLerp",
             "onupdatetarget", gameObject
            ) );

        yield return new WaitForSeconds( 0.3f );
        // The fade starts from the value reached after the 0.05 s ramp, normally 1. It clears the
        // flag and hides the effect only when it completes.
        iTween.ValueTo( perkEffect.gameObject, iTween.Hash( 
            "name", "PerkEnd",
            "from", _perkLerp,
            "to", 0.0f,
            "time", 0.7f,
            "oncomplete", "OnPerkComplete",
            "onupdate", "SetPerkLerp",
            "onupdatetarget", gameObject,
            "oncompletetarget", gameObject
            ) );
            
    }

    private void OnPerkComplete()
    {
        _isPerkEffectOn = false;
        perkEffect.gameObject.SetActiveRecursively( false );
    }

    public override void HidePerk()
    {
        // Only shrinks the effect to zero scale. The active state and the tweens are left running.
        perkEffect.localScale = Vector3.zero;
    }
}
