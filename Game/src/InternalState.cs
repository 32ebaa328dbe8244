/*
 * Base for the states driven by InternalStateManager. Awake calls the virtual Init, and subclasses
 * override the TweenIn and TweenOut coroutines; the manager clears its tweening flags only when
 * CompleteTweenedIn or CompleteTweenedOut is called, so a tween that never calls them blocks
 * further state changes. It also records each transform's original local position, scale and
 * rotation on first request, and wires UIButton callbacks while scaling their screen positions to
 * the current screen.
 */
using UnityEngine;
using System.Collections;

public class InternalState : MonoBehaviour {
	
	public string id;
	
	public class OrgObjectValue {
		public Transform obj;
		public Vector3 position;
		public Vector3 scale;
		public Vector3 rotation;
	}
	
	protected InternalStateManager _manager;
	protected ArrayList _orgObjs;
	protected ArrayList _hideObjects;
	protected ArrayList _showObjects;
	
	void Awake() {
		Init();
	}
	
	public virtual void Init() {}
	
	public virtual IEnumerator TweenIn(float time) {
		yield return 0;
	}
	
	public virtual void CompleteTweenedIn() {
		// The loader is removed 0.1 s later only when no object named AutoQuality exists.
		if(GameObject.Find("AutoQuality") == null) {
			StartCoroutine("RemoveLoader");
		}
		OnTweenedIn();
		// The manager clears its tween-in flag here, after the state's own OnTweenedIn.
		_manager.TweenInComplete(this);
	}
	
	IEnumerator RemoveLoader() {
		yield return new WaitForSeconds(0.1f);
		Fuga.Instance.RemoveLoader();
	}
	
	public virtual void OnTweenedIn() {}
	
	public virtual IEnumerator TweenOut(float time) {
		yield return 0;
	}
	
	public virtual void CompleteTweenedOut() {
		OnTweenedOut();
		_manager.TweenOutComplete(this);
	}
	
	public virtual void OnTweenedOut() {}
	
	public virtual void SetManager(InternalStateManager manager) {
		_manager = manager;
	}
	
	/// <summary>
	/// Linear search by reference: the first call for a transform stores copies of its current
	/// values and later calls return that snapshot even after the transform has moved; rotation is
	/// kept as Euler angles.
	/// </summary>
	protected OrgObjectValue GetOriginalPositionFor(Transform obj) {
		if(_orgObjs == null) {
			_orgObjs = new ArrayList();
		}
		foreach(OrgObjectValue value in _orgObjs) {
			if(value.obj == obj) {
				return value;
			}
		}

		OrgObjectValue org = new OrgObjectValue();
		org.obj		= obj;
		org.position = new Vector3(obj.localPosition.x, obj.localPosition.y, obj.localPosition.z);
		org.scale 	= new Vector3(obj.localScale.x, obj.localScale.y, obj.localScale.z);
		org.rotation = new Vector3(obj.localRotation.eulerAngles.x, obj.localRotation.eulerAngles.y, obj.localRotation.eulerAngles.z);
		_orgObjs.Add(org);
		
		return org;
	}
	
	
	public void SetupButton(Transform btn, string method) {
		SetupButton((UIButton)btn.GetComponent("UIButton"), this, method);
	}
	
	public void SetupButton(UIButton btn, string method) {
		SetupButton(btn, this, method);
	}
	
	public void SetupButton(Transform btn, MonoBehaviour script, string method) {
		SetupButton((UIButton)btn.GetComponent("UIButton"), script, method);
	}
	
	public void SetupButton(UIButton btn, MonoBehaviour script, string method) {
		btn.scriptWithMethodToInvoke = script;
		btn.methodToInvoke = method;
		UpdateScreenPosition(btn);
	}
	
	public void UpdateScreenPosition(Transform btn) {
		UIButton b = (UIButton)btn.GetComponent("UIButton");
		if(b != null) {
			UpdateScreenPosition(b);
		}
		SpriteText s = (SpriteText)btn.GetComponent("SpriteText");
		if(s != null) {
			UpdateScreenPosition(s);
		}
	}
	
	public void UpdateScreenPosition(UIButton btn) {
		// Scale against a 640x960 reference using the smaller ratio, e.g. 1280x960 gives min(2, 1)
		// = 1. Each call multiplies the stored screenPos again.
		float scale = Mathf.Min(Screen.width / 640f, Screen.height / 960f);
		btn.screenPos = new Vector3(btn.screenPos.x * scale, btn.screenPos.y * scale, btn.screenPos.z);
	}
	
	public void UpdateScreenPosition(SpriteText btn) {
		float scale = Mathf.Min(Screen.width / 640f, Screen.height / 960f);
		btn.screenPos = new Vector3(btn.screenPos.x * scale, btn.screenPos.y * scale, btn.screenPos.z);
	}
	
	public void ResetButton(UIButton button) {
		button.SetState(0);
	}
	
}
