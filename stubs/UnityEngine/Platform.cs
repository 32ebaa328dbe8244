// Stand-in for Unity's Java bridge (AndroidJavaClass) and web requests (WWW, WWWForm): there is no Java VM and no network here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	// Logs each call instead of reaching the Java class.
	public class AndroidJavaClass
	{
		readonly string _className;

		public AndroidJavaClass(string className)
		{
			_className = className;
			Debug.Log("AndroidJavaClass " + className);
		}

		public void CallStatic(string methodName, params object[] args) =>
			Debug.Log("AndroidJavaClass " + _className + "." + methodName + "(" + string.Join(", ", args) + ")");
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

		// application/x-www-form-urlencoded, as Unity posts it.
		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
	}

	// Nothing is sent.
	public class WWW
	{
		public readonly string url;

		public WWW(string url) { this.url = url; }
	}
}
