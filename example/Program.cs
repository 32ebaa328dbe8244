// The start: does the host's part for the game's scripts. It registers a builder for each scene, loads
// "Startup", runs frames at a fixed step and takes typed commands, one a line, as the player's touches.
using System;
using UnityEngine;

public static class Program
{
	public const float Step = 1f / 30f;

	public static void Main(string[] args)
	{
		Start("player.prefs");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string output = Player.Do(line);
			if (output == null) return;
			Console.Write(output);
		}
		Player.Do("quit");
	}

	// The app starts on the device, on a fresh engine (the tests make one with Fresh): the saved PlayerPrefs, the
	// scenes, and "Startup" first.
	public static void Start(string prefsFile)
	{
		Host.PlayerPrefsFile = prefsFile;
		Scenes.Register();
		Application.LoadLevel("Startup");
		Host.Frame(Step);
	}
}
