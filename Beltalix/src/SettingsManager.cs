/*
 * Lazily created singleton keeping named values of any type in a list scanned linearly by exact,
 * case-sensitive name. AddSetting inserts or overwrites, while SetSetting only overwrites. The
 * typed getters return 0, false or an empty string for a missing name, but they unbox stored
 * values directly, so a type mismatch throws InvalidCastException.
 */
using System.Collections;
using UnityEngine;

public class SettingsManager
{
	
	ArrayList _settings;
	
	#region singleton
	
	private static SettingsManager _instance;
	
	public SettingsManager()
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
	public static SettingsManager Instance
	{
		get
		{
			if (_instance == null)
				new SettingsManager();
			
			return _instance;
		}
	}
	
	#endregion
	
	private void Construct()
	{
		_settings = new ArrayList();
	}
	
	public bool HasSetting(string pName)
	{
		if(GetSettingByName(pName) != null)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public void AddSetting(string pName, object pValue)
	{
		if(GetSettingByName(pName) == null)
		{
			_settings.Add(new Setting(pName, pValue));
		}
		else
		{
			// Updates the entry in place, so this method never creates a second entry with the
			// same name.
			GetSettingByName(pName).value = pValue;
		}
	}
	
	public void SetSetting(string pName, object pValue)
	{
		// A missing name leaves setting null, and the next line then throws
		// NullReferenceException.
		Setting setting = GetSettingByName(pName);
		
		setting.value = pValue;
	}
	
	public int GetInt(string pName)
	{
		if(GetSettingByName(pName) == null)
		{
			return 0;
		}
		
		// Unboxing needs the exact stored type: a stored 3 returns 3, but a stored 3f throws.
		return (int) GetSettingByName(pName).value;
	}
	
	public float GetFloat(string pName)
	{
		if(GetSettingByName(pName) == null)
		{
			return 0;
		}
		
		return (float) GetSettingByName(pName).value;
	}
	
	public string GetString(string pName)
	{
		if(GetSettingByName(pName) == null)
		{
			return string.Empty;
		}
		
		return (string) GetSettingByName(pName).value;
	}
	
	public bool GetBool(string pName)
	{
		if(GetSettingByName(pName) == null)
		{
			return false;
		}
		
		return (bool) GetSettingByName(pName).value;
	}
	
	public void RemoveSetting(string pName)
	{
		
	}
	
	private Setting GetSettingByName(string pName)
	{
		foreach(Setting setting in _settings)
		{
			// The first match wins; the method returns null when nothing matches.
			if(setting.name == pName)
			{
				return setting;
			}
		}
		
		return null;
	}
	
	private class Setting
	{
		
		public string name;
		public object value;
		
		public Setting (string pName, object pValue)
		{
			name = pName;
			value = pValue;
		}
		
	}
	
}
