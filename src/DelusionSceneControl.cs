/*
 * Keeps a persistent controller that loads every scene additively and covers each switch with a
 * full-screen fader. At boot it covers the screen, adds the audio scene and, from the boot scene,
 * loads the menu. A switch fades to opaque, unloads the active scene and loads the target. The
 * load's completion callback makes the newest scene active, sets the game state and dummy camera,
 * then fades back to clear and raises OnSceneSwitch with the scene name. The isFading and
 * sceneSwitchDelay flags, shared by these coroutines, keep requests from overlapping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DelusionSceneControl : MonoSingleton<DelusionSceneControl>
{
    [Header("Scenes")]
    public string mainPlayScene = "DelusionMain";
    public string bootScene = "DelusionBoot";
    public string menuScene = "DelusionMenu";
    public string audioScene = "DelusionAudio";
    public string debugScene = "DelusionDebugScene";
    public string creditsScene = "DelusionCredits";

    public string additiveDebugScene = "AdditiveDebugScene";


    /// <summary>
    /// Passed to every Fade call as its duration; see Fade for how the per-frame step is derived.
    /// </summary>
    public float setFadeDuration = 1f;

    public Events.EventSceneSwitch OnSceneSwitch = new Events.EventSceneSwitch(); 

    /// <summary>
    /// Set when a load is requested, so the completion callback and OnSceneSwitch see the most
    /// recently requested scene.
    /// </summary>
    string currentSceneName = string.Empty;

    [Header("UI Elements")]
    public GameObject rotatingIcon;
    public GameObject loadScreenCanvas;
    public CanvasGroup faderCanvasGroup;
    public GameObject loadingArtwork;

    bool isFading;

    [SerializeField]
    Camera dummyCamera; //Normal Camera is disabled , use this to manager scene behind UI.

    /// <summary>
    /// Set for one real-time second after each accepted request; further requests in that window
    /// return at once.
    /// </summary>
    bool sceneSwitchDelay = false;

    /// <summary>
    /// Loads started by LoadSceneAndSetActive; the completion callback only changes the active
    /// scene and state for operations it finds here.
    /// </summary>
    List<AsyncOperation> _loadOperations;

    public CreditScreenOption creditScreenOption;

    public override void Init()
    {
        base.Init();
        Debug.Log(name.ToString() + "Init!");
        _loadOperations = new List<AsyncOperation>();
        // Keeps the dummy camera alive while scenes are unloaded and loaded.
        DontDestroyOnLoad(dummyCamera.gameObject);
        BootGame();

    }

    public void SetDummyCameraActive(bool active)
    {
        dummyCamera.gameObject.SetActive(active);
    }
    public void BootGame()
    {
        faderCanvasGroup.alpha = 1f;

        SceneManager.LoadSceneAsync(audioScene, LoadSceneMode.Additive);

        if (SceneManager.GetActiveScene().name == bootScene)
        {
            LoadSceneAndSetActive(menuScene);
        }

    }

    /// <summary>
    /// Waits one frame, then adds the audio scene only if it is not yet loaded.
    /// </summary>
    System.Collections.IEnumerator DelayedAudioAdd()
    {
        yield return 0;
        if (SceneManager.GetSceneByName(audioScene).isLoaded == false)
        {
            Debug.Log("No audio scene loaded");
            SceneManager.LoadSceneAsync(audioScene, LoadSceneMode.Additive);
        }
    }

    public void LoadAdditiveScene(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            return;
        }

        if (SceneManager.GetSceneByName(sceneName).isLoaded == false)
        {
            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }
    }


    public void FadeAndLoadScene(string sceneName)
    {
        if (sceneSwitchDelay) return;

        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();

        sceneSwitchDelay = true;
        StartCoroutine(ActivateSceneSwitchDelay());

        // When a fade is already running, the GUI is still deactivated and the lockout still
        // starts, but no switch happens.
        if (isFading == false)
        {
            MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.SCENE_SWITCH);
            StartCoroutine(FadeAndSwitchScenes(sceneName));
        }
    }

    System.Collections.IEnumerator ActivateSceneSwitchDelay()
    {
        yield return new WaitForSecondsRealtime(1f);
        sceneSwitchDelay = false;
    }

    System.Collections.IEnumerator FadeAndSwitchScenes(string sceneName)
    {
        loadScreenCanvas.SetActive(true);
        loadingArtwork.SetActive(true);
        rotatingIcon.SetActive(true);
        yield return StartCoroutine(Fade(1f, setFadeDuration));
        // Unloads by build index only after the screen is opaque, so the removal is hidden.
        yield return SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);
        SetDummyCameraActive(true);
        LoadSceneAndSetActive(sceneName);
    }

    //Set GameState to GameState.RUNNING. Or GameState.PREGAME if boot, and sets dummycamera inactive so actual game camera is used
    public void LoadSceneAndSetActive(string levelName)
    {
        MonoSingleton<DelusionSave>.Instance.Load();
        // Loaded additively, so the audio scene stays loaded. A null operation is logged and
        // leaves currentSceneName unchanged.
        AsyncOperation ao = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
        if (ao == null)
        {
            Debug.LogError("[SceneControl] Unable to load level " + levelName);
            return;
        }

        ao.completed += OnLoadOperationComplete;
        _loadOperations.Add(ao);

        currentSceneName = levelName;
    }

    private void OnLoadOperationComplete(AsyncOperation ao)
    {
        if (_loadOperations.Contains(ao))
        {
            _loadOperations.Remove(ao);
            // The last scene in the loaded list, taken to be the one just loaded, becomes active.
            SceneManager.SetActiveScene(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));


            if (currentSceneName == menuScene)
            {
                MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.PREGAME);
                SetDummyCameraActive(true);
            }
            else
            {
                MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.RUNNING);
                SetDummyCameraActive(false);
            }

            StartCoroutine(AfterLoadAndFade());
        }

        // Runs for every completed operation that reaches this callback, tracked or not.
        MonoSingleton<DelusionManager>.Instance.StartGame_AfterLoad();

        Debug.Log("Load Complete.");
    }

    System.Collections.IEnumerator AfterLoadAndFade()
    {
        //Wait for regions to load if in open world (characters take longer to appear)
        if (MonoSingleton<RegionSceneManager>.Instance != null)
        {
            // The wait applies only to the main play scene: one scaled second, then until the
            // region manager reports no loading or unloading.
            if (SceneManager.GetActiveScene().name == mainPlayScene)
            {
                yield return new WaitForSeconds(1f);
                yield return new WaitWhile(MonoSingleton<RegionSceneManager>.Instance.IsLoadingOrUnloading);
            }
        }


        yield return StartCoroutine(Fade(0f, setFadeDuration)); //Fade out loadScreenCanvas

        rotatingIcon.SetActive(false);
        loadScreenCanvas.SetActive(false);

        if (OnSceneSwitch != null)
        {
            OnSceneSwitch.Invoke(currentSceneName);
        }

    }

    //Fader
    System.Collections.IEnumerator Fade(float finalAlpha, float fadeDuration)
    {
        isFading = true;
        loadScreenCanvas.SetActive(true);
        faderCanvasGroup.blocksRaycasts = true;
        // The step each frame is fadeSpeed times a tenth of the real seconds since the fade began,
        // so steps grow as it runs: fading alpha from 1 to 0 with duration 1 gives fadeSpeed 1,
        // and half a second in, each frame moves alpha by 0.05.
        float fadeSpeed = Mathf.Abs(faderCanvasGroup.alpha - finalAlpha) / fadeDuration;
        float timeNow = Time.realtimeSinceStartup;
        while (!Mathf.Approximately(faderCanvasGroup.alpha, finalAlpha))
        {
            var deltaTime = (Time.realtimeSinceStartup - timeNow);
            deltaTime = deltaTime / 10f;
            faderCanvasGroup.alpha =
                Mathf.MoveTowards(faderCanvasGroup.alpha, finalAlpha, fadeSpeed * deltaTime);

            yield return null;
        }
        isFading = false;
        faderCanvasGroup.blocksRaycasts = false;

    }



}
