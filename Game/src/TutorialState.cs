/*
 * Runs the tutorial as a sequence. Each time this state is entered, it advances an index into
 * states and switches to that internal state, and the steps come back here when they finish. Past
 * the last entry, it leaves for statesAfterTutorial, or for Menu3D when that is null.
 */
using UnityEngine;
using System.Collections;

public class TutorialState : InternalState {
	
	public string[] states;
	
	int _currentState = -1;
	
	public override void Init () {
		Metrics.LogEvent(Metrics.CATEGORY.Tutorial, "started");
		base.Init();		
	}
	
	public override IEnumerator TweenIn(float time) {
		CompleteTweenedIn();
		yield return new WaitForSeconds(0.1f);
		// With the index starting at -1 and three entries, the first three visits open states[0]
		// to states[2] and the fourth leaves the tutorial.
		_currentState++;
		if(_currentState >= states.Length) {
			if(GlobalGameManager.Instance.statesAfterTutorial != null) {
				// The internal target is used together with statesAfterTutorial and is then
				// cleared.
				if(GlobalGameManager.Instance.internalStateAfterTutorial != string.Empty) {
					_manager.GotoExternalState(GlobalGameManager.Instance.statesAfterTutorial, GlobalGameManager.Instance.internalStateAfterTutorial);
					GlobalGameManager.Instance.internalStateAfterTutorial = string.Empty;
				} else {
					_manager.GotoExternalState(GlobalGameManager.Instance.statesAfterTutorial);
				}
			} else {
				_manager.GotoExternalState("Menu3D");	
			}
		} else {
			_manager.GotoInternalState(states[_currentState]);
		}
		
	}
	
	public override IEnumerator TweenOut(float time) {
		yield return new WaitForSeconds(0.1f);
		CompleteTweenedOut();
	}
	
}
