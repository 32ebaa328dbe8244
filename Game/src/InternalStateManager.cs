/*
 * Runs a set of InternalState objects. Start deactivates every state, then tweens in the state
 * named by the NextInternalState setting or, without one, the first in the array. Switching tweens
 * out the current state and, once that tween-out completes, activates and tweens in the new one;
 * requests made while any tween flag is set are ignored. Going to an external state stores the
 * next internal state in settings, tweens out the current one and on completion hands the state
 * list to SceneManager and deactivates this object.
 */
using UnityEngine;
using System.Collections;
 
public class InternalStateManager : MonoBehaviour {
	
	private string _nextInternalState = string.Empty;
	
	public InternalState[] states;
	private InternalState _currentState;
	
	private bool _isTweening;
	private bool _isTweeningIn;
	private bool _isTweeningOut;
	
	private bool _isLeavingExternalState;
	private ArrayList _externalStates;
	
	void Start() {
		
		foreach(InternalState state in states) {
			if(state != null) {
				state.SetManager(this);
				state.gameObject.SetActiveRecursively(false);
			}
		}
		
		// A value stored by GotoExternalState on an earlier visit chooses the starting state; an
		// empty value means states[0].
		if(SettingsManager.Instance.HasSetting("NextInternalState")) {
			_nextInternalState = SettingsManager.Instance.GetString("NextInternalState");
		}
		
		if(_nextInternalState != string.Empty) {
			GotoInternalState(_nextInternalState);
		} else if(states[0] != null) {
			GotoInternalState(states[0].id);
		}
	}
	
	public void GotoInternalState(string stateID) {
		GotoInternalState(stateID, false);
	}
	
	/// <summary>
	/// direct is accepted but not used. Requests made while a state tweens in or out are dropped.
	/// </summary>
	public void GotoInternalState(string stateID, bool direct) {
		if(!IsTweening()) {
			if(_currentState == null) {
				_currentState = GetStateByID(stateID);
				TweenInState(_currentState);
			} else {
				TweenOutState(_currentState);
				// The current state is replaced right after the tween-out starts, so
				// TweenOutComplete tweens in the new one.
				_currentState = GetStateByID(stateID);
			}
		}
	}
	
	private InternalState GetStateByID(string stateID) {
		foreach(InternalState state in states) {
			if(state != null && state.id == stateID) {
				return state;
			}
		}
		
		// no state found; return null... boom!
		return null;
	}
	
	public void TweenInComplete(InternalState state) {
		_isTweeningIn = false;
	}
	
	public void TweenOutComplete(InternalState state) {
		// The finished state is deactivated before the next one is activated.
		state.gameObject.SetActiveRecursively(false);
		
		if(!_isLeavingExternalState) {
			TweenInState(_currentState);
		} else {
			SceneManager.Instance.GotoScene(_externalStates);
			this.gameObject.SetActiveRecursively(false);
		}
		// Cleared after TweenInState has already set _isTweeningIn, so IsTweening stays true until
		// the new state completes its tween-in.
		_isTweeningOut = false;
	}
	
	private void TweenOutState(InternalState state) {
		_isTweeningOut = true;
		StartCoroutine(state.TweenOut(0f));
	}
	
	private void TweenInState(InternalState state) {
		_isTweeningIn = true;
		state.gameObject.SetActiveRecursively(true);
		StartCoroutine(state.TweenIn(0f));
	}
	
	public void GotoExternalState(string stateID) {
		ArrayList stateList = new ArrayList();
		stateList.Add(stateID);
		GotoExternalState(stateList);
	}
	
	public void GotoExternalState(ArrayList stateList) {
		SettingsManager.Instance.AddSetting("NextInternalState", string.Empty);
		InternalGotoExternalState(stateList);
	}
	
	public void GotoExternalState(string stateID, string nextInternalState) {
		ArrayList stateList = new ArrayList();
		stateList.Add(stateID);
		GotoExternalState(stateList, nextInternalState);
	}
	
	public void GotoExternalState(ArrayList stateList, string nextInternalState) {
		SettingsManager.Instance.AddSetting("NextInternalState", nextInternalState);
		InternalGotoExternalState(stateList);
	}
	
	private void InternalGotoExternalState(ArrayList stateList) {
		// Only the first request tweens out and keeps its state list; later calls still broadcast
		// and keep the leaving flag set.
		if(!_isLeavingExternalState) {
			_externalStates = stateList;
			TweenOutState(_currentState);
		}
		// DontRequireReceiver avoids an error when no component on this object or its children
		// handles the message.
		BroadcastMessage("GoingToExternalLevel", SendMessageOptions.DontRequireReceiver);
		_isLeavingExternalState = true;
	}
	
	public InternalState GetCurrentState() {
		return _currentState;
	}
	
	public bool IsTweening() {
		if(_isTweening || _isTweeningIn || _isTweeningOut) {
			return true;
		}
		return false;
	}
}
