/*
 * Vector vehicle whose perk follows jumps. OnJump shows a spinning effect and tweens _perkLerp to
 * 1 in 0.15 s. OnLand tweens it back to 0 over 1.5 s and hides the effect at the end. While the
 * effect is on, the gravityInhibitor value captured in Init is used; otherwise it is forced to 1.
 */
using UnityEngine;

public class Vector : VehicleEntity {
    private bool _isPerkEffectOn = false;
    public Transform perkEffect;
    private float _perkLerp = 0.0f;
    private float _perkFade = 1.0f;
    private float _orgGravity;

    protected override void Init() {
        perkEffect.gameObject.SetActiveRecursively( false );
        // Captured before UpdateLoop first overwrites gravityInhibitor, so this is the value set
        // on the component.
        _orgGravity = gravityInhibitor;
    }


    public override void UpdateLoop() {
        if( _isPerkEffectOn ) {
            // VehicleEntity divides falling gravity by gravityInhibitor, so for example a stored
            // value of 2 halves the fall acceleration during the perk.
            gravityInhibitor = _orgGravity;

            // Spin rate grows with the lerp, from 100 deg/s at 0 to 600 deg/s at 1.
            float rot = 100.0f + _perkLerp*500.0f;
            perkEffect.Rotate( Vector3.forward*rot*Time.deltaTime);

            _perkFade = 0.5f + Mathf.Sin( Time.time * 30.0f ) / 2.0f;
            float opacity = 0.2f + _perkFade*0.8f;
            perkEffect.renderer.material.SetFloat("_Blend", opacity*_perkLerp);
        }

        else {
            gravityInhibitor = 1.0f;
        }
        base.UpdateLoop();
    }

    private void SetPerkLerp(float val) {
        _perkLerp = val;
    }

    public override void OnJump() {
        base.OnJump();
        _isPerkEffectOn = true;
        perkEffect.gameObject.SetActiveRecursively( true );
        // No onupdatetarget is given, so iTween calls SetPerkLerp on this same gameObject.
        iTween.ValueTo( gameObject, iTween.Hash( 
            "from", _perkLerp, 
            "to", 1.0f, 
            "time", 0.15f, 
            "onupdate", "SetPerkLerp"
            ) );
    }

    public override void OnLand() {
        base.OnLand();

        // The ease-out start drops the glow quickly at first. OnPerkComplete clears the flag,
        // which returns gravityInhibitor to 1.
        iTween.ValueTo( gameObject, iTween.Hash( 
            "from", _perkLerp, 
            "to", 0.0f, 
            "time", 1.5f, 
            "onupdate", "SetPerkLerp",
            "oncomplete", "OnPerkComplete",
            "easetype", "easeOutCubic"
            ) );
    }

    private void OnPerkComplete() {
        _isPerkEffectOn = false;
        perkEffect.gameObject.SetActiveRecursively( false );
    }

    public override void HidePerk()
    {
        perkEffect.localScale = Vector3.zero;
    }
}
