/*
 * Drags a container transform by raycasting the mouse against layerMask colliders, and eases the
 * container toward a clamped target each frame. On release the target snaps to a multiple of
 * snapSpacing no more than one page from where the drag began, and a quick flick moves one page.
 * Update reads input, moves the container, derives the current page into snapPosition, plays a
 * click for each two units of travel and, after autoScroll idle seconds, sweeps the target back
 * and forth through JumpToPosition.
 */
using UnityEngine;
using System.Collections;

public class IOSDragger : MonoBehaviour
{
	/// <summary>
	/// Time of the last release; it is pushed far into the future while dragging so auto-scroll
	/// cannot start mid-drag.
	/// </summary>
	private float _autoScrollTimer;
	private Vector2 _autoScrollPos;
	
	/// <summary>
	/// Idle seconds before the auto sweep starts; 0 turns it off.
	/// </summary>
	public float autoScroll = 0;
	
	public AudioClip clickSound;
	
	public bool isEnabled = true;
	
	/// <summary>
	/// A locked axis keeps the container's current value, and locking one axis makes the auto sweep
	/// run along the other.
	/// </summary>
	public bool lockX;
	public bool lockY;
	
	public Camera rayCam;
	public Ray ray;
	public RaycastHit hit;
	public LayerMask layerMask;
	public Transform dragContainer;
	
	private bool _autoScrollSetup = true;
	private int _autoScrollDir = 1;
	
	private bool _isDragging;
		
	private Vector3 _lastClickPos = Vector3.zero;
	private float _clickDistance = 2.0f;
	
	private float _dragSpeed;
	
	/// <summary>
	/// A 0 on an axis means no snapping there and bounds in local units; otherwise the bounds are
	/// page indices scaled by this spacing. Example: spacing.x 10 with xBounds (-4, 0) clamps x to
	/// -40..0.
	/// </summary>
	public Vector2 snapSpacing = Vector2.zero;
	public Vector2 xBounds = Vector2.zero;
	public Vector2 yBounds = Vector2.zero;
	
	private Vector2 snapPosition = Vector2.zero;
	private Vector2 _startSnapPosition = Vector2.zero;
	
	/// <summary>
	/// Offset from the container to the grabbed hit point, so the grabbed point stays under the
	/// cursor.
	/// </summary>
	private Vector3 _startDragVector = Vector3.zero;
	private Vector3 _targetDragVector = Vector3.zero;
	/// <summary>
	/// Previous target minus the new one, so its sign is opposite to the last frame's drag
	/// direction; OnRelease reads it as the flick.
	/// </summary>
	private Vector3 _deltaDragVector = Vector3.zero;
	private float _activeDragSpeed = 10;
	private float _passiveDragSpeed = 5;
	
	private Vector2 _startIndex = Vector2.zero;
	
	protected ArrayList _orgObjs;
	
	private void Awake() {
		// Starts the target at the container's current position so the first frames don't ease it
		// toward the origin; dragContainer must already be set here.
		_targetDragVector = new Vector3(dragContainer.localPosition.x, dragContainer.localPosition.y, dragContainer.localPosition.z);
	}
	
	/// <summary>
	/// jumpPosition is in pages on a spaced axis. Example: spacing.x 10 and xBounds (-4, 0) turn a
	/// jump x of -2 into a target x of -20, and a jump x of -6 clamps to -40. With doEase false the
	/// container moves at once; otherwise Update eases it there.
	/// </summary>
	public void JumpToPosition(Vector2 jumpPosition, bool doEase) {
		Vector3 jumpVector = new Vector3(jumpPosition.x, jumpPosition.y);
		
		float newX = 0;
		if(snapSpacing.x == 0) {
			newX = Mathf.Max(xBounds.x, Mathf.Min(xBounds.y, jumpVector.x));
		}
		else {
			newX = Mathf.Max(xBounds.x * snapSpacing.x, Mathf.Min(xBounds.y * snapSpacing.x, jumpVector.x * snapSpacing.x));
		}
		
		float newY = 0;
		if(snapSpacing.y == 0) {
			newY = Mathf.Max(yBounds.x, Mathf.Min(yBounds.y, jumpVector.y));
		}
		else {
			newY = Mathf.Max(yBounds.x * snapSpacing.y, Mathf.Min(yBounds.y * snapSpacing.y, jumpVector.y * snapSpacing.y));
		}
		
		_targetDragVector = new Vector3(newX, newY, _targetDragVector.z);
		
		if(!doEase) {
			dragContainer.localPosition = _targetDragVector;
		}
	}
	
