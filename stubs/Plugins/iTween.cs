// Stands in for iTween: each tween is a component on its target that the engine updates frame by frame.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInSine, easeOutSine, easeInOutSine, easeOutCubic, easeInQuart, easeOutQuart, easeOutExpo, easeInBack, easeOutBack, easeOutBounce, easeInOutBounce }

	Hashtable _args;
	string _kind;
	float _time, _delay, _elapsed, _last;
	bool _realtime, _local;
	EaseType _ease;
	float[] _from, _to;

	// Keys are kept lower-case: iTween matches them without regard to case.
	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		// An odd number of arguments silently drops the last one here, while iTween logs an error
		// and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		return h;
	}

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punch"); }
	public static void FadeTo(GameObject target, Hashtable args) { args["a"] = args["alpha"]; ColorTo(target, args); }

	// Children fade along; only the target's own tween calls back.
	public static void ColorTo(GameObject target, Hashtable args)
	{
		// Children are always included here, because no includechildren key is read; iTween leaves
		// them out when includechildren is false.
		foreach (Transform child in target.transform)
		{
			Hashtable c = (Hashtable)args.Clone();
			c["ischild"] = true;
			ColorTo(child.gameObject, c);
		}
		Launch(target, args, "color");
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents(typeof(iTween))) t.Dispose();
	}

	static float F(object o) { return Convert.ToSingle(o); }
	bool Flag(string key) { return _args.Contains(key) && (bool)_args[key]; }

	static void Launch(GameObject target, Hashtable args, string kind)
	{
		iTween t = (iTween)target.AddComponent(typeof(iTween));
		t._args = args;
		t._kind = kind;
		t._time = args.Contains("time") ? F(args["time"]) : 1f;
		t._delay = args.Contains("delay") ? F(args["delay"]) : 0f;
		t._realtime = t.Flag("ignoretimescale");
		t._local = t.Flag("islocal");
		object e = args["easetype"];
		t._ease = e == null ? EaseType.easeOutExpo : e is EaseType ? (EaseType)e : (EaseType)Enum.Parse(typeof(EaseType), (string)e, true);
		t._last = Time.realtimeSinceStartup;
	}

	void Update()
	{
		_elapsed += _realtime ? Time.realtimeSinceStartup - _last : Time.deltaTime;
		_last = Time.realtimeSinceStartup;
		if (_elapsed < _delay) return;
		if (_from == null) Begin();
		float p = _time > 0 ? Mathf.Clamp01((_elapsed - _delay) / _time) : 1f;
		Apply(p);
		if (p < 1) return;
		Dispose();
		// The message always carries null here and any oncompleteparams entry is ignored, while
		// iTween sends that value along; onstart and looptype are never read either.
		Call("oncomplete", null);
	}

	// Takes the start values when the delay is over; a newer tween of the same kind replaces a running one.
	void Begin()
	{
		foreach (iTween t in GetComponents(typeof(iTween)))
			if (t != this && t._from != null && t._kind == _kind && _kind != "value") t.Dispose();
		if (_kind == "value")
		{
			_from = new[] { F(_args["from"]) };
			_to = new[] { F(_args["to"]) };
			return;
		}
		string axes = "xyz";
		if (_kind == "color")
		{
			// Only a renderer's material colour is read and written here, so an object without a
			// renderer keeps its colour; iTween also tweens the colour of a GUITexture, GUIText or
			// Light.
			Color c = renderer != null ? renderer.material.color : Color.white;
			Color to = _args.Contains("color") ? (Color)_args["color"] : c;
			_from = new[] { c.r, c.g, c.b, c.a };
			_to = new[] { to.r, to.g, to.b, to.a };
			axes = "rgba";
		}
		else
		{
			Vector3 v = _kind == "move" ? (_local ? transform.localPosition : transform.position)
				: _kind == "rotate" ? (_local ? transform.localRotation.eulerAngles : transform.eulerAngles) : transform.localScale;
			string key = _kind == "move" ? "position" : _kind == "rotate" ? "rotation" : _kind == "punch" ? "amount" : "scale";
			Vector3 to = _args.Contains(key) ? (Vector3)_args[key] : v;
			_from = new[] { v.x, v.y, v.z };
			_to = new[] { to.x, to.y, to.z };
		}
		for (int i = 0; i < axes.Length; i++)
			if (_args.Contains(axes[i].ToString())) _to[i] = F(_args[axes[i].ToString()]);
		if (_kind == "rotate")
			for (int i = 0; i < 3; i++) _to[i] = _from[i] + Mathf.DeltaAngle(_from[i], _to[i]);
	}

	void Apply(float p)
	{
		float e = p >= 1 ? 1 : Ease(_ease, p);
		float[] v = new float[_from.Length];
		for (int i = 0; i < v.Length; i++)
			v[i] = _kind == "punch" ? _from[i] + (p >= 1 ? 0 : _to[i] * Mathf.Pow(2, -10 * p) * Mathf.Sin(p * 2 * Mathf.PI / 0.3f))
				: _from[i] + (_to[i] - _from[i]) * e;
		if (_kind == "value") { Call("onupdate", v[0]); return; }
		if (_kind == "color") { if (renderer != null) renderer.material.color = new Color(v[0], v[1], v[2], v[3]); return; }
		Vector3 w = new Vector3(v[0], v[1], v[2]);
		if (_kind == "move") { if (_local) transform.localPosition = w; else transform.position = w; }
		else if (_kind == "rotate") { if (_local) transform.localRotation = Quaternion.Euler(w); else transform.rotation = Quaternion.Euler(w); }
		else transform.localScale = w;
	}

	void Call(string key, object value)
	{
		if (!_args.Contains(key) || _args.Contains("ischild")) return;
		GameObject target = _args.Contains(key + "target") ? (GameObject)_args[key + "target"] : gameObject;
		target.SendMessage((string)_args[key], value, SendMessageOptions.DontRequireReceiver);
	}

	void Dispose()
	{
		enabled = false;
		Destroy(this);
	}

	static float Ease(EaseType e, float t)
	{
		switch (e)
		{
			case EaseType.linear: return t;
			case EaseType.easeInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2);
			case EaseType.easeInOutSine: return (1 - Mathf.Cos(t * Mathf.PI)) / 2;
			case EaseType.easeOutCubic: t--; return t * t * t + 1;
			case EaseType.easeInQuart: return t * t * t * t;
			case EaseType.easeOutQuart: t--; return 1 - t * t * t * t;
			case EaseType.easeInBack: return t * t * (2.70158f * t - 1.70158f);
			case EaseType.easeOutBack: t--; return t * t * (2.70158f * t + 1.70158f) + 1;
			case EaseType.easeOutBounce: return Bounce(t);
			case EaseType.easeInOutBounce: return t < 0.5f ? (1 - Bounce(1 - 2 * t)) / 2 : (1 + Bounce(2 * t - 1)) / 2;
			default: return 1 - Mathf.Pow(2, -10 * t); // easeOutExpo, iTween's default
		}
	}

	static float Bounce(float t)
	{
		if (t < 1 / 2.75f) return 7.5625f * t * t;
		if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
