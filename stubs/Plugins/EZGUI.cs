// Stands in for EZ GUI's SpriteText, PackedSprite and UIButton: labels laid out in local units, tints kept, buttons tapped by the host.
using System.Reflection;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public float characterSize = 1f;
	public float lineSpacing = 1.1f;
	public Color color = Color.white;
	public Vector3 screenPos;

	public string Text { get { return text; } set { text = value; } }
	public void SetLineSpacing(float s) { lineSpacing = s; }
	public void SetColor(Color c) { color = c; }

	// Upper-left anchored: one characterSize per glyph across, characterSize * lineSpacing per line down.
	public Vector3 TopLeft { get { return Vector3.zero; } }
	public Vector3 BottomRight
	{
		get
		{
			string[] lines = text.Split('\n');
			int w = 0;
			foreach (string l in lines) w = Mathf.Max(w, l.Length);
			return new Vector3(w * characterSize, -lines.Length * characterSize * lineSpacing, 0);
		}
	}
}

public class PackedSprite : MonoBehaviour
{
	public Color color = Color.white;
	public void SetColor(Color c) { color = c; }
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT { TAP }
}

public class UIButton : MonoBehaviour
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	public string text = "";
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public AudioSource soundOnClick;
	public Vector3 screenPos;
	public CONTROL_STATE controlState;

	// The label is the SpriteText on the button or under it.
	public string Text
	{
		get { return text; }
		set { text = value; SpriteText s = (SpriteText)GetComponentInChildren(typeof(SpriteText)); if (s != null) s.Text = value; }
	}

	public virtual void Start() { if (text.Length > 0) Text = text; }
	public void SetState(int s) { controlState = (CONTROL_STATE)s; }
	public virtual void SetControlState(CONTROL_STATE s) { SetState((int)s); }
	protected virtual void PlayClickSound() { if (soundOnClick != null) soundOnClick.Play(); }

	// Host side: a finger taps the button (press, release over it, then lift away).
	public void Tap()
	{
		if (this == null || !gameObject.active) return;
		SetControlState(CONTROL_STATE.OVER);
		SetControlState(CONTROL_STATE.ACTIVE);
		PlayClickSound();
		if (scriptWithMethodToInvoke != null)
			for (System.Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(methodToInvoke, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
				if (m != null) { m.Invoke(scriptWithMethodToInvoke, null); break; }
			}
		SetControlState(CONTROL_STATE.NORMAL);
	}
}
