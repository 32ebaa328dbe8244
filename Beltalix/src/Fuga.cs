using UnityEngine;
using System.Collections;

/// <summary>
/// Lives on its own object kept across loads: passes the engine's pause and quit on as events, runs
/// delayed calls and loads scenes behind the loader. The Loader scene's objects sit under one root
/// named "Loader".
/// </summary>
public class Fuga : MonoBehaviour
{
	public delegate void ApplicationPauseHandler(bool pPaused);
	public delegate void ApplicationQuitHandler();
	public delegate void DelayCallback();

	public event ApplicationPauseHandler onApplicationPause;
	public event ApplicationQuitHandler onApplicationQuit;

	private static Fuga _instance;

	public static Fuga Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = new GameObject("Fuga");
				DontDestroyOnLoad(go);
				_instance = (Fuga)go.AddComponent(typeof(Fuga));
			}
			return _instance;
		}
	}

	void OnApplicationPause(bool pPaused)
	{
		if(onApplicationPause != null)
		{
			onApplicationPause(pPaused);
		}
	}

	void OnApplicationQuit()
	{
		if(onApplicationQuit != null)
		{
			onApplicationQuit();
		}
	}

	public void Delay(float pSeconds, DelayCallback pCallback)
	{
		StartCoroutine(InternalDelay(pSeconds, pCallback));
	}

	private IEnumerator InternalDelay(float pSeconds, DelayCallback pCallback)
	{
		yield return new WaitForSeconds(pSeconds);
		pCallback();
	}

	/// <summary>
	/// Shows the loader, which is kept through the loads until RemoveLoader, loads the first scene
	/// in place of the open ones and adds the rest, then tells the SceneManager.
	/// </summary>
	public void LoadScene(ArrayList pScenes)
	{
		StartCoroutine(InternalLoadScene(pScenes));
	}

	private IEnumerator InternalLoadScene(ArrayList pScenes)
	{
		// Levels load after the end of the frame they were asked for in, so each wait lasts past it.
		Application.LoadLevelAdditive("Loader");
		yield return new WaitForEndOfFrame();
		yield return 0;
		DontDestroyOnLoad(GameObject.Find("Loader"));

		for(int i = 0; i < pScenes.Count; i++)
		{
			if(i == 0)
			{
				Application.LoadLevel((string)pScenes[i]);
			}
			else
			{
				Application.LoadLevelAdditive((string)pScenes[i]);
			}
		}
		yield return new WaitForEndOfFrame();
		yield return 0;

		SceneManager.Instance.OnLoadComplete();
	}

	public void RemoveLoader()
	{
		// Every state that tweens in asks, so the loader is often gone already.
		GameObject loader = GameObject.Find("Loader");
		if(loader != null)
		{
			Destroy(loader);
		}
	}
}
