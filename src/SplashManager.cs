/*
 * Keeps a static reference to the most recently awakened instance; LoadGame waits three seconds,
 * then loads build index 1 asynchronously.
 */
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine;

public class SplashManager : MonoBehaviour {
    public static SplashManager _Instance;

    private void Awake()
    {
        _Instance = this;
    }              
    
	public void LoadGame ()
    {
        // The coroutine is started by name, so this string must match the method name.
        StartCoroutine("LoadingRoutine");
    }

    IEnumerator LoadingRoutine()
    {
        yield return new WaitForSeconds(3f);

        AsyncOperation _async = SceneManager.LoadSceneAsync(1);

        // Yields one frame at a time until loading finishes.
        while (!_async.isDone)
            yield return null;
    }
}