	private void Update () {
		if(rayCam == null || dragContainer == null) return;
		if(isEnabled) {
			if(Input.GetMouseButtonDown(0) && !_isDragging) {
				ray = rayCam.ScreenPointToRay(Input.mousePosition);
				if(Physics.Raycast(ray, out hit, 100, layerMask)) {
					_startDragVector = hit.point - dragContainer.localPosition;
					_startIndex = new Vector2(snapPosition.x, snapPosition.y);
					_startSnapPosition = snapPosition;
					_isDragging = true;
					// Resetting the click reference keeps travel from before the press from firing
					// a click.
					_lastClickPos = dragContainer.localPosition;
					_autoScrollTimer = Time.time + 9999999f;
				}
			}
		}
		else {
			// While disabled this runs every frame, so the target keeps re-snapping and a positive
			// autoScroll never elapses.
			OnRelease();
		}
		
		if(Input.GetMouseButtonUp(0)) {
			OnRelease();
		}
		
		if(_isDragging) {
			ray = rayCam.ScreenPointToRay(Input.mousePosition);
			if(Physics.Raycast(ray, out hit, 100, layerMask)) {
				Vector3 targetVector = new Vector3(hit.point.x, hit.point.y, hit.point.z);
				_deltaDragVector = _targetDragVector - (targetVector - _startDragVector);
				_targetDragVector = targetVector - _startDragVector;
			}
			else {
				// Moving the cursor off every layerMask collider ends the drag as a release.
				OnRelease();
			}
			
			_dragSpeed = Mathf.Lerp(_dragSpeed, _activeDragSpeed, Time.deltaTime * 10);
		}
		else {
			_dragSpeed = Mathf.Lerp(_dragSpeed, _passiveDragSpeed, Time.deltaTime * 10);
		}
		
		UpdateDragVector(_targetDragVector);
		dragContainer.localPosition = Vector3.Lerp(dragContainer.localPosition, _targetDragVector, Time.deltaTime * _dragSpeed);
		
		// An axis with a snapSpacing of 0 never snaps and stays at page 0.
		snapPosition = new Vector2(snapSpacing.x == 0 ? 0 : Mathf.Round(dragContainer.localPosition.x / snapSpacing.x), snapSpacing.y == 0 ? 0 : Mathf.Round(dragContainer.localPosition.y / snapSpacing.y));
		
		// Example: the container moving from x 0 to x 2.5 passes 2.0, so one click plays and 2.5
		// becomes the new reference.
		if(Vector3.Distance(_lastClickPos, dragContainer.localPosition) > _clickDistance) {
			Click();
			_lastClickPos = dragContainer.localPosition;
		}
		
		UpdateAutoScroll();
	}
	
	private void UpdateDragVector(Vector3 updateVector) {
		// Unlike JumpToPosition, updateVector is already in local units, so only the bounds are
		// scaled by the spacing.
		float newX = 0;
		if(snapSpacing.x == 0) {
			newX = Mathf.Max(xBounds.x, Mathf.Min(xBounds.y, updateVector.x));
		}
		else {
			newX = Mathf.Max(xBounds.x * snapSpacing.x, Mathf.Min(xBounds.y * snapSpacing.x, updateVector.x));
		}
		
		float newY = 0;
		if(snapSpacing.y == 0) {
			newY = Mathf.Max(yBounds.x, Mathf.Min(yBounds.y, updateVector.y));
		}
		else {
			newY = Mathf.Max(yBounds.x * snapSpacing.y, Mathf.Min(yBounds.y * snapSpacing.y, updateVector.y));
		}
		
		_targetDragVector = new Vector3(newX, newY, dragContainer.localPosition.z);
		
		if(lockX) _targetDragVector.x = dragContainer.localPosition.x;
		if(lockY) _targetDragVector.y = dragContainer.localPosition.y;
	}
	
