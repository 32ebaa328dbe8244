using UnityEngine;
using System.Collections;

/// <summary>
/// Plain class singleton, so Update does nothing unless some MonoBehaviour calls it every frame,
/// after FPSCounter.Update.
/// </summary>
public class QualityManager
{
	
	private UnityEngine.QualityLevel _quality;
	private bool _canAutoChangeQuality = true;
	
	private float _autoChangeCounter = 0;
	
	#region singleton

	private static QualityManager _instance;
	
	public QualityManager()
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
	public static QualityManager Instance
	{
		get
		{
			if (_instance == null)
				new QualityManager();
			
			return _instance;
		}
	}
	
	#endregion
	
	private void Construct()
	{
		LocalSetQuality(QualitySettings.currentLevel);
	}
	
	public void Update()
	{
		if(_canAutoChangeQuality == true)
		{
			// Fps only changes every half second, so this reads the last finished interval.
			if(FPSCounter.Instance.Fps < 20)
			{
				_autoChangeCounter += Time.deltaTime;
				
				// Quality drops one level after more than 4 seconds in a row below 20 FPS, then
				// the count starts over, so a long slowdown keeps dropping a level every 4
				// seconds.
				if(_autoChangeCounter > 4)
				{
					DecreaseQuality ();
					_autoChangeCounter = 0;
				}
			}
			else
			{
				_autoChangeCounter = 0;	
			}
		}
	}
	
	public void SetQuality(UnityEngine.QualityLevel pQuality)
	{
		// A manual choice switches automatic lowering off until EnableAutoChange is called.
		DisableAutoChange ();
		LocalSetQuality(pQuality);
		Beltalix.uFuga.Storage.settings.Set("Quality", (int)pQuality);
	}
	
	public void ResetQuality()
	{
		// Turns automatic changes off and applies the stored level to the cameras again.
		SetQuality(_quality);
	}
	private void LocalSetQuality(UnityEngine.QualityLevel pQuality)
	{
		_quality = pQuality;
		QualitySettings.currentLevel = _quality;
		UpdateCameraScripts(pQuality);
		if(onQualityChanged != null) onQualityChanged();
	}
	
	public void DisableAutoChange()
	{
		_canAutoChangeQuality = false;	
	}
	
	public void EnableAutoChange()
	{
		_canAutoChangeQuality = true;
	}
	
	public void DecreaseQuality()
	{
		// DecreaseLevel leaves the level as it is at the lowest level, and the camera scripts are
		// still reapplied.
		QualitySettings.DecreaseLevel();
		LocalSetQuality(QualitySettings.currentLevel);
	}
	
	public void IncreaseQuality()
	{
		QualitySettings.IncreaseLevel();
		LocalSetQuality(QualitySettings.currentLevel);
	}
	
	public void UpdateCameraScripts(UnityEngine.QualityLevel pQuality)
	{
		// Only objects tagged MainCamera are changed; effects on other cameras keep their state.
		GameObject[] cameraObjects = GameObject.FindGameObjectsWithTag("MainCamera");
		
		foreach(GameObject cameraObject in cameraObjects)
		{
			// Disable all camera scripts to start with
			foreach(string cameraScript in GetCameraScripts())
			{
				SetCameraScriptOnCamera(cameraObject, cameraScript, false);
			}
			
			// Enable only the camera scripts that are allowed for the passed in quality rank
			foreach(string cameraScript in GetCameraScriptsForQuality(pQuality))
			{
				SetCameraScriptOnCamera(cameraObject, cameraScript, true);
			}
		}
	}
	
	private void SetCameraScriptOnCamera(GameObject pCamera, string pCameraScript, bool pEnabled)
	{
		// Looks the component up by its type name; names with no component on the camera are
		// skipped.
		Behaviour cameraScript = pCamera.GetComponent(pCameraScript) as Behaviour;
		if(cameraScript)
		{
			cameraScript.enabled = pEnabled;
		}
	}
	
