// The scenes of the game, each built in code by the start as the engine would load it.
public static partial class Scenes
{
	// Every scene the code loads by name, and the assets it loads through Resources.
	public static void Register()
	{
		RegisterBoosters();
		RegisterMenuScenes();
		RegisterGameScenes();
	}

	static partial void RegisterMenuScenes();
	static partial void RegisterGameScenes();
}
