/*
 * Loads language files of name=text lines from Resources/Languages and looks up strings by name,
 * with optional string.Format parameters and per-platform overrides. The singleton loads "en" when
 * created. LoadLanguage replaces every string and falls back to fallbackLanguageId when the
 * requested file is missing. AddText inserts or overrides single entries until the next load
 * clears them.
 */
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;
using System;

namespace Beltalix
{
	public class LanguageManager
	{
		private static LanguageManager _instance;
		
		public string fallbackLanguageId = "en";
		
		private bool _hasLoadedLanguage = false;
		private Hashtable _languageList = new Hashtable();
		private string _platform;

		private LanguageManager()
		{
			LoadLanguage("en");
		}
		
		public static LanguageManager Instance
		{
			get{
				if(_instance == null){
					_instance = new LanguageManager();
				}
				return _instance;
			}
		}

		public void SetPlatform(string pPlatform)
		{
			_platform = pPlatform;
		}

		public void AddText(string pName, string pText)
		{
			if(_languageList.Contains(pName))
				_languageList.Remove(pName);
				
			_languageList.Add(pName, pText);
		}

		public string GetText(string pName, params object[] pParameters)
		{
			// A platform-prefixed key wins: with platform "P", GetText("title") reads "Ptitle" if
			// present. With no platform set, null concatenates as empty, so the plain key is
			// checked.
			if(_platform != string.Empty && _languageList.ContainsKey(_platform + pName))
			{
				pName = _platform + pName;
			}
			
			if(_languageList.ContainsKey(pName)){
				string text = (string)_languageList[pName];
				if(pParameters.Length > 0)
				{
					return string.Format(text, pParameters);
				}
				else
				{
					return text;
				}
			}else{
				// An unknown name yields the literal "ERROR" instead of throwing.
				return "ERROR";
			}
		}

		public bool LoadLanguage(string pLanguageId)
		{
			TextAsset textAsset = (TextAsset)Resources.Load("Languages/" + pLanguageId);
			if(textAsset == null)
			{
				// The fallback is tried once; asking for the fallback itself goes straight to the
				// error.
				if(pLanguageId != fallbackLanguageId)
				{
					uDebug.Log(uDebug.Level.WARNING, "Failed to load language \"{0}\", loading fallback language \"{1}\" instead", pLanguageId, fallbackLanguageId);
					pLanguageId = fallbackLanguageId;
					textAsset = (TextAsset)Resources.Load("Languages/" + pLanguageId);
				}
				
				if(textAsset == null)
				{
					uDebug.Log(uDebug.Level.ERROR, "Failed to load language \"{0}\", language strings will be wrong", pLanguageId);
					return false;
				}
			}
			
			ParseTextAsset(textAsset);
			uDebug.Log(uDebug.Level.INFO,"Loaded language \"{0}\" ok", pLanguageId);
			return true;
		}
		
		private void ParseTextAsset(TextAsset pTextAsset)
		{
			_languageList.Clear();
			char[] linesep = {'\n'};
			// Splitting only on '\n' leaves any '\r' at the end of each text.
			string[] lines = pTextAsset.text.Split(linesep);
			foreach(string line in lines)
			{
				// Empty lines, lines starting with '#', and lines without '=' are skipped.
				if(line.Length > 0 && line[0] != '#' && line.IndexOf('=') >= 0)
				{
					char[] c = {'='};
					// The name ends at the first '=' and the text keeps the rest, so "a=b=c"
					// stores "b=c" under "a". A repeated name keeps its last value.
					string name = line.Split(c)[0];
					string text = line.Split(c, 2)[1];
					_languageList[name] = text;
				}
			}
			
			_hasLoadedLanguage = true;
		}
		
		public bool IsLanguageSet
		{
			get{ return _hasLoadedLanguage; }
		}

		
	}
}
