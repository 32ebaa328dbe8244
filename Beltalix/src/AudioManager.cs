using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays clips by id, one AudioSource per id on its own object tagged with an AudioObject; playing
/// an id again replaces its source. Sources without a parent are kept across scene loads; finished
/// ones are removed when the next one starts. Muting a type mutes its playing and new sources.
/// </summary>
public class AudioManager
{
	private Dictionary<string, AudioSource> _sources = new Dictionary<string, AudioSource>();
	private bool _isSoundMuted = false;
	private bool _isMusicMuted = false;
	
	#region singleton
	
	private static AudioManager _instance;
	
	public static AudioManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new AudioManager();
			
			return _instance;
		}
	}
	
	#endregion
	
	public void Play(string pId, AudioClip pClip)
	{
		Create(pId, pClip, AudioObject.TYPE.SOUND, false, null);
	}
	
	public void Play(string pId, AudioClip pClip, Transform pParent)
	{
		Create(pId, pClip, AudioObject.TYPE.SOUND, false, pParent);
	}
	
	public void Play(string pId, AudioClip[] pClips)
	{
		Play(pId, RandomClip(pClips));
	}
	
	public void Play(string pId, AudioClip[] pClips, Vector3 pPosition)
	{
		Create(pId, RandomClip(pClips), AudioObject.TYPE.SOUND, false, null).transform.position = pPosition;
	}
	
	public void Play(string pId, AudioClip[] pClips, Transform pParent)
	{
		Play(pId, RandomClip(pClips), pParent);
	}
	
	public void PlayMusic(string pId, AudioClip pClip)
	{
		Create(pId, pClip, AudioObject.TYPE.MUSIC, true, null);
	}
	
	public void Loop(string pId, AudioClip pClip, Transform pParent)
	{
		Create(pId, pClip, AudioObject.TYPE.SOUND, true, pParent);
	}
	
	public void Stop(string pId)
	{
		AudioSource source = GetAudioSource(pId);
		if(source != null)
		{
			source.Stop();
			Object.Destroy(source.gameObject);
		}
		_sources.Remove(pId);
	}
	
	/// <summary>
	/// Null when the id never played, was stopped or its object is gone.
	/// </summary>
	public AudioSource GetAudioSource(string pId)
	{
		AudioSource source;
		if(_sources.TryGetValue(pId, out source) && source != null)
		{
			return source;
		}
		return null;
	}
	
	public bool IsSoundPlaying(string pId)
	{
		AudioSource source = GetAudioSource(pId);
		return source != null && source.isPlaying;
	}
	
	public void MuteSound()
	{
		SetMute(AudioObject.TYPE.SOUND, true);
	}
	
	public void UnmuteSound()
	{
		SetMute(AudioObject.TYPE.SOUND, false);
	}
	
	public void MuteMusic()
	{
		SetMute(AudioObject.TYPE.MUSIC, true);
	}
	
	public void UnmuteMusic()
	{
		SetMute(AudioObject.TYPE.MUSIC, false);
	}
	
	public bool IsSoundMuted()
	{
		return _isSoundMuted;
	}
	
	public bool IsMusicMuted()
	{
		return _isMusicMuted;
	}
	
	private AudioSource Create(string pId, AudioClip pClip, AudioObject.TYPE pType, bool pLoop, Transform pParent)
	{
		// Sources that have finished are cleared out as new ones start.
		foreach(string id in new List<string>(_sources.Keys))
		{
			if(id == pId || !IsSoundPlaying(id))
			{
				Stop(id);
			}
		}
		
		GameObject go = new GameObject("Audio " + pId);
		AudioObject audioObject = (AudioObject)go.AddComponent(typeof(AudioObject));
		audioObject.type = pType;
		AudioSource source = (AudioSource)go.AddComponent(typeof(AudioSource));
		source.clip = pClip;
		source.loop = pLoop;
		source.mute = pType == AudioObject.TYPE.SOUND ? _isSoundMuted : _isMusicMuted;
		
		if(pParent != null)
		{
			go.transform.parent = pParent;
			go.transform.localPosition = Vector3.zero;
		}
		else
		{
			Object.DontDestroyOnLoad(go);
		}
		
		source.Play();
		_sources[pId] = source;
		return source;
	}
	
	private void SetMute(AudioObject.TYPE pType, bool pMute)
	{
		if(pType == AudioObject.TYPE.SOUND)
		{
			_isSoundMuted = pMute;
		}
		else
		{
			_isMusicMuted = pMute;
		}
		
		foreach(AudioSource source in _sources.Values)
		{
			if(source != null && ((AudioObject)source.GetComponent(typeof(AudioObject))).type == pType)
			{
				source.mute = pMute;
			}
		}
	}
	
	private AudioClip RandomClip(AudioClip[] pClips)
	{
		return pClips[Random.Range(0, pClips.Length)];
	}
}
