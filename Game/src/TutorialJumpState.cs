/*
 * Builds the jump tutorial picture: a jump graphic and the first triangle swing in, two more
 * triangles grow from half size, an arrow grows from nothing, and then the localized
 * "tutorialJump" text appears. TweenIn spends 2.1 seconds in waits before CompleteTweenedIn.
 * TweenOut takes the pieces down in reverse over 1.8 seconds. A five-second timer started on entry
 * returns control to the Tutorial state, which moves on to the following step.
 */
using UnityEngine;
using System.Collections;

public class TutorialJumpState : InternalState {

	public TutorialInterface tutorialInterface;
	
	public Transform triangles;
	
	public Transform triangle1;
	public Transform triangle2;
	public Transform triangle3;
	
	public Transform arrow;
	public Transform jump;
	
	public override void Init () {
		base.Init();
		
		
	}
	
	public override IEnumerator TweenIn(float time) {
		
		// Counted from the start of TweenIn, this leaves the finished picture up for about 2.9
		// seconds before the timer fires.
		StartCoroutine("NextTimer");
                
        
        // All pieces start inactive so each one appears only when its own tween starts.
        jump.gameObject.SetActiveRecursively(false);
        arrow.gameObject.SetActiveRecursively(false);
        
        triangle1.gameObject.SetActiveRecursively(false);
        triangle2.gameObject.SetActiveRecursively(false);
        triangle3.gameObject.SetActiveRecursively(false);
		
		// jump falls in
        jump.transform.localRotation = Quaternion.Euler(0, -82, 0);
        jump.gameObject.SetActiveRecursively(true);
        iTween.RotateTo(jump.gameObject, iTween.Hash("y", 0,  "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
        
        yield return new WaitForSeconds(0.3f);
        
		// triangle 1 falls in
        triangle1.transform.localRotation = Quaternion.Euler(0, 75, 0);
        triangle1.gameObject.SetActiveRecursively(true);
        iTween.RotateTo(triangle1.gameObject, iTween.Hash("y", 0, "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
        
		yield return new WaitForSeconds(0.3f);
		
		// triangle 2 appears
		triangle2.localScale = Vector3.one*0.5f;
		// The scale set just before activation matters because TweenOut leaves triangle2,
		// triangle3 and the arrow at zero scale. Restarting the triangles at half size makes them
		// pop up instead of growing from nothing.
		triangle2.gameObject.SetActiveRecursively(true);
		iTween.ScaleTo(triangle2.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);
		
		// triangle 3 appears
		triangle3.localScale = Vector3.one*0.5f;
		triangle3.gameObject.SetActiveRecursively(true);
		iTween.ScaleTo(triangle3.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.4f);
		
		// arrow appears
		arrow.localScale = Vector3.zero;
		arrow.gameObject.SetActiveRecursively(true);
		iTween.ScaleTo(arrow.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);
		
		tutorialInterface.ShowText(Beltalix.LanguageManager.Instance.GetText("tutorialJump"));
		
		// The extra half second lets ShowText's 0.3-second scale-in finish before the step
		// completes its tween-in.
		yield return new WaitForSeconds(0.5f);
		
		CompleteTweenedIn();
	}

	/// <summary>
	/// Each piece returns to the pose TweenIn starts it from (zero scale, or y angles of 75 and
	/// -82) and is deactivated after its tween. The text is hidden last.
	/// </summary>
	public override IEnumerator TweenOut(float time) {
		// hide the rest
			
		iTween.ScaleTo(arrow.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);
		
		arrow.gameObject.SetActiveRecursively(false);
		
		
		
		iTween.ScaleTo(triangle3.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "easeType", "easeInBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.2f);
		
		triangle3.gameObject.SetActiveRecursively(false);
		
		iTween.ScaleTo(triangle2.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "easeType", "easeInBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.2f);
		
		triangle2.gameObject.SetActiveRecursively(false);
		
		
		iTween.RotateTo(triangle1.gameObject, iTween.Hash("y", 75, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);
		
		triangle1.gameObject.SetActiveRecursively(false);
		
		iTween.RotateTo(jump.gameObject, iTween.Hash("y", -82, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
		
		yield return new WaitForSeconds(0.3f);
		
		jump.gameObject.SetActiveRecursively(false);
		
		tutorialInterface.HideText();
		
		yield return new WaitForSeconds(0.5f);
		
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
