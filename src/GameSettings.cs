/*
 * Serializable container of player options: language, resolution, fullscreen and sync, frame rate,
 * camera controls, three volume levels and retro graphics toggles, each starting at its
 * initializer or zero.
 */
using UnityEngine;


[System.Serializable]
public class GameSettings
{
    public DelusionLanguage currentLanguage;
    public int currentResWidth;
    public int currentResHeight;
    public bool isFullscreen = true;
    public float brightness;
    public bool vSynch = true;
    public int targetFrameRate = 120;
    public float lookSensitivity = 1.5f;
    public float defaultFieldOfView = 60;
    public float currentCameraMotion = .75f;

    public float musicVolume = .6f;
    public float effectsVolume = .6f;
    public float voiceoverVolume = .8f;

    public bool wobblyGraphics = true;
    public bool wobblyTextures = true;
    public bool retroResolution = true;
    public bool invertY = false;
}