	private ArrayList GetCameraScriptsForQuality(UnityEngine.QualityLevel pQuality)
	{
		ArrayList cameraScripts = new ArrayList();
		int quality = GetQualityNumber(pQuality);
	
		// The checks add up from the lowest level, so each level keeps all effects of the levels
		// below it.
		if(quality >= GetQualityNumber(UnityEngine.QualityLevel.Fastest))
		{
			// If we are low power mode no additional scripts are allowed
		}
		if(quality >= GetQualityNumber(UnityEngine.QualityLevel.Fast))
		{
			// Allow the color correction scripts
			cameraScripts.Add("ColorCorrectionCurves");
			cameraScripts.Add("ColorCorrectionEffect");
			cameraScripts.Add("ContrastEnhance");
			cameraScripts.Add("ContrastStretchEffect");
			cameraScripts.Add("SepiaToneEffect");
			cameraScripts.Add("GrayscaleEffect");
		}
		if(quality >= GetQualityNumber(UnityEngine.QualityLevel.Simple))
		{
			cameraScripts.Add("Vignetting");
		}
		if(quality >= GetQualityNumber(UnityEngine.QualityLevel.Good))
		{
			// Allow the remaining effects, less intensive effects
			cameraScripts.Add("BloomAndFlares");
			cameraScripts.Add("BlurEffect");
			cameraScripts.Add("MotionBlur");
		}
		// Beautiful and up enable every known script, including ones not listed above.
		if(quality >= GetQualityNumber(UnityEngine.QualityLevel.Beautiful))
		{
			// Allow the remaining effects, more intensive effects
			return GetCameraScripts();
		}
		if(quality >= GetQualityNumber(UnityEngine.QualityLevel.Fantastic))
		{
			// Allow the remaining effects, more intensive effects
			return GetCameraScripts();
		}
		
		return cameraScripts;
	}
	
	/// <summary>
	/// Gets the list of all known camera scripts applied to the main camera. <br />
	/// If another camera script is used it needs to be added here. <br />
	/// 
	/// It is assumed that all camera scripts are applied to the main camera.
	/// </summary>
	private ArrayList GetCameraScripts()
	{
		ArrayList cameraScripts = new ArrayList();
		cameraScripts.Add("BloomAndFlares");
		cameraScripts.Add("BlurEffect");
		cameraScripts.Add("ColorCorrectionCurves");
		cameraScripts.Add("ColorCorrectionEffect");
		cameraScripts.Add("ContrastEnhance");
		cameraScripts.Add("ContrastStretchEffect");
		cameraScripts.Add("Crease");
		cameraScripts.Add("DepthOfField");
		cameraScripts.Add("EdgeBlurEffectNormals");
		cameraScripts.Add("EdgeDetectEffect");
		cameraScripts.Add("EdgeDetectEffectNormals");
		cameraScripts.Add("Fisheye");
		cameraScripts.Add("GlowEffect");
		cameraScripts.Add("GrayscaleEffect");
		cameraScripts.Add("MotionBlur");
		cameraScripts.Add("NoiseEffect");
		cameraScripts.Add("SepiaToneEffect");
		cameraScripts.Add("SSAOEffect");
		cameraScripts.Add("SunShafts");
		cameraScripts.Add("TwirlEffect");
		cameraScripts.Add("Vignetting");
		cameraScripts.Add("VortexEffect");
		
		return cameraScripts;
	}
	
	/// <summary>
	/// Any value not listed here maps to 0, the lowest level, and gets no extra effects.
	/// </summary>
	public int GetQualityNumber(UnityEngine.QualityLevel pQuality)
	{
		switch(pQuality)
		{
			case UnityEngine.QualityLevel.Fastest:
				return 0;
			case UnityEngine.QualityLevel.Fast:
				return 1;
			case UnityEngine.QualityLevel.Simple:
				return 2;
			case UnityEngine.QualityLevel.Good:
				return 3;
			case UnityEngine.QualityLevel.Beautiful:
				return 4;
			case UnityEngine.QualityLevel.Fantastic:
				return 5;
		}
		
		return 0;
	}

	public delegate void QualityChangedHandler();
	public static event QualityChangedHandler onQualityChanged;
	
	/// <summary>
	/// Applies the level last chosen through SetQuality, if any.
	/// </summary>
	public static void LoadQuality()
	{
		if(Beltalix.uFuga.Storage.settings.Has("Quality"))
		{
			Instance.SetQuality((UnityEngine.QualityLevel)Beltalix.uFuga.Storage.settings.GetInt("Quality"));
		}
	}
	
	public static UnityEngine.QualityLevel GetQuality()
	{
		return Instance._quality;
	}
	
	/// <summary>
	/// The level above, wrapping from Fantastic back to Fastest.
	/// </summary>
	public static UnityEngine.QualityLevel GetNextQuality(UnityEngine.QualityLevel pQuality)
	{
		return (UnityEngine.QualityLevel)((Instance.GetQualityNumber(pQuality) + 1) % 6);
	}
}
