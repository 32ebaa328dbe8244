/*
 * Builds the steering tutorial picture: the iPhone transform swings in, then the left and right
 * arrows tilt in from ±25 degrees while growing from zero scale. After that, _multiplier ramps to
 * 1 and the localized "tutorialSteering" text appears. TweenOut takes the pieces out again and
 * ramps _multiplier back to 0. A five-second timer started on entry hands control to the Tutorial
 * state, which advances to the next step.
 */
using UnityEngine;
using System.Collections;

public class TutorialSteeringComputerState : InternalState {
	
	public TutorialInterface tutorialInterface;
	
	float _phoneRotation;
	
	
	float _timer;
	
	float _multiplier;
	
	public Transform leftArrow;
	
	public Transform leftArrowContainer;
	
	public Transform rightArrow;
	
	public Transform rightArrowContainer;
	
	public Transform iPhone;
	
	public Transform phoneContainer;
	
	
	public override void Init () {
		base.Init();
		
		
	}
	
	void Update() {
	}
	
	public override IEnumerator TweenIn(float time) {
		
		// The timer runs from the start of TweenIn. The intro's waits total 1.5 seconds, which
		// leaves about 3.5 seconds before it fires.
		StartCoroutine("NextTimer");
                
        
        // Hidden first so each piece appears only when its own tween starts.
        leftArrowContainer.gameObject.SetActiveRecursively(false);
        rightArrowContainer.gameObject.SetActiveRecursively(false);
        iPhone.gameObject.SetActiveRecursively(false);
               
		yield return new WaitForSeconds(0.5f);
		
		// iphone falls in
        iPhone.transform.localRotation = Quaternion.Euler(0, 90, 0);
        iPhone.gameObject.SetActiveRecursively(true);
        iTween.RotateTo(iPhone.gameObject, iTween.Hash("y", 0,  "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
        
        yield return new WaitForSeconds(0.5f);
        
        // left arrow falls in
        leftArrowContainer.transform.rotation = Quaternion.Euler(0, 0, 25);
        // Each container tilts back to 0 about z while the arrow inside grows from zero, both over
        // 0.3 seconds; the right side mirrors this from -25.
        leftArrowContainer.gameObject.SetActiveRecursively(true);
        iTween.RotateTo(leftArrowContainer.gameObject, iTween.Hash("z", 0, "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
        
        // left arrow scales up
        leftArrow.localScale = Vector3.zero;
        iTween.ScaleTo(leftArrow.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easeType", "easeOutSine", "isLocal", true));
        
        rightArrowContainer.transform.rotation = Quaternion.Euler(0, 0, -25);
        rightArrowContainer.gameObject.SetActiveRecursively(true);
        iTween.RotateTo(rightArrowContainer.gameObject, iTween.Hash("z", 0, "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
        
        // right arrow scales up
        rightArrow.localScale = Vector3.zero;
        iTween.ScaleTo(rightArrow.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easeType", "easeOutSine", "isLocal", true));
		
        
        yield return new WaitForSeconds(0.5f);
		
		// ValueTo calls SetMultiplier by name on every update, ramping _multiplier over 0.5
		// seconds from its current value. CompleteTweenedIn follows without waiting, so the ramp
		// is still running when tween-in completes.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", _multiplier, "to", 1f, "onupdate", "SetMultiplier", "time", 0.5f, "easeType", "easeInOutSine"));
		
		tutorialInterface.ShowText(Beltalix.LanguageManager.Instance.GetText("tutorialSteering"));
		CompleteTweenedIn();
	}

	/// <summary>
	/// The 0.45-second ramp to 0 runs alongside the arrow tweens. The waits that follow total 1.0
	/// second, so the ramp has ended before CompleteTweenedOut.
	/// </summary>
	public override IEnumerator TweenOut(float time) {
		// hide the rest
			
		iTween.ValueTo(this.gameObject, iTween.Hash("from", _multiplier, "to", 0f, "onupdate", "SetMultiplier", "time", 0.45f, "easeType", "easeInOutSine"));
		
		iTween.RotateTo(leftArrowContainer.gameObject, iTween.Hash("z", 25, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
        iTween.ScaleTo(leftArrow.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easeType", "easeInSine", "isLocal", true));
        
        iTween.RotateTo(rightArrowContainer.gameObject, iTween.Hash("z", -25, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
        iTween.ScaleTo(rightArrow.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easeType", "easeInSine", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);

		leftArrowContainer.gameObject.SetActiveRecursively(false);
		rightArrowContainer.gameObject.SetActiveRecursively(false);
		
		
		// The short pause separates the arrows leaving from the iPhone turning back to 90 degrees.
		yield return new WaitForSeconds(0.1f);
		
		
		iTween.RotateTo(iPhone.gameObject, iTween.Hash("y", 90, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);
		
		iPhone.gameObject.SetActiveRecursively(false);
		
		tutorialInterface.HideText();
		
		yield return new WaitForSeconds(0.3f);
		
		CompleteTweenedOut();
	}
	
	/// <summary>
	/// Receives each interpolated value from the ValueTo ramps started in TweenIn and TweenOut.
	/// </summary>
	void SetMultiplier (float val) {
		_multiplier = val;
	}
	
	IEnumerator NextTimer () {
		yield return new WaitForSeconds(5);
		GotoNext();
	}
	
	void GotoNext () {
		_manager.GotoInternalState("Tutorial");	
	}
	
}
