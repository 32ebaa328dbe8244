using UnityEngine;

/// <summary>
/// One screen of the 3D menu, driven by a Menu3DManager: it comes in along a path from an
/// off-screen start (pathStart, relative to where it stands in the scene) to its shown position.
/// </summary>
public class Menu3DState : MonoBehaviour {
	
	public string id;
	public Vector3 pathStart = new Vector3(20f, 0, 0);
	
	protected Menu3DManager _manager;
	private Vector3 _shownPosition;
	
	public void Setup(Menu3DManager manager) {
		_manager = manager;
		_shownPosition = transform.localPosition;
		Init();
	}
	
	protected virtual void Init() {}
	
	/// <summary>
	/// 0 is the off-screen start and 1 the shown position; values outside are clamped, so the
	/// subclasses' offsets make them arrive or leave ahead of the manager's timing.
	/// </summary>
	public virtual void SetPathPercent(float value, bool returning) {
		transform.localPosition = Vector3.Lerp(_shownPosition + pathStart, _shownPosition, value);
	}
	
	public virtual void Show() {
		transform.localPosition = _shownPosition;
	}
	
	public virtual void Hide() {
		transform.localPosition = _shownPosition + pathStart;
	}
	
	public virtual void Enabled() {}
	
	public virtual void Disabled() {}
	
	public void SetupButton(UILanravexButton btn, string method) {
		btn.scriptWithMethodToInvoke = this;
		btn.methodToInvoke = method;
	}
}