	/// <summary>
	/// Example with spacing.x 10: a drag begun on page -1 that ends at x -14 with delta.x 0.3
	/// rounds to page -1, the flick makes it -2, the clamp to -2..0 keeps it, and the target
	/// becomes -20. A delta under 0.05 keeps the rounded page.
	/// </summary>
	private void OnRelease() {
		_isDragging = false;
		if(snapSpacing.x != 0) {
			if(_deltaDragVector.x >= 0.05f) {
				snapPosition.x--;
			}
			else if(_deltaDragVector.x <= -0.05f) {
				snapPosition.x++;
			}
			snapPosition.x = Mathf.Min(_startSnapPosition.x + 1, Mathf.Max(_startSnapPosition.x - 1, snapPosition.x));
			_targetDragVector.x = snapPosition.x * snapSpacing.x;
			_deltaDragVector.x = 0;
		}
		
		if(snapSpacing.y != 0) {
			if(_deltaDragVector.y >= 0.05f) {
				snapPosition.y--;
			}
			else if(_deltaDragVector.y <= -0.05f) {
				snapPosition.y++;
			}
			snapPosition.y = Mathf.Min(_startSnapPosition.y + 1, Mathf.Max(_startSnapPosition.y - 1, snapPosition.y));
			_targetDragVector.y = snapPosition.y * snapSpacing.y;
			_deltaDragVector.y = 0;
		}
		
		// Only a change of x page calls Snap and moves the start index.
		if(_startIndex.x != snapPosition.x) {
			Snap();
			_startIndex.x = snapPosition.x;
			_startIndex.y = snapPosition.y;
		}
		ResetAutoScroll();
	}

	private void Snap() {
	}
	
	public void OnDotButton(int index) {
		// Dot indices are negated into pages, so dot 2 jumps to x page -2.
		JumpToPosition(new Vector2(-index, 0), true);
	}
	
	public void TweenIn() {
	}
	
	public void TweenOut() {
	}
	
	public Vector2 GetSnapPosition() {
		return snapPosition;
	}

	public bool IsDragging() {
		return _isDragging;
	}
	
	/// <summary>
	/// Finds obj's record by linear search; the first call for a transform stores its current local
	/// position, scale and euler rotation, and later calls return that record even after the
	/// transform moves.
	/// </summary>
	private OrgObjectValue GetOriginalPositionFor(Transform obj) {
		if(_orgObjs == null) {
			_orgObjs = new ArrayList();
		}
		
		foreach(OrgObjectValue v in _orgObjs) {
			if(v.obj == obj) {
				return v;
			}
		}
		
		OrgObjectValue newOrg = new OrgObjectValue();
		newOrg.obj = obj;
		newOrg.position = new Vector3(obj.localPosition.x, obj.localPosition.y, obj.localPosition.z);
		newOrg.scale = new Vector3(obj.localScale.x, obj.localScale.y, obj.localScale.z);
		newOrg.rotation = new Vector3(obj.localRotation.eulerAngles.x, obj.localRotation.eulerAngles.y, obj.localRotation.eulerAngles.z);
		_orgObjs.Add(newOrg);
		
		return newOrg;
	}
	
	public class OrgObjectValue {
		public Transform obj;
		public Vector3 position;
		public Vector3 scale;
		public Vector3 rotation;
	}
	
	private void Click() {
		AudioManager.Instance.Play("dragClick", clickSound);
	}
	
	private void ResetAutoScroll() {
		_autoScrollTimer = Time.time;
		_autoScrollDir = 1;
		_autoScrollSetup = true;
	}
	
	private void UpdateAutoScroll() {
		if(autoScroll == 0) return;
		
		if(Time.time - _autoScrollTimer > autoScroll) {
			if(_autoScrollSetup) {
				// Starts the sweep from the current target the first time after each reset, in
				// JumpToPosition's units: pages on an axis with a snapSpacing.
				_autoScrollPos = new Vector2(snapSpacing.x == 0 ? _targetDragVector.x : _targetDragVector.x / snapSpacing.x, snapSpacing.y == 0 ? _targetDragVector.y : _targetDragVector.y / snapSpacing.y);
				_autoScrollSetup = false;
			}
			
			if(lockX) {
				// The sweep and the bounds are both in pages when snapSpacing makes them page
				// indices.
				if(_autoScrollDir == -1 && _autoScrollPos.y < yBounds.x - 2) {
					_autoScrollDir = 1;
				}
				if(_autoScrollDir == 1 && _autoScrollPos.y > yBounds.y + 2) {
					_autoScrollDir = -1;
				}
				
				_autoScrollPos.y += 1.0f * _autoScrollDir * Time.deltaTime;
			}
			if(lockY) {
				if(_autoScrollDir == -1 && _autoScrollPos.x < xBounds.x - 2) {
					_autoScrollDir = 1;
				}
				if(_autoScrollDir == 1 && _autoScrollPos.x > xBounds.y + 2) {
					_autoScrollDir = -1;
				}
				
				_autoScrollPos.x += 1.0f * _autoScrollDir * Time.deltaTime;
			}
			
			JumpToPosition(new Vector2(_autoScrollPos.x, _autoScrollPos.y), true);
		}
	}
}
