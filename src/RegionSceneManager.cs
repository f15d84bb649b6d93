/*
 * Keeps one additive scene per map region loaded to match the player's current master region.
 * OnRegionChanged, subscribed in OnEnable, marks the current region's record for loading and other
 * loaded or loading records for unloading. Update acts on those flags each frame, starting
 * asynchronous loads and unloads when the allow switches permit. Each RegionScene record follows
 * its own scene through sceneLoaded and sceneUnloaded callbacks. IsInitialLoadDone turns true once
 * a frame finds nothing in transition after a short countdown, and ResetRegions returns everything
 * to that starting point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RegionSceneManager : MonoSingleton<RegionSceneManager>
{
    bool initialLoadComplete = false;

    private DreadMasterRegions exceptionallyAllowedRegion = DreadMasterRegions.None;

    /// <summary>
    /// Reports true while any record has a pending request or is mid-transition, including requests
    /// held back by the allow switches.
    /// </summary>
    public bool IsLoadingOrUnloading()
    {
        for (int i = 0; i < this.regions.Count; i++)
        {
            if (this.regions[i].needsLoading || this.regions[i].needsUnloading)
            {
                return true;
            }
            if (this.regions[i].state == RegionSceneManager.RegionLoadingState.Unloading ||
                this.regions[i].state == RegionSceneManager.RegionLoadingState.Loading)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Allow loading/unloading regions
    /// </summary>
    public void AllowLoadingRegions(bool v)
    {
        this.allowLoading = v;
        this.allowUnloading = v;
        // Turning loading back on cancels any single-region exception set by
        // DisallowLoadingExcept.
        if (v) this.exceptionallyAllowedRegion = DreadMasterRegions.None;
    }

    public void AllowLoadingRegions(bool load, bool unload)
    {
        this.allowLoading = load;
        this.allowUnloading = unload;
        if (load) this.exceptionallyAllowedRegion = DreadMasterRegions.None;
    }

    public void DisallowLoadingExcept(DreadMasterRegions region)
    {
        this.allowLoading = false;
        this.exceptionallyAllowedRegion = region;
    }

    public bool IsLoadingAllowed(DreadMasterRegions region)
    {
        // None never qualifies as the exception, so after DisallowLoadingExcept(None) only the
        // general switch counts.
        return (this.allowLoading || (this.exceptionallyAllowedRegion == region && region != DreadMasterRegions.None));
    }

    public bool IsLoadingAllowed()
    {
        return (allowLoading);
    }

    public bool IsUnloadingAllowed()
    {
        return (allowUnloading);
    }

    public void ResetRegions()
    {
        for (int i = 0; i < regions.Count; i++)
        {
            if (regions[i].scene.IsValid()) SceneManager.UnloadSceneAsync(RegionSceneLoader.SceneFromMasterRegion(regions[i].region));
            // A load still in flight is marked so its scene is unloaded as soon as it arrives; the
            // removed record lives on through its sceneLoaded subscription.
            if (regions[i].state == RegionLoadingState.Loading) regions[i].discardOnLoad = true;
        }

        // Restarting the countdown and flag makes IsInitialLoadDone false until a fresh load cycle
        // settles.
        firstUpdateCountdown = 5;
        initialLoadComplete = false;
        regions.Clear();
    }

    private void OnEnable()
    {
        MonoSingleton<DelusionRegions>.Instance.OnAnyRegionChange += this.OnRegionChanged;
    }

    private void OnRegionChanged()
    {
        DreadMasterRegions region = MonoSingleton<DelusionRegions>.Instance.currentMasterRegion;
        Debug.Log(string.Format("changed region to {0}", region));

        // Leaving all regions (None) creates no record, so reg may stay null; the code below only
        // uses it for a real region.
        RegionScene reg = this.regions.Find((RegionScene x) => (x.region == region));
        if (reg == null && region != DreadMasterRegions.None)
        {
            reg = new RegionScene() { region = region };
            this.regions.Add(reg);
        }

        if (region != DreadMasterRegions.None)
        {
            // A region already loaded or loading just has any pending unload cancelled. Example:
            // moving from A to B flags B for loading and, in the loop below, A for unloading.
            if (reg.state == RegionLoadingState.Unloaded || reg.state == RegionLoadingState.Unloading)
            {
                reg.needsLoading = true;
            }
            else
            {
                reg.needsUnloading = false;
            }
        }

        foreach (RegionScene r in this.regions)
        {
            if (r.region != region)
            {
                if (r.state == RegionLoadingState.Loaded || r.state == RegionLoadingState.Loading)
                {
                    r.needsUnloading = true;
                }
                else
                {
                    r.needsLoading = false;
                }
            }
        }
    }

    public bool IsInitialLoadDone()
    {
        return (initialLoadComplete);
    }

    private List<RegionSceneManager.RegionScene> regions = new List<RegionSceneManager.RegionScene>();

    private bool allowLoading = true;

    private bool allowUnloading = true;

    /// <summary>
    /// Decremented only in frames outside the excluded game states; completion can be recorded only
    /// once it reaches 0.
    /// </summary>
    private int firstUpdateCountdown = 5;

    private void Update()
    {
        bool haveAllRegionsLoaded = true;

        for (int i = 0; i < this.regions.Count; i++)
        {
            // Conflicting requests cancel each other, leaving the region in its current state.
            if (this.regions[i].needsLoading && this.regions[i].needsUnloading)
            {
                this.regions[i].needsLoading = false;
                this.regions[i].needsUnloading = false;
            }
            else if (this.regions[i].needsLoading &&
                this.regions[i].state != RegionLoadingState.Unloading)
            {
                if (this.allowLoading)
                {
                    this.regions[i].Load();
                    haveAllRegionsLoaded = false;
                }
            }
            else if (this.regions[i].needsUnloading &&
                this.regions[i].state != RegionLoadingState.Loading)
            {
                if (this.allowUnloading)
                {
                    this.regions[i].Unload();
                    haveAllRegionsLoaded = false;
                }
            }
            else if (this.regions[i].state == RegionLoadingState.Loading
                || this.regions[i].state == RegionLoadingState.Unloading)
            {
                haveAllRegionsLoaded = false;
            }

            // A record marked Loaded whose scene is no longer loaded is flagged again, so the next
            // frame reloads it.
            if (this.regions[i].state == RegionLoadingState.Loaded && !this.regions[i].scene.isLoaded)
            {
                Debug.LogError(string.Format("Region {0} loaded with no scene", this.regions[i].region));
                this.regions[i].needsLoading = true;
            }
        }

        DelusionManager dm = MonoSingleton<DelusionManager>.Instance;
        // During pregame, scene switches and cinematics the countdown is frozen and completion is
        // not recorded.
        if (dm.CurrentGameState == DelusionManager.GameState.PREGAME ||
           dm.CurrentGameState == DelusionManager.GameState.SCENE_SWITCH ||
           dm.CurrentGameState == DelusionManager.GameState.CINEMATIC) return;

        // Starting from 5, the countdown reaches 0 after five counted frames, so completion is
        // recorded no earlier than the sixth.
        if (haveAllRegionsLoaded && this.firstUpdateCountdown == 0)
        {
            this.initialLoadComplete = true;
        }

        this.firstUpdateCountdown = Mathf.Max(0, this.firstUpdateCountdown - 1);
    }

    private class RegionScene
    {
        public DreadMasterRegions region;

        public Scene scene;

        public RegionSceneManager.RegionLoadingState state = RegionSceneManager.RegionLoadingState.Unloaded;

        public bool needsLoading = false;

        public bool needsUnloading = false;

        public bool discardOnLoad = false;

        AsyncOperation op;

        /// <summary>
        /// The scene reference itself is only set once the loaded callback matches.
        /// </summary>
        public void Load()
        {
            this.needsLoading = false;
            this.state = RegionSceneManager.RegionLoadingState.Loading;
            string scenePath = RegionSceneLoader.SceneFromMasterRegion(this.region);
            this.op = SceneManager.LoadSceneAsync(scenePath, LoadSceneMode.Additive);
            this.op.allowSceneActivation = true;
            SceneManager.sceneLoaded += this.SceneLoaded;
        }

        public void Unload()
        {
            this.needsUnloading = false;
            this.state = RegionSceneManager.RegionLoadingState.Unloading;
            if (this.scene.IsValid())
            {
                SceneManager.UnloadSceneAsync(scene);
                SceneManager.sceneUnloaded += this.SceneUnloaded;
            }
        }

        /// <summary>
        /// Scene events fire for every scene, so both callbacks ignore any scene whose name differs
        /// from the string RegionSceneLoader returns for this region.
        /// </summary>
        void SceneUnloaded(Scene s)
        {
            if (s.name != RegionSceneLoader.SceneFromMasterRegion(this.region)) return;
            this.state = RegionSceneManager.RegionLoadingState.Unloaded;
            SceneManager.sceneUnloaded -= this.SceneUnloaded;
        }

        void SceneLoaded(Scene s, LoadSceneMode mode)
        {
            if (s.name != RegionSceneLoader.SceneFromMasterRegion(this.region)) return;
            // A load discarded by ResetRegions is unloaded on arrival, and its state is left as it
            // was.
            if (this.discardOnLoad)
            {
                SceneManager.sceneLoaded -= this.SceneLoaded;
                SceneManager.UnloadSceneAsync(s);
                return;
            }
            this.scene = s;
            this.state = RegionSceneManager.RegionLoadingState.Loaded;
            // Saved data is reloaded after every successful region scene load.
            MonoSingleton<DelusionSave>.Instance.Load();
            SceneManager.sceneLoaded -= this.SceneLoaded;
        }
    }

    /// <summary>
    /// State of region scene loading
    /// </summary>
    private enum RegionLoadingState
    {
        /// <summary>
        /// Unloaded
        /// </summary>
        Unloaded,
        /// <summary>
        /// In process of loading
        /// </summary>
        Loading,
        /// <summary>
        /// Completed load
        /// </summary>
        Loaded,
        /// <summary>
        /// In process of unloading
        /// </summary>
        Unloading
    }
}
