using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Holds the player's GameSettings, kept in PlayerPrefs as JSON, and applies them: screen, frame
/// rate, mixer volumes and the post-process filters. Readers of the camera and look values are
/// told through OnSettingsChanged. Every option widget calls OptionChanged, the language button
/// ChangeLanguage.
/// </summary>
public class DelusionSettings : MonoSingleton<DelusionSettings>
{
    private const string SettingsKey = "GameSettings";

    // Created here, so other managers can read it from their Awake before this one loads.
    public GameSettings settings = new GameSettings();
    public event Action OnSettingsChanged;

    [Header("Output")]
    public AudioMixer mixer;
    public PostProcessVolume postProcessVolume;
    public PostProcessVolume drunkVolume;

    [Header("Option Widgets")]
    public Slider lookSensitivitySlider;
    public Slider fieldOfViewSlider;
    public Slider cameraMotionSlider;
    public Slider musicVolumeSlider;
    public Slider effectsVolumeSlider;
    public Slider voiceoverVolumeSlider;
    public Slider frameRateSlider;
    public Toggle invertYToggle;
    public Toggle fullscreenToggle;
    public Toggle vSyncToggle;
    public Text languageText;
    public ButtonResolution resolutionMenuButton;

    [Header("Resolution Panel")]
    public ButtonResolution resolutionButtonPrefab;
    public Transform resolutionButtonParent;

    private Resolution previousResolution;
    private Resolution newResolution;

    public override void Init()
    {
        base.Init();
        LoadSettings();
    }

    /// <summary>
    /// Stored settings, or the defaults when none were stored, applied in full.
    /// </summary>
    public void LoadSettings()
    {
        settings = new GameSettings();
        if (PlayerPrefs.HasKey(SettingsKey))
        {
            JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(SettingsKey), settings);
        }

        // A width of 0 means no resolution was ever kept, so the current one stays.
        if (settings.currentResWidth > 0)
        {
            Screen.SetResolution(settings.currentResWidth, settings.currentResHeight, settings.isFullscreen);
        }
        else
        {
            Screen.fullScreen = settings.isFullscreen;
        }
        RefreshSettings();
    }

    public void RefreshSettings()
    {
        QualitySettings.vSyncCount = settings.vSynch ? 1 : 0;
        Application.targetFrameRate = settings.targetFrameRate;
        mixer.SetFloat("musicVolume", ToDecibels(settings.musicVolume));
        mixer.SetFloat("effectsVolume", ToDecibels(settings.effectsVolume));
        mixer.SetFloat("voiceoverVolume", ToDecibels(settings.voiceoverVolume));

        if (OnSettingsChanged != null)
        {
            OnSettingsChanged();
        }
    }

    /// <summary>
    /// Shows the current values on the options screen without firing the widgets' callbacks.
    /// </summary>
    public void OnMenuEnabled()
    {
        lookSensitivitySlider.SetValueWithoutNotify(settings.lookSensitivity);
        fieldOfViewSlider.SetValueWithoutNotify(settings.defaultFieldOfView);
        cameraMotionSlider.SetValueWithoutNotify(settings.currentCameraMotion);
        musicVolumeSlider.SetValueWithoutNotify(settings.musicVolume);
        effectsVolumeSlider.SetValueWithoutNotify(settings.effectsVolume);
        voiceoverVolumeSlider.SetValueWithoutNotify(settings.voiceoverVolume);
        frameRateSlider.SetValueWithoutNotify(settings.targetFrameRate);
        invertYToggle.SetIsOnWithoutNotify(settings.invertY);
        fullscreenToggle.SetIsOnWithoutNotify(settings.isFullscreen);
        vSyncToggle.SetIsOnWithoutNotify(settings.vSynch);
        languageText.text = settings.currentLanguage.ToString();

        resolutionMenuButton.resolution = new Resolution { width = Screen.width, height = Screen.height };
        resolutionMenuButton.GenerateText();
    }

    /// <summary>
    /// Wired to every option widget: takes all their values, applies and stores them.
    /// </summary>
    public void OptionChanged()
    {
        settings.lookSensitivity = lookSensitivitySlider.value;
        settings.defaultFieldOfView = fieldOfViewSlider.value;
        settings.currentCameraMotion = cameraMotionSlider.value;
        settings.musicVolume = musicVolumeSlider.value;
        settings.effectsVolume = effectsVolumeSlider.value;
        settings.voiceoverVolume = voiceoverVolumeSlider.value;
        settings.targetFrameRate = (int)frameRateSlider.value;
        settings.invertY = invertYToggle.isOn;
        settings.isFullscreen = fullscreenToggle.isOn;
        settings.vSynch = vSyncToggle.isOn;

        Screen.fullScreen = settings.isFullscreen;
        RefreshSettings();
        SaveSettings();
    }

    /// <summary>
    /// Steps to the next language, then parses and redraws the text in it.
    /// </summary>
    public void ChangeLanguage()
    {
        int languageCount = Enum.GetValues(typeof(DelusionLanguage)).Length;
        settings.currentLanguage = (DelusionLanguage)(((int)settings.currentLanguage + 1) % languageCount);
        languageText.text = settings.currentLanguage.ToString();
        SaveSettings();

        MonoSingleton<DelusionTextFiles>.Instance.ParseAllData();
        MonoSingleton<DelusionTextFiles>.Instance.RefreshText();
        RefreshSettings();
    }

    public void FillResolutionPanel()
    {
        foreach (Transform child in resolutionButtonParent)
        {
            Destroy(child.gameObject);
        }

        foreach (Resolution resolution in Screen.resolutions)
        {
            ButtonResolution button = Instantiate(resolutionButtonPrefab, resolutionButtonParent);
            button.resolution = resolution;
            button.GenerateText();
        }
    }

    /// <summary>
    /// Switches at once and asks for confirmation; only KeepResolution stores the new one.
    /// </summary>
    public void SetResolution(Resolution resolution)
    {
        previousResolution = new Resolution { width = Screen.width, height = Screen.height };
        newResolution = resolution;
        Screen.SetResolution(resolution.width, resolution.height, settings.isFullscreen);
        MonoSingleton<DelusionMenu>.Instance.ActivateConfirm_ChangeResolution();
    }

    public void KeepResolution()
    {
        settings.currentResWidth = newResolution.width;
        settings.currentResHeight = newResolution.height;
        SaveSettings();
    }

    public void RevertResolution()
    {
        Screen.SetResolution(previousResolution.width, previousResolution.height, settings.isFullscreen);
    }

    /// <summary>
    /// 0 turns the drunk effect off; levels 1 to 4 blend it in by quarters.
    /// </summary>
    public void DrunkFilters(int level)
    {
        drunkVolume.weight = level / 4f;
    }

    public void ColorFilter_Enable(ColorParameter colorParam)
    {
        postProcessVolume.profile.GetSetting<ColorGrading>().colorFilter.Override(colorParam.value);
    }

    private void SaveSettings()
    {
        PlayerPrefs.SetString(SettingsKey, JsonUtility.ToJson(settings));
        PlayerPrefs.Save();
    }

    // Mixer volumes are in decibels: 1 is 0 dB, and 0 is floored to -80 dB (silent).
    private float ToDecibels(float volume)
    {
        return Mathf.Log10(Mathf.Max(volume, 0.0001f)) * 20f;
    }
}
