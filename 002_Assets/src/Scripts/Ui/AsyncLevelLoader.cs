using System;
using System.Collections;
using Assets.Account;
using UnityEngine;

/// <summary>
/// Shows a loading screen while a level is loaded asynchronously.
/// </summary>
public class AsyncLevelLoader : MonoBehaviour
{
    /// <summary>
    /// Singleton handle instance.
    /// </summary>
    private static AsyncLevelLoader inst;

    /// <summary>
    /// Gets the singleton instance of the AsyncLevelLoader.
    /// </summary>
    /// <value>The instance.</value>
    public static AsyncLevelLoader Instance
    {
        get
        {
            // The first access instantiates the "AsyncLevelLoader" prefab from Resources and
            // caches its component; later calls reuse the cached one.
            return inst ?? (inst = ((GameObject)Instantiate(Resources.Load<GameObject>("AsyncLevelLoader"))).GetComponent<AsyncLevelLoader>());
        }
    }


    public GameObject LoadIcon;

    // The loading canvas currently being displayed.
    [HideInInspector]
    public GameObject LoadCanvas;
    
    // Check if we are currently loading a level or not.
    private bool isLoadingLevel;
    
    private bool haveDoneFirstTimeFriendsLoading = false;
   

    /// <summary>
    /// On awake, we don't destroy this game object.
    /// </summary>
    private void Awake()
    {
        // Keeps the loader alive across scene changes, so the loading coroutine it runs continues
        // after the new scene activates.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Start the load level coroutine.
    /// </summary>
    /// <param name="levelName">level name to load</param>
    public Coroutine LoadLevel(string levelName)
    {
        return StartCoroutine(DoLoadLevel(levelName));
    }


    /// <summary>
    /// This will load the provided scene.
    /// </summary>
    /// <param name="levelName">level name to load</param>
    private IEnumerator DoLoadLevel(string levelName)
    {
        // A request made while another load is running is dropped, not queued, and the returned
        // coroutine ends at once.
        if (isLoadingLevel)
        {
            yield break;
        }

        var hasPro = true;

        // Enable the LoadCanvas
        inst.LoadIcon.SetActive(true);
        inst.LoadIcon.GetComponentInChildren<Animator>().SetBool("Loading", true);

        // Create the LoadCanvas OnGUI system.
        inst.LoadCanvas = (GameObject)Instantiate(Resources.Load<GameObject>("AsyncLoaderCanvas"));
        // The canvas must survive the scene switch so it covers the transition until the fade-out
        // at the end.
        DontDestroyOnLoad(inst.LoadCanvas);
        inst.LoadCanvas.transform.GetChild(0).Translate(0f, 1f, 0f);

        // Select a random image to load at background of LoadCanvas
        var loadCanvas = inst.LoadCanvas.GetComponent<LoadingCanvas>();
       
        // Select random LoadingScreen
        if (levelName == "Match3Scene")
        {
            // Random.Range with ints excludes the upper bound, so the index runs from 0 to
            // Count-1; an empty list makes the indexing throw.
            var randomNumber = UnityEngine.Random.Range(0, loadCanvas.Match3SceneLoadingScreens.Count);
            loadCanvas.Match3SceneLoadingScreens[randomNumber].SetActive(true);
        }
        else
        {
            var randomNumber = UnityEngine.Random.Range(0, loadCanvas.DefaultLoadingScreen.Length);
            loadCanvas.DefaultLoadingScreen[randomNumber].SetActive(true);
        }

        // Start async loading the scenario.
        if (hasPro)
        {
            // Bring the OnGUI canvas loader to first plane, before the new level is loaded.
            transform.SetAsLastSibling();

            isLoadingLevel = true;
            var asyncLevelLoader = Application.LoadLevelAsync(levelName);
            // Holding activation lets the scene load in the background while the waits below run;
            // the switch happens only when this is set back to true.
            asyncLevelLoader.allowSceneActivation = false;

            // Fake a loading time, but needed due to a Unity Editor bug
            yield return new WaitForSeconds(0.3f);

            // Wait for any connection that will affect level save.
            var userLevelLoadedTimeout = 10f;
            // Polls every 0.1 s for user info and gives up after about 10 s (100 steps); loading
            // then continues even if the info never arrived.
            while (!AdventureFrameworkGrandWizard.Instance.IsUserInfoLoaded && userLevelLoadedTimeout > 0f)
            {
                userLevelLoadedTimeout -= 0.1f;
                yield return new WaitForSeconds(0.1f);
            }
            //wait for the connection to be finished - used to update counters, asset server updates, ...
            while (ConnectionInfo.connectionInfo)
            {
                yield return null;
            }

            // The connection wait above has no timeout, so activation waits as long as
            // ConnectionInfo.connectionInfo stays true.
            asyncLevelLoader.allowSceneActivation = true;
            yield return asyncLevelLoader;
            // Cleared only after the new scene is active, so every request made during the whole
            // wait is ignored.
            isLoadingLevel = false;

            // Bring the OnGUI canvas back to front, the new scene has been loaded
            transform.SetAsLastSibling();
        }
        else
        {
            // Normal loading, without async support.
            Application.LoadLevel(levelName);
        }
        
        // Fake a loading time, but needed due to a Unity Editor bug
        yield return new WaitForSeconds(0.5f);

        //wait until the grid is loaded
        if (Application.loadedLevelName == "Match3Scene")
        {
            // The loading screen stays up until the new scene reports itself ready; these waits
            // have no timeout either.
            while (!Match3Grid.Instance.isLoaded)
            {
                yield return null;
            }
        }

        if (Application.loadedLevelName == "WorldScene")
        {
            while (!WorldMediator.Instance.IsLoaded)
            {
                yield return null;
            }
        }
        // Tell the canvas to fade itself out.
        inst.LoadCanvas.GetComponentInChildren<Animator>().SetTrigger("Out");

        // Wait for the fading animation of the OnGUI loader.   
        yield return new WaitForSeconds(0.35f);

        // Hide the helper loadingCanvas
        inst.LoadIcon.SetActive(false);

        // Self destruct the OnGUI loader object.
        Destroy(inst.LoadCanvas);
    }
}
