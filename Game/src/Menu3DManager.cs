using UnityEngine;
using System.Collections;

/// <summary>
/// Root of the Menu3D scene: shows one Menu3DState at a time. GotoState slides the new state in
/// over the current one and remembers where it came from; LeaveState slides the current state back
/// out to the one before it, or to the first state when there is none.
/// </summary>
public class Menu3DManager : MonoBehaviour {
	
	public Menu3DState[] states;
	public float pathTime = 0.5f;
	
	private Menu3DState _currentState;
	private Menu3DState _leavingState;
	private Menu3DState _movingState;
	private ArrayList _cameFrom = new ArrayList();
	private bool _isMoving;
	private bool _returning;
	private bool _hasShown;
	
	void Start() {
		foreach(Menu3DState state in states) {
			state.Setup(this);
			state.Disabled();
			state.Hide();
		}
		
		// Set by the scene that sent us here (Pause and Gameover ask for "hangar").
		string first = states[0].id;
		if(SettingsManager.Instance.HasSetting("NextInternalState") && SettingsManager.Instance.GetString("NextInternalState") != string.Empty) {
			first = SettingsManager.Instance.GetString("NextInternalState");
		}
		MoveTo(first, false, false);
	}
	
	/// <summary>
	/// Requests made while a state is moving are dropped.
	/// </summary>
	public void GotoState(string id, bool instant) {
		if(_isMoving) return;
		_cameFrom.Add(_currentState.id);
		MoveTo(id, false, instant);
	}
	
	public void LeaveState() {
		LeaveState(false);
	}
	
	public void LeaveState(bool instant) {
		if(_isMoving) return;
		string id = states[0].id;
		if(_cameFrom.Count > 0) {
			id = (string)_cameFrom[_cameFrom.Count - 1];
			_cameFrom.RemoveAt(_cameFrom.Count - 1);
		}
		MoveTo(id, true, instant);
	}
	
	public void GotoExternalState(string id) {
		ArrayList stateList = new ArrayList();
		stateList.Add(id);
		GotoExternalState(stateList);
	}
	
	public void GotoExternalState(ArrayList stateList) {
		SettingsManager.Instance.AddSetting("NextInternalState", string.Empty);
		_currentState.Disabled();
		SceneManager.Instance.GotoScene(stateList);
	}
	
	/// <summary>
	/// Going forward the new state comes in along its path; returning, the state it came back from
	/// goes out along its own.
	/// </summary>
	private void MoveTo(string id, bool returning, bool instant) {
		_isMoving = true;
		_returning = returning;
		_leavingState = _currentState;
		if(_leavingState != null) {
			_leavingState.Disabled();
		}
		foreach(Menu3DState state in states) {
			if(state.id == id) _currentState = state;
		}
		_currentState.Show();
		_movingState = returning ? _leavingState : _currentState;
		OnPathUpdate(0f);
		
		if(instant) {
			OnPathComplete();
		} else {
			iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", pathTime, "easetype", "easeOutSine", "onupdate", "OnPathUpdate", "oncomplete", "OnPathComplete"));
		}
	}
	
	private void OnPathUpdate(float value) {
		_movingState.SetPathPercent(_returning ? 1f - value : value, _returning);
	}
	
	private void OnPathComplete() {
		OnPathUpdate(1f);
		if(_leavingState != null && _leavingState != _currentState) {
			_leavingState.Hide();
		}
		_isMoving = false;
		_currentState.Enabled();
		
		// As InternalState does: the loader goes once the first state is in, unless the quality
		// test is running.
		if(!_hasShown) {
			_hasShown = true;
			if(GameObject.Find("AutoQuality") == null) {
				StartCoroutine("RemoveLoader");
			}
		}
	}
	
	IEnumerator RemoveLoader() {
		yield return new WaitForSeconds(0.1f);
		Fuga.Instance.RemoveLoader();
	}
}
