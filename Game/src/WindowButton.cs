using UnityEngine;

/// <summary>
/// A menu window's button, on the same object as its UILanravexButton. A back button is also
/// pressed by the device back key while it is active and enabled.
/// </summary>
public class WindowButton : MonoBehaviour {
	
	public bool isBackButton;
	
	private UILanravexButton button {
		get { return (UILanravexButton)GetComponent("UILanravexButton"); }
	}
	
	public void Setup(MonoBehaviour script, string method) {
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
	}
	
	public void SetText(string text) {
		button.Text = text;
	}
	
	public void Enable() {
		button.Enable();
	}
	
	public void Disable() {
		button.Disable();
	}
	
	/// <summary>
	/// Back to the normal look; UILanravexButton also sends this when released or disabled.
	/// </summary>
	public void OnOut() {
		button.SetState((int)UIButton.CONTROL_STATE.NORMAL);
	}
	
	void Update() {
		if(isBackButton && button.isEnabled && Input.GetKeyDown(KeyCode.Escape)) {
			button.scriptWithMethodToInvoke.SendMessage(button.methodToInvoke);
		}
	}
}
