using UnityEngine;
using System.Collections.Generic;
using Beltalix.uFuga;

/// <summary>
/// Entries set around a circle that turns about the local Y axis; the entry in front is the
/// selected one. A sideways swipe that starts on the wheel (a ray from rayCam hits layerMask) turns
/// it, a tap chooses the selected entry. The saved entry is kept in persistent storage under the
/// wheel's object name and is the one Build turns to.
/// </summary>
public class Wheel : MonoBehaviour {
	
	public class Entry {
		public string id;
		public Transform transform;
		public int order;
		public GameObject lockObject;
	}
	
	public delegate void EntryHandler(Entry entry);
	public event EntryHandler onEntryChanged;
	public event EntryHandler onEntrySelected;
	
	public bool isEnabled = true;
	public float radius = 3f;
	public Transform lockPrefab;
	public Camera rayCam;
	public LayerMask layerMask;
	
	private List<Entry> _entries;
	private float _step;
	private int _turn;
	private float _angle;
	private float _targetAngle;
	private bool _isDragging;
	private float _dragStartX;
	
	/// <summary>
	/// Entries are kept in order of the int, those with the same one in the order they came.
	/// </summary>
	public void AddEntry(string id, Transform transform, int order) {
		if(_entries == null) _entries = new List<Entry>();
		Entry entry = new Entry();
		entry.id = id;
		entry.transform = transform;
		entry.order = order;
		
		Transform lockTransform = (Transform)Instantiate(lockPrefab);
		lockTransform.name = "Lock";
		lockTransform.parent = transform;
		lockTransform.localPosition = lockPrefab.localPosition;
		entry.lockObject = lockTransform.gameObject;
		entry.lockObject.SetActiveRecursively(false);
		
		int index = _entries.Count;
		while(index > 0 && _entries[index - 1].order > order) index--;
		_entries.Insert(index, entry);
	}
	
	public void Build() {
		_step = 360f / _entries.Count;
		for(int i = 0; i < _entries.Count; i++) {
			Transform t = _entries[i].transform;
			t.parent = transform;
			t.localRotation = Quaternion.Euler(0, i * _step, 0);
			t.localPosition = t.localRotation * new Vector3(0, 0, -radius);
		}
		int saved = GetEntryNum(Storage.persistent.GetString("wheel_" + gameObject.name));
		Show(Mathf.Max(0, saved));
	}
	
	/// <summary>
	/// Turns straight to the entry, without an event.
	/// </summary>
	public void Show(int num) {
		_turn = num;
		_targetAngle = -num * _step;
		_angle = _targetAngle;
		transform.localRotation = Quaternion.Euler(0, _angle, 0);
	}
	
	/// <summary>
	/// -1 when no entry has the id.
	/// </summary>
	public int GetEntryNum(string id) {
		for(int i = 0; i < _entries.Count; i++) {
			if(_entries[i].id == id) return i;
		}
		return -1;
	}
	
	public Entry GetSelected() {
		int count = _entries.Count;
		return _entries[((_turn % count) + count) % count];
	}
	
	public void SaveEntry(string id) {
		Storage.persistent.Set("wheel_" + gameObject.name, id, true);
	}
	
	/// <summary>
	/// Null until the first AddEntry.
	/// </summary>
	public List<Entry> GetAllEntries() {
		return _entries;
	}
	
	public void SetLockVisible(string id, bool visible) {
		_entries[GetEntryNum(id)].lockObject.SetActiveRecursively(visible);
	}
	
	void Update() {
		if(_step == 0) return;
		
		if(isEnabled && Input.GetMouseButtonDown(0) && Physics.Raycast(rayCam.ScreenPointToRay(Input.mousePosition), 100, layerMask)) {
			_isDragging = true;
			_dragStartX = Input.mousePosition.x;
		}
		
		if(_isDragging) {
			// A full screen width turns the wheel once round; a swipe to the left brings the next
			// entry to the front.
			float moved = Input.mousePosition.x - _dragStartX;
			_targetAngle = -_turn * _step + moved / Screen.width * 360f;
			if(Input.GetMouseButtonUp(0) || !isEnabled) {
				_isDragging = false;
				OnRelease(moved);
			}
		}
		
		_angle = Mathf.Lerp(_angle, _targetAngle, Time.deltaTime * 10f);
		transform.localRotation = Quaternion.Euler(0, _angle, 0);
	}
	
	/// <summary>
	/// Released within 10 pixels of the press it is a tap; otherwise the wheel settles on the
	/// nearest entry.
	/// </summary>
	private void OnRelease(float moved) {
		if(Mathf.Abs(moved) < 10f) {
			_targetAngle = -_turn * _step;
			if(isEnabled && onEntrySelected != null) onEntrySelected(GetSelected());
			return;
		}
		int turn = Mathf.RoundToInt(-_targetAngle / _step);
		_targetAngle = -turn * _step;
		if(turn != _turn) {
			_turn = turn;
			if(onEntryChanged != null) onEntryChanged(GetSelected());
		}
	}
}
