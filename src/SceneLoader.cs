/*
 * Loads a referenced scene, additively by default, either after a delay from Awake or Start or
 * when LoadScene is called, and reports load progress through LoadingProgress each frame.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using JetBrains.Annotations;


public class SceneLoader : MonoBehaviour
{
	private enum LoadStartType
	{
		OnAwake,
		OnStart,
		Manual,
	}
	
	[SerializeField]
	[NotNull]
	private SceneReference scene;
	[SerializeField]
	private LoadStartType startType;
	[SerializeField]
	private float loadDelay;
	[SerializeField]
	private LoadSceneMode loadSceneMode = LoadSceneMode.Additive;
	
	public UnityEventFloat LoadingProgress = new UnityEventFloat();
	
	private AsyncOperation loadOperation;
	private bool isSceneLoaded;

	private void Awake()
	{
		if (startType == LoadStartType.OnAwake)
		{
			// Invoke calls LoadScene by name after loadDelay seconds.
			Invoke("LoadScene", loadDelay);
		}
	}

	private void Start()
	{
		if (startType == LoadStartType.OnStart)
		{
			Invoke("LoadScene", loadDelay);
		}
	}

	public void LoadScene()
	{
		// Skips loading when an open scene has the same path; isSceneLoaded is not reset anywhere
		// here, so later calls do nothing once it is set.
		for (var i = 0; i < SceneManager.sceneCount; ++i)
		{
			if (SceneManager.GetSceneAt(i).path != scene.ScenePath)
			{
				continue;
			}
			isSceneLoaded = true;
			break;
		}

		if (isSceneLoaded == false)
		{
			loadOperation = SceneManager.LoadSceneAsync(scene, loadSceneMode);
		}
	}

	private void Update()
	{
		if (loadOperation == null)
		{
			return;
		}

		if (!loadOperation.isDone)
		{
			LoadingProgress.Invoke(loadOperation.progress);			
		}
		else
		{
			// The frame on which loading completes sends no progress value; dropping the operation
			// stops further updates.
			loadOperation = null;
		}
	}
}
