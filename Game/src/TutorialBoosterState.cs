/*
 * Builds up a tutorial picture piece by piece (ship, booster, two arrows, a second ship with a
 * booster effect) and then shows the localized "tutorialBooster" text. TweenIn hides all six
 * transforms and reveals them one at a time on 0.3-second beats. It calls CompleteTweenedIn only
 * after the text is shown. TweenOut takes them away in roughly reverse order before
 * CompleteTweenedOut. Separately, a five-second timer started on entry sends the manager back to
 * the Tutorial state, which advances to the following step.
 */
using UnityEngine;
using System.Collections;

public class TutorialBoosterState : InternalState {
	
	public TutorialInterface tutorialInterface;
	
	public Transform boosterEffect;
	public Transform ship2;
	public Transform arrow2;
	
	public Transform booster;
	public Transform arrow;
	public Transform ship;
	
	public override void Init () {
		base.Init();
		
		
	}
	
	public override IEnumerator TweenIn(float time) {
		
		// The timer counts from the start of TweenIn, not from the end of the 2.0-second intro
		// (0.2 plus six 0.3 waits). The finished picture therefore stays about 3 seconds unless a
		// click handled by TutorialInterface moves on sooner.
		StartCoroutine("NextTimer");
                
                
        
        // Everything starts inactive so that each piece appears only when its own tween begins.
        ship.gameObject.SetActiveRecursively(false);
        booster.gameObject.SetActiveRecursively(false);
        arrow.gameObject.SetActiveRecursively(false);
        arrow2.gameObject.SetActiveRecursively(false);
        ship2.gameObject.SetActiveRecursively(false);
        boosterEffect.gameObject.SetActiveRecursively(false);
               
		yield return new WaitForSeconds(0.2f);
		
		// ship falls in
        ship.transform.localRotation = Quaternion.Euler(0, 90, 0);
        // Starting at 90 degrees about y and rotating locally to 0 swings the ship into view;
        // easeOutBack overshoots slightly before settling.
        ship.gameObject.SetActiveRecursively(true);
        iTween.RotateTo(ship.gameObject, iTween.Hash("y", 0,  "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
        
        yield return new WaitForSeconds(0.3f);
        
        // booster falls in
        booster.transform.localRotation = Quaternion.Euler(0, -90, 0);
        booster.gameObject.SetActiveRecursively(true);
        iTween.RotateTo(booster.gameObject, iTween.Hash("y", 0, "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
        
		yield return new WaitForSeconds(0.3f);
		
		// arrow appears
		arrow.gameObject.SetActiveRecursively(true);
		GetOriginalPositionFor(arrow.transform);
		// Dropping the arrow 1.5 units and then moving it to the position of what
		// GetOriginalPositionFor returns makes it rise into place. TweenOut later sends it 1.5
		// units above that same position.
		arrow.transform.localPosition += Vector3.up*-1.5f;
		iTween.MoveTo(arrow.gameObject, iTween.Hash("position", GetOriginalPositionFor(arrow.transform).position, "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
		
		 yield return new WaitForSeconds(0.3f);
		
		// arrow appears
		arrow2.gameObject.SetActiveRecursively(true);
		GetOriginalPositionFor(arrow2.transform);
		arrow2.transform.localPosition += Vector3.up*-1.5f;
		iTween.MoveTo(arrow2.gameObject, iTween.Hash("position", GetOriginalPositionFor(arrow2.transform).position, "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
		
		 yield return new WaitForSeconds(0.3f);
		
		// ship falls in
        ship2.transform.localRotation = Quaternion.Euler(0, 90, 0);
        ship2.gameObject.SetActiveRecursively(true);
        iTween.RotateTo(ship2.gameObject, iTween.Hash("y", 0,  "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
        
        yield return new WaitForSeconds(0.3f);
        
		// boosters appear
		iTween.ScaleTo(ship2.gameObject, iTween.Hash("scale", Vector3.one*0.5f, "time", 0.2f, "easeType", "easeOutBack", "isLocal", true));
		// ship2 shrinks to half size over 0.2 seconds while the effect grows from zero after a
		// 0.1-second delay. Both finish (0.1 + 0.2) by the next 0.3-second wait.
		boosterEffect.transform.localScale = Vector3.zero;
		
		boosterEffect.gameObject.SetActiveRecursively(true);
		iTween.ScaleTo(boosterEffect.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "delay", 0.1f, "easeType", "easeOutBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);
		
		tutorialInterface.ShowText(Beltalix.LanguageManager.Instance.GetText("tutorialBooster"));
		CompleteTweenedIn();
	}

	/// <summary>
	/// Each piece moves or turns out over 0.3 seconds and is deactivated once its tween ends; ship2
	/// and boosterEffect leave together. Six 0.3-second waits put CompleteTweenedOut 1.8 seconds
	/// after the call.
	/// </summary>
	public override IEnumerator TweenOut(float time) {
		// hide the rest
		iTween.MoveTo(arrow.gameObject, iTween.Hash("position", GetOriginalPositionFor(arrow.transform).position + Vector3.up*1.5f, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);
		
		arrow.gameObject.SetActiveRecursively(false);
		
		iTween.RotateTo(booster.gameObject, iTween.Hash("y", -90, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);
		
		booster.gameObject.SetActiveRecursively(false);
		
		iTween.RotateTo(ship.gameObject, iTween.Hash("y", 90, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);
		
		ship.gameObject.SetActiveRecursively(false);
		
		
		
		iTween.MoveTo(arrow2.gameObject, iTween.Hash("position", GetOriginalPositionFor(arrow2.transform).position + Vector3.up*1.5f, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);
		
		arrow2.gameObject.SetActiveRecursively(false);
		
		iTween.RotateTo(ship2.gameObject, iTween.Hash("y", 90, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
		
		iTween.RotateTo(boosterEffect.gameObject, iTween.Hash("y", 90, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);
		
		ship2.gameObject.SetActiveRecursively(false);
		boosterEffect.gameObject.SetActiveRecursively(false);
		
		tutorialInterface.HideText();
		
		yield return new WaitForSeconds(0.3f);
		
		CompleteTweenedOut();
	}
	
	IEnumerator NextTimer () {
		yield return new WaitForSeconds(5);
		GotoNext();
		
	}
	
	void GotoNext () {
		_manager.GotoInternalState("Tutorial");	
	}
	
}
