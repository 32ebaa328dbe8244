/*
 * Builds a banner from the Messages/TextMessage prefab and animates it when Show is called. The
 * lines slide in, the text pops in and slowly grows, and after the given time Hide slides the
 * lines out, shrinks the text, raises completion through the base Hide and destroys the object.
 * MODE picks which slides run: START only slides in, END only slides out, MIDDLE does neither and
 * NORMAL does both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TextMessage : Message {
	private string _message;
	private float _time;
	private AudioClip _audioClip;
	
	private GameObject _gfx;
	private Transform _leftLines;
	private Transform _rightLines;
	private SpriteText _text;
	
	private MODE _mode;
	
	public enum MODE {
		NORMAL,
		START,
		END,
		MIDDLE
	}
	
	public void Build(string pMessage, float pTime, AudioClip pAudioClip, MODE pMode) {
		_message = pMessage;
		_time = pTime;
		_audioClip = pAudioClip;
		_mode = pMode;
		
		_gfx = Instantiate(Resources.Load("Messages/TextMessage", typeof(GameObject))) as GameObject;
		_gfx.transform.parent = transform;
		// Children are matched by name; any that aren't found stay null, which SetLinePos
		// tolerates.
		foreach(Transform item in _gfx.transform) {
			switch(item.name) {
				case("Message"): _text = (SpriteText)item.gameObject.GetComponent("SpriteText"); break;
				case("RightLines"): _rightLines = item; break;
				case("LeftLines"): _leftLines = item; break;
			}
		}
		
		_gfx.SetActiveRecursively(false);
	}
	
	public override void Show() {
		StartCoroutine("InternalShow");
	}
	
	private IEnumerator InternalShow() {
		_gfx.SetActiveRecursively(true);
		_text.Text = _message;
		_text.gameObject.SetActiveRecursively(false);
		
		if(_mode == MODE.NORMAL || _mode == MODE.START) {
			SetLinePos(0);
		}
		if(_mode == MODE.END || _mode == MODE.MIDDLE) {
			SetLinePos(1);
		}
		
		if(_audioClip != null) {
			AudioManager.Instance.Play("Message: " + _gfx.GetInstanceID(), _audioClip);
		}
		
		if(_mode == MODE.NORMAL || _mode == MODE.START) {
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to",1,"time",1.0f,"easetype","linear","onupdate","SetLinePos"));
			yield return new WaitForSeconds(0.25f);
		}
		
		_text.transform.localScale = Vector3.zero;
		_text.gameObject.SetActiveRecursively(true);
		iTween.ScaleTo(_text.gameObject, iTween.Hash("scale", Vector3.one,"delay",0.0f, "time",0.25f,"easetype","linear"));
		yield return new WaitForSeconds(0.01f);
		// This tween waits 0.24s, about when the 0.25s pop-in ends, then grows the text to 1.3
		// times its size over 20 seconds.
		iTween.ScaleTo(_text.gameObject, iTween.Hash("scale", Vector3.one*1.3f,"delay",0.24f, "time",20.0f,"easetype","linear"));
		// Example: a time of 3 starts Hide about 2.5 seconds after the text appears.
		yield return new WaitForSeconds(_time-0.5f);
		
		Hide();
	}
	
	public override void Hide() {
		StartCoroutine("InternalHide");
	}
	
	private IEnumerator InternalHide() {
		// Hide can be called while InternalShow is still waiting; stopping it by name keeps that
		// wait from calling Hide again.
		StopCoroutine("InternalShow");
		
		if(_mode == MODE.NORMAL || _mode == MODE.END) {
			iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 2,"time",1.0f,"easetype","linear","onupdate","SetLinePos"));
		}
		yield return new WaitForSeconds(0.5f);
		
		if(_text != null) {
			iTween.ScaleTo(_text.gameObject, iTween.Hash("scale", Vector3.zero,"delay",0.0f, "time",0.25f,"easetype","easeInBack"));
		}
		yield return new WaitForSeconds(0.2f);
		
		// START skips this extra second, so its completion is raised a second sooner.
		if(_mode != MODE.START) {
			yield return new WaitForSeconds(1);
		}
		
		base.Hide();
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Same curve as Message1's lines but with a spread of 50, so pos 0 puts them at -52 and 52.
	/// </summary>
	private void SetLinePos(float pos) {
		if(_leftLines == null || _rightLines == null) return;
		
		float x = 1.0f - Mathf.Pow(1.0f - pos, 4.0f);
			
		x = 1 - x;
		x *= 50;
		
		if(pos < 1) {
			_leftLines.localPosition = new Vector3(-x - 2, 0, 0);
			_rightLines.localPosition = new Vector3(x + 2, 0, 0);
		}
		else {
			_leftLines.localPosition = new Vector3(x - 2, 0, 0);
			_rightLines.localPosition = new Vector3(-x + 2, 0, 0);
		}
	}
}
