using UnityEngine;

/// <summary>
/// Update must be called once per frame, or Fps stays at the last value.
/// </summary>
public class FPSCounter
{
	private float _updateInterval = 0.5f;
	
	private float _accum = 0.0f; // FPS accumulated over the interval
	private int _frames = 0; // Frames drawn over the interval
	private float _timeleft; // Left time for current interval
	private float _fps;
	
	private float _fpsMax = 0;
	private float _fpsMin = 0;
	
	#region singleton
	
	private static FPSCounter _instance;
	
	public FPSCounter()
	{
		// if we already have an instance, don't go any further
		if(_instance != null) return;
		
		// if we don't have an instance, set it to this
		_instance = this;
		
		this.Construct();
	}
	
	/// <summary>
	/// Singleton's instance
	/// </summary>
	public static FPSCounter Instance
	{
		get
		{
			if (_instance == null)
				new FPSCounter();
			
			return _instance;
		}
	}
	
	#endregion
	
	private void Construct()
	{
		_timeleft = _updateInterval;
	}
	
	public void Update()
	{
		_timeleft -= Time.deltaTime;
		// Adds the frame rate of this frame, scaled by timeScale, so with timeScale at 0 (and so a
		// zero frame time) the reported FPS is 0.
		_accum += Time.deltaTime > 0 ? Time.timeScale/ Time.deltaTime : 0;
		++_frames;
		
		// Interval ended - start new interval
		if( _timeleft <= 0.0 )
		{
			// Average of the rates for each frame, for example 30 frames at 60 FPS in 0.5 s gives
			// 60.
			_fps = _accum/_frames;
			_timeleft = _updateInterval;
			_accum = 0.0f;
			_frames = 0;
			
			if(_fps > _fpsMax)
			{
				_fpsMax = _fps;
			}
			// 0 means no minimum yet, so the first finished interval always sets it.
			if(_fpsMin == 0 || _fps < _fpsMin)
			{
				_fpsMin = _fps;
			}
		}
	}
	
	public float Fps
	{
		get
		{
			return _fps;	
		}
	}
	
	public float FpsMax
	{
		get
		{
			return _fpsMax;
		}
	}
	
	public float FpsMin
	{
		get
		{
			return _fpsMin;
		}
	}
	
}
