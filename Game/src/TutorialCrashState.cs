/*
 * A tutorial step with no visuals: half a second after entry it completes its tween-in and hands
 * control straight back to the Tutorial state.
 */
using UnityEngine;
using System.Collections;

public class TutorialCrashState : InternalState {
	
	public override void Init () {
		base.Init();
		
		
	}
	
	public override IEnumerator TweenIn(float time) {
		
		yield return new WaitForSeconds(0.5f);
		
		CompleteTweenedIn();
		_manager.GotoInternalState("Tutorial");	
	}

	public override IEnumerator TweenOut(float time) {
		
		yield return new WaitForSeconds(0.5f);
		
		CompleteTweenedOut();
	}
	
}
