/*
 * Lazily created singleton that switches to a list of scenes, optionally behind a transition
 * object instantiated from transitionPrefab. GotoScene records the list and starts the transition;
 * without a prefab, OnTransitionPeaked runs at once and passes the list to
 * Fuga.Instance.LoadScene. OnLoadComplete forwards to the transition object, and
 * OnTransitionComplete destroys it, after which GotoScene accepts calls again.
 */
using UnityEngine;
using System.Collections;

public class SceneManager
{
	
	public GameObject transitionPrefab;
	private GameObject transition;
	
	private ArrayList _currentScenes;
	private ArrayList _scenesToLoad;
	
	#region singleton

	private static SceneManager _instance;
	
	public SceneManager()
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
	public static SceneManager Instance
	{
		get
		{
			if (_instance == null)
				new SceneManager();
			
			return _instance;
		}
	}
	
	#endregion
	
	private void Construct()
	{
		_currentScenes = new ArrayList();
		// Lets ReloadScene reload the starting scene before any GotoScene call.
		_currentScenes.Add(Application.loadedLevelName);
	}
	
	public void GotoScene(string pSceneName)
	{
		ArrayList sceneNames = new ArrayList();
		sceneNames.Add(pSceneName);
		
		GotoScene(sceneNames);
	}
	
	/// <summary>
	/// Keeps the caller's list itself, not a copy, so later edits to it change what ReloadScene
	/// loads.
	/// </summary>
	public void GotoScene(ArrayList pSceneNames)
	{
		if(transition != null)
		{
			Debug.Log("Already in transition");
			return;	
		}
		
		// Save the current scenes so that we can reload them
		_currentScenes = pSceneNames;

		_scenesToLoad = new ArrayList();
		foreach (string sceneName in _currentScenes)
		{
			_scenesToLoad.Add(sceneName);
		}
		
		CreateTransition();
	}
	
	public void ReloadScene()
	{
		GotoScene(_currentScenes);
	}
	
	private void CreateTransition()
	{
		// No transition object is kept on this path, so IsInTransition stays false and GotoScene
		// never rejects a call.
		if(transitionPrefab == null)
		{
			OnTransitionPeaked();
			return;
		}
		
		transition = GameObject.Instantiate(transitionPrefab, Vector3.zero, Quaternion.identity) as GameObject;
	}
	
	public void OnTransitionPeaked()
	{
		Fuga.Instance.LoadScene(_currentScenes);
	}
	
	public void OnLoadComplete()
	{
		if(transition == null)
		{
			OnTransitionComplete ();
			return;
		}
		
		transition.SendMessage("OnLoadComplete");
	}
	
	public void OnTransitionComplete()
	{
		if(transition != null)
		{
			GameObject.Destroy(transition);
			transition = null;
		}
	}
	
	public bool IsInTransition()
	{
		if(transition != null)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
}
