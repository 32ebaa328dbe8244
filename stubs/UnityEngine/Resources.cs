// Stands in for UnityEngine.Resources and TextAsset: assets the host registers, else Resources/<path>.txt beside the build as text.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) => Host.LoadResource(path);

		public static Object Load(string path, Type systemTypeInstance)
		{
			var asset = Load(path);
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}
}
