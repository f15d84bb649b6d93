/*
 * Runs the game's full-screen cinematics: the boot logo sequence and intro video, world cutscenes
 * played through a CinematicsManager found in the scene, credits, and still-image dialogue
 * cinematics. cinemaState records which kind is running, TrySkipCinematic dispatches on it to the
 * matching end path, and the end paths raise OnCinematicComplete. The boot path runs
 * StartBootCinematic, which mutes music and switches the GUI to its cinematic state, then
 * EndBootCinematic into StartIntroVideo. The video's end calls EndIntroVideo, which fades the
 * music back, hands the GUI to nextState and hides the boot objects. World cutscene ends go
 * through a one-second screen fade before the manager's scenes are disabled.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class DelusionCinematics : MonoSingleton<DelusionCinematics>
{
    /// <summary>
    /// Tells which cinematic currently owns the screen. TrySkipCinematic branches on it,
    /// WorldCinematicEnded returns early while it is Inactive, and EndDialogueCinematic returns
    /// early unless it is DialogueCinematic.
    /// </summary>
    public enum CinemaState
    {
        Inactive,
        BootCinematic,
        WorldCinematic,
        DialogueCinematic,    
        CreditsCinematic,
        IntroVideo,
    }
    public Canvas CinematicsCanvas;
    public Animator startupLogosAnim;
    public CanvasGroup demoCTA;

    /// <summary>
    /// Menu state handed to DelusionGUI.ToggleCinematics when the intro video ends.
    /// StartBootCinematic stores it, so the logo path leads to the title menu and the demo
    /// call-to-action path to the inactive state.
    /// </summary>
    public DelusionGUI.MenuState nextState;

    public VideoPlayer videoPlayer;
    public AudioMixer mixer;

    //event 
    public Action OnCinematicComplete;

    public CinemaState cinemaState = CinemaState.Inactive;

    /// <summary>
    /// Cached lazily by CheckCinemaManager; it stays null until the first world cutscene, or the
    /// first world cinematic end, looks it up.
    /// </summary>
    private CinematicsManager worldCinemaManager;

    [Header("Dialogue Cinematics")]
    public CanvasGroup dialogueCutscenesCanvas;
    public PlayableDirector dialogueCutscenesAnim;

    /// <summary>
    /// CalculateAssetPositions writes this size and fullsizePos into midgroundGroup when a dialogue
    /// cinematic's midground is not offset; smallScale and smallPos are used when it is.
    /// </summary>
    public Vector3 fullsizeScale;
    public Vector3 smallScale;

    public Vector3 fullsizePos;
    public Vector3 smallPos;
    public RectTransform midgroundGroup;
    
    public Image cinematicBG;
    public Image cinematicMG;
    public Image cinematicFG;
    public Image cinematicChar;

    /// <summary>
    /// Put into the midground and foreground images when a DialogueCinematic leaves those sprites
    /// null, so the previous cinematic's art does not stay visible.
    /// </summary>
    public Sprite blankSprite;

    /// <summary>
    /// The mixer's "musicVolume" value captured just before StartBootCinematic forces it to -80;
    /// FadeMusicBackIn fades back to it.
    /// </summary>
    private float oldMusicVolume;

    public DialogueCinematic[] dialogueCinematics;
    /// <summary>
    /// Handle of the running EndWorldCinematic, so a repeated WorldCinematicEnded stops the earlier
    /// run and starts a fresh one instead of running two at once.
    /// </summary>
    private Coroutine endCinematicInProgress = null;

    /// <summary>
    /// Subscribes the game-reset handler for this object's lifetime (OnDestroy removes it) and,
    /// only in the boot scene, schedules the logo sequence.
    /// </summary>
    public override void Init()
    {
        base.Init();

        MonoSingleton<DelusionManager>.Instance.OnGameReset += ResetBootCinematics;

        if (SceneManager.GetActiveScene().name == "DelusionBoot")
        {
            StartCoroutine(DelayedLogoStart());
        }
    }

    private IEnumerator DelayedLogoStart()
    {
        // Yielding 0 waits one frame, so the logo animation starts after this Init has returned
        // rather than inside it.
        yield return 0;

        StartLogoAnimation();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if (MonoSingleton<DelusionManager>.Instance != null)
        {
            MonoSingleton<DelusionManager>.Instance.OnGameReset -= ResetBootCinematics;
        }
    }

    /// <summary>
    /// A game reset hides the boot, demo, intro-video and dialogue cinematic objects and returns
    /// cinemaState to Inactive.
    /// </summary>
    private void ResetBootCinematics()
    {
        DisableAllBootCinematicObjs();
    }

    #region Boot Cinematic

    public void StartBootCinematic(DelusionGUI.MenuState nextMenuState)
    {
        cinemaState = CinemaState.BootCinematic;

        // -80 is the lowest level a Unity audio mixer accepts, so the music stays muted until
        // FadeMusicBackIn raises it again.
        mixer.GetFloat("musicVolume", out oldMusicVolume);
        mixer.SetFloat("musicVolume", -80f);

        nextState = nextMenuState;
        MonoSingleton<DelusionGUI>.Instance.ToggleCinematics(true, DelusionGUI.MenuState.cinematic);

        CinematicsCanvas.gameObject.SetActive(true);
    }

    /// <summary>
    /// Moves straight on to the intro video; the logo and call-to-action objects stay active until
    /// EndIntroVideo runs DisableAllBootCinematicObjs. A skip during BootCinematic therefore only
    /// reaches the video, and a second skip during IntroVideo ends it.
    /// </summary>
    public void EndBootCinematic()
    {
        StartIntroVideo();        
    }

    public void StartIntroVideo()
    {
        cinemaState = CinemaState.IntroVideo;

        // Both the parent and the player's own object are activated before Play, since a
        // VideoPlayer on an inactive object does not play.
        videoPlayer.transform.parent.gameObject.SetActive(true);
        videoPlayer.gameObject.SetActive(true);
        videoPlayer.Play();

        // Subscribes after Play; any earlier subscription is removed first so the handler never
        // stacks up, and OnVideoEnd unsubscribes itself.
        videoPlayer.loopPointReached -= OnVideoEnd;
        videoPlayer.loopPointReached += OnVideoEnd;
    }

    private void OnVideoEnd(VideoPlayer vp)
    {
        videoPlayer.loopPointReached -= OnVideoEnd;
        EndIntroVideo();
    }

    private IEnumerator IntroVideoPlaying()
    {
        while (videoPlayer.isPlaying == true)
        {
            yield return null;
        }

        EndIntroVideo();
    }

    /// <summary>
    /// Sets Inactive first, so a further skip falls to TrySkipCinematic's default and does nothing.
    /// The music fade starts, the GUI switches to nextState, DisableAllBootCinematicObjs stops and
    /// hides the video, and OnCinematicComplete fires last.
    /// </summary>
    public void EndIntroVideo()
    {
        cinemaState = CinemaState.Inactive;
        StartCoroutine(FadeMusicBackIn());

        Debug.Log("[CINEMATICS] (1) Disabling Cinematics.");

        MonoSingleton<DelusionGUI>.Instance.ToggleCinematics(false, nextState);

        DisableAllBootCinematicObjs();

        if(OnCinematicComplete != null)
        {
            OnCinematicComplete();
        }
    }

    /// <summary>
    /// Fades musicVolume linearly from -80 to oldMusicVolume over two seconds of scaled time. For
    /// example, with oldMusicVolume at -10, at i = 1 the mixer gets Lerp(-80, -10, 0.5) = -45. Each
    /// frame it reads the mixer back; if the value no longer equals what it last wrote, something
    /// else has changed the volume and the fade stops without touching it again.
    /// </summary>
    private IEnumerator FadeMusicBackIn()
    {
        float currentvol = -80f;
        for (float i = 0; i < 2f; i += Time.deltaTime)
        {
            mixer.GetFloat("musicVolume", out float check);

            // On the first pass currentvol is -80, the value StartBootCinematic wrote; if the
            // mixer holds anything else, the fade ends at once.
            if (check != currentvol)
            {
                yield break;
            }

            currentvol = Mathf.Lerp(-80f, oldMusicVolume, i / 2f);
            mixer.SetFloat("musicVolume", currentvol);

            yield return null;
        }

        // The loop stops just short of i reaching 2, so this final write lands exactly on the
        // saved volume.
        mixer.SetFloat("musicVolume", oldMusicVolume);
    }

    /// <summary>
    /// Only switches the state and the GUI; the credits end through EndCredits, called directly or
    /// by a skip.
    /// </summary>
    public void StartCredits()
    {
        cinemaState = CinemaState.CreditsCinematic;

        MonoSingleton<DelusionGUI>.Instance.ToggleCinematics(true, DelusionGUI.MenuState.cinematic);
        
    }

    public void EndCredits()
    {
        cinemaState = CinemaState.Inactive;

        if(OnCinematicComplete != null)
        {
            OnCinematicComplete();
        }

        MonoSingleton<DelusionManager>.Instance.ReturnToTitle();
    }

    /// <summary>
    /// Also hides the dialogue cinematic canvas and its parent, so a game reset clears dialogue
    /// cinematics as well. demoCTA is optional and null-checked, and its alpha is zeroed, so
    /// StartDemoCTA sets it back to 1.
    /// </summary>
    private void DisableAllBootCinematicObjs()
    {
        cinemaState = CinemaState.Inactive;

        Debug.Log("[CINEMATICS] (2) DisableAllCinematicObjs.");
        startupLogosAnim.gameObject.SetActive(false);
        if (demoCTA != null)
        {
            demoCTA.gameObject.SetActive(false);
            demoCTA.alpha = 0;
        }
        CinematicsCanvas.gameObject.SetActive(false);

        dialogueCutscenesCanvas.gameObject.SetActive(false);
        dialogueCutscenesCanvas.transform.parent.gameObject.SetActive(false);

        
        // Stop also rewinds the clip to the start, so the next StartIntroVideo plays it from the
        // beginning.
        videoPlayer.Stop();
        videoPlayer.transform.parent.gameObject.SetActive(false);
        videoPlayer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ends the running cinematic through its own end path. DialogueCinematic and Inactive do
    /// nothing here; dialogue cinematics end only through EndDialogueCinematic.
    /// </summary>
    public void TrySkipCinematic()
    {
        switch (cinemaState)
        {      
            case CinemaState.BootCinematic:
                EndBootCinematic();
                break;
            case CinemaState.WorldCinematic:
                WorldCinematicEnded();
                break;
            case CinemaState.CreditsCinematic:
                EndCredits();
                break;
            case CinemaState.IntroVideo:
                EndIntroVideo();
                break;
            case CinemaState.DialogueCinematic:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Enters the boot cinematic state first, then shows the animator, sets its "activate" trigger
    /// and also plays the "CinematicStart" state directly.
    /// </summary>
    private void StartAnimation(Animator anim, DelusionGUI.MenuState nextMenuState)
    {
        StartBootCinematic(nextMenuState);

        anim.gameObject.SetActive(true);
        anim.SetTrigger("activate");
        anim.Play("CinematicStart");
    }

    private void StartLogoAnimation()
    {
        StartAnimation(startupLogosAnim, DelusionGUI.MenuState.title);
    }

    /// <summary>
    /// Uses the same boot path as the logos, with the inactive menu state as the target after the
    /// intro video, and shows the call-to-action at full opacity.
    /// </summary>
    public void StartDemoCTA()
    {
        StartBootCinematic(DelusionGUI.MenuState.inactive);

        demoCTA.gameObject.SetActive(true);
        demoCTA.alpha = 1;
    }

    #endregion

    #region World Cutscenes

    #region General Functions

    /// <summary>
    /// Looks for an active object named "[CINEMATICS]". If none is found, the field keeps its
    /// previous value. The return value uses Unity's object truth test, so a destroyed manager
    /// counts as missing.
    /// </summary>
    private bool FindWorldCinemaManager()
    {
        if (GameObject.Find("[CINEMATICS]") != null)
        {
            worldCinemaManager = GameObject.Find("[CINEMATICS]").GetComponent<CinematicsManager>();
        }

        if (worldCinemaManager)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Passes the speed and region-loading flags to DelusionManager and marks a world cinematic as
    /// running. canSkip only sets the GUI menu state to cinematic; when it is false, the menu state
    /// is left unchanged. Every caller in this class passes true for isFullspeed.
    /// </summary>
    private void WorldCinematicStarted(bool isFullspeed, bool canSkip, bool blocksRegionLoading)
    {
        Debug.Log("CINEMATICS: Starting cinematic.");
        MonoSingleton<DelusionManager>.Instance.EnableWorldCinematics(true, isFullspeed, blocksRegionLoading);
        cinemaState = CinemaState.WorldCinematic;

        if (canSkip)
        {
            DelusionGUI.instance.menuState = DelusionGUI.MenuState.cinematic;
        }
    }

    /// <summary>
    /// Ignored while Inactive, so a call after the end sequence has finished does nothing. A call
    /// while the sequence is still running restarts it, because cinemaState only turns Inactive
    /// after the one-second wait.
    /// </summary>
    public void WorldCinematicEnded()
    {
        if(cinemaState == CinemaState.Inactive)
        {
            return;
        }

        if (endCinematicInProgress != null)
        {
            StopCoroutine(endCinematicInProgress);
        }
        endCinematicInProgress = StartCoroutine(EndWorldCinematic());
    }

    /// <summary>
    /// Starts a one-second screen fade tied to the region manager's IsLoadingOrUnloading, then
    /// waits one second of real time, which keeps working when the time scale is zero. Only after
    /// that are world cinematics switched off, the state set to Inactive, the scenes disabled and
    /// the GUI closed.
    /// </summary>
    private IEnumerator EndWorldCinematic()
    {
        MonoSingleton<DelusionGUI>.Instance.GeneralScreenFadeWhile(1f, MonoSingleton<RegionSceneManager>.Instance.IsLoadingOrUnloading);
        yield return new WaitForSecondsRealtime(1.0f);

        MonoSingleton<DelusionManager>.Instance.EnableWorldCinematics(false, true, false);
        cinemaState = CinemaState.Inactive;

        if (CheckCinemaManager())
        {
            worldCinemaManager.DisableAllScenes();
        }

        // String-based StopCoroutine only stops runs started by name, so DelayedEndCall is started
        // by name here. Dropping a pending run keeps OnCinematicComplete from firing twice for
        // overlapping ends.
        StopCoroutine("DelayedEndCall");
        StartCoroutine("DelayedEndCall");

        MonoSingleton<DelusionGUI>.Instance.ToggleCinematics(false, DelusionGUI.MenuState.inactive);
        endCinematicInProgress = null;
    }

    /// <summary>
    /// Yielding 2 waits one frame, so OnCinematicComplete fires a frame after EndWorldCinematic has
    /// closed the GUI and cleared its handle.
    /// </summary>
    private IEnumerator DelayedEndCall()
    {
        MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[CINEMATICS] - OnCinematicComplete");
        yield return 2;

        if (OnCinematicComplete != null)
        {
            OnCinematicComplete();
        }
    }

    /// <summary>
    /// Prefers the cached manager, falls back to a scene lookup, and logs a warning when both fail.
    /// Every world cutscene method returns early on false.
    /// </summary>
    private bool CheckCinemaManager()
    {
        if (worldCinemaManager)
        {
            return true;
        }
        else if (FindWorldCinemaManager())
        {
            return true;
        }
        else
        {
            Debug.LogWarning("[CINEMATICS]: Cannot find WorldCinemaManager.");
            return false;
        }
    }

    #endregion

    #region Actual Cutscenes



    /// <summary>
    /// Ends the dialogue first, then starts the cutscene one frame later through
    /// DelayedWorldCutscene.
    /// </summary>
    public void StartWorldCutsceneFromDialogue(string cutsceneID)
    {
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.EndDialogue();

        StartCoroutine(DelayedWorldCutscene(cutsceneID));
    }

    private IEnumerator DelayedWorldCutscene(string cutsceneID)
    {
        yield return 1;

        StartWorldCutscene(cutsceneID);       
    }

    /// <summary>
    /// Only two IDs map to cutscenes; any other ID logs an error and plays nothing. The fortress
    /// and cutter cinematics have no ID here and start only through their own methods.
    /// </summary>
    public void StartWorldCutscene(string cutsceneID)
    {
        switch (cutsceneID)
        {
            case "angelAwaken":
                WorldCutscene_AngelAwaken();
                break;

            case "velaKillPlayer":
                WorldCutscene_VelaKillPlayer();
                break;

            default:
                Debug.LogError("[WRONG CUTSCENE ID");
                return;               
        }       
    }

    /// <summary>
    /// Plays any director passed in through the manager. It always runs at full speed, with
    /// skipping and region blocking chosen by the caller.
    /// </summary>
    public void WorldCutscene(PlayableDirector sceneToPlay, bool canSkip, bool blocksRegionLoading)
    {
        if (!CheckCinemaManager())
        {
            return;
        }

        worldCinemaManager.PlayScene(sceneToPlay);
        WorldCinematicStarted(true, canSkip, blocksRegionLoading);
    }

    /// <summary>
    /// The only preset cutscene that blocks region loading; the other three presets pass false.
    /// </summary>
    public void WorldCutscene_FortressCinematic()
    {
        if (!CheckCinemaManager())
        {
            return;
        }

        worldCinemaManager.PlayScene(worldCinemaManager.fortressScene);
        WorldCinematicStarted(true, true, true);
    }

    public void WorldCutscene_CutterCinematic()
    {
        if (!CheckCinemaManager())
        {
            return;
        }

        worldCinemaManager.PlayScene(worldCinemaManager.cutterLiftoff);
        WorldCinematicStarted(true, true, false);    
    }

    public void WorldCutscene_AngelAwaken()
    {
        if (!CheckCinemaManager())
        {
            return;
        }

        worldCinemaManager.PlayScene(worldCinemaManager.angelAwaken);
        WorldCinematicStarted(true, true, false);
    }

    public void WorldCutscene_VelaKillPlayer()
    {
        if (!CheckCinemaManager())
        {
            return;
        }

        worldCinemaManager.PlayScene(worldCinemaManager.velaKillPlayer);
        WorldCinematicStarted(true, true, false);
    }

    #endregion

    #endregion

    #region Dialogue Cinematics

    /// <summary>
    /// Stopping the director first makes the following Play start the timeline afresh.
    /// ContinueDialogueCinematic on its own swaps the images and calls Play on a director that may
    /// still be running.
    /// </summary>
    public void StartDialogueCinematic(string cinemaID)
    {
        dialogueCutscenesAnim.Stop();

        ContinueDialogueCinematic(cinemaID);
    }

    /// <summary>
    /// An unknown ID logs an error and leaves the state and visuals as they were. Otherwise the
    /// background is used as given, a null midground or foreground becomes blankSprite, and a null
    /// character sprite hides the character image.
    /// </summary>
    public void ContinueDialogueCinematic(string cinemaID)
    {
        DialogueCinematic cinematicAssets = GetDialogueCinemaAssets(cinemaID);

        if(cinematicAssets == null)
        {
            Debug.LogError("[DIALOGUE CINEMATIC] - Couldn't find CinemaID: " + cinemaID);
            return;
        }

        cinemaState = CinemaState.DialogueCinematic;

        dialogueCutscenesCanvas.transform.parent.gameObject.SetActive(true);
        dialogueCutscenesCanvas.gameObject.SetActive(true);

        cinematicBG.sprite = cinematicAssets.backgroundSpite;

        if (cinematicAssets.midgroundSprite != null)
        { 
            cinematicMG.sprite = cinematicAssets.midgroundSprite;
        }
        else
        {
            cinematicMG.sprite = this.blankSprite;
        }

        if (cinematicAssets.foregroundSprite != null)
        {
            cinematicFG.sprite = cinematicAssets.foregroundSprite;
        }
        else
        {
            cinematicFG.sprite = this.blankSprite;
        }

        if (cinematicAssets.characterSprite == null)
        {
            cinematicChar.gameObject.SetActive(false);
        }
        else
        {
            cinematicChar.sprite = cinematicAssets.characterSprite;
            cinematicChar.gameObject.SetActive(true);
        }

        CalculateAssetPositions(cinematicAssets.offsetMidground);

        dialogueCutscenesCanvas.gameObject.SetActive(true);
        dialogueCutscenesCanvas.alpha = 1;
        dialogueCutscenesAnim.Play();
    }

    private void CalculateAssetPositions(bool isOffset)
    {
        if (isOffset)
        {
            midgroundGroup.sizeDelta = smallScale;
            midgroundGroup.localPosition = smallPos;
        }
        else
        {
            midgroundGroup.sizeDelta = fullsizeScale;
            midgroundGroup.localPosition = fullsizePos;
        }
    }

    /// <summary>
    /// Linear search that returns the first entry with a matching cinematicID, so with duplicate
    /// IDs the earlier one wins. Returns null when the array is null, empty or has no match.
    /// </summary>
    public DialogueCinematic GetDialogueCinemaAssets(string cinemaID)
    {
        if (dialogueCinematics != null && dialogueCinematics.Length > 0)
        {
            foreach (DialogueCinematic dcObject in dialogueCinematics)
            {
                if(dcObject.cinematicID == cinemaID)
                {
                    return dcObject;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Only acts while a dialogue cinematic is running, so repeated calls, or calls during other
    /// cinematics, do nothing. It hides the canvas and its parent but leaves dialogueCutscenesAnim
    /// running; StartDialogueCinematic stops it on the next start.
    /// </summary>
    public void EndDialogueCinematic()
    {
        if(cinemaState != CinemaState.DialogueCinematic)
        {
            return;
        }

        cinemaState = CinemaState.Inactive;

        Debug.Log("[CINEMATICS] (1) Disabling Cinematics.");

        dialogueCutscenesCanvas.alpha = 0;
        dialogueCutscenesCanvas.gameObject.SetActive(false);
        dialogueCutscenesCanvas.transform.parent.gameObject.SetActive(false);

        if (OnCinematicComplete != null)
        {
            OnCinematicComplete();
        }
    }

    #endregion
}
