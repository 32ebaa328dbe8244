using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Beltalix;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Every test class calls Fresh.Start() in its constructor: a fresh engine and fresh statics of the project's assemblies.
public static class Fresh
{
	static readonly string[] Project = { "Framework", "Game", "Plugins" };

	public static void Start()
	{
		if (Host.PlayerPrefsFile != null) File.Delete(Host.PlayerPrefsFile);
		Host.PlayerPrefsFile = null;
		Host.Reset();
		Host.Quiet = true;
		ResetStatics();
	}

	// The app quits (or just ends) and starts again on the same device: PlayerPrefs are kept through a file.
	public static void Restart(bool quit = true)
	{
		Host.PlayerPrefsFile ??= Path.GetTempFileName();
		if (quit) Host.Quit();
		Host.Reset();
		ResetStatics();
	}

	// Every static field back to its default first, then each static initializer again, so singletons start over.
	// (TypeInitializer.Invoke does not run an initializer twice on .NET 10, so a dynamic method calls it.)
	static void ResetStatics()
	{
		var types = AppDomain.CurrentDomain.GetAssemblies().Where(a => Project.Contains(a.GetName().Name))
			.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters).ToList();
		foreach (var t in types)
			foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsInitOnly && !f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		foreach (var t in types.Where(t => t.TypeInitializer != null))
		{
			var rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
			var il = rerun.GetILGenerator();
			il.Emit(OpCodes.Call, t.TypeInitializer);
			il.Emit(OpCodes.Ret);
			rerun.CreateDelegate<Action>()();
		}
	}
}

// The start's tests drive it as the player's commands do.
public static class Commands
{
	// Runs the commands and returns what they print; no script may have thrown meanwhile.
	public static string Do(params string[] commands)
	{
		string output = string.Concat(commands.Select(Player.Do));
		Assert.DoesNotContain(Host.Log, line => line.StartsWith("Error:"));
		return output;
	}

	public static AndroidPopupManager.Dialog Dialog => ((AndroidPopupManager)PopupManager.Instance).Current;
}
