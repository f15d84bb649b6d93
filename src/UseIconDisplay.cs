/*
 * Drives the on-screen interaction prompt every frame. Whatever useIconMode holds picks the icon
 * sprite, skillDifficulty picks a frame sprite, and the Interact input's label fills the text.
 * When the game isn't running, a GUI panel is open, or the GUI asks to hide the icon, the mode is
 * forced to None and everything is hidden. Only the Lock and Lore modes show the difficulty frames
 * and glow.
 */
using UnityEngine;
using UnityEngine.UI;

public class UseIconDisplay : MonoBehaviour

{
    [Header("Current Display")]
    public UseIconDisplayMode useIconMode;
    public SkillDifficulty skillDifficulty;

    [Header("Assignments")]
    public bool crosshairActive;
    public GameObject difficultyFrames;
    public GameObject difficultyGlow;
    public GameObject useIcon;
    public Text text;
    public Image difficultyFramesIMG;
    public Image useIconIMG;
    public Sprite useUse;
    public Sprite useBed;
    public Sprite useLock;
    public Sprite useLore;
    public Sprite useTalk;
    public Sprite useDoor;
    public Sprite useTeleport;
    public Sprite nullSprite;
    public Sprite frameEasy;
    public Sprite frameMedium;
    public Sprite frameHard;
    public Sprite frameBrutal;
	public Sprite useDock;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        UpdateDisplay();
    }
    public void SkillDisplay()
    {
        // veryEasy shows nullSprite rather than a frame. Any value not listed falls through to
        // frameEasy.
        switch(skillDifficulty)
        {
            case SkillDifficulty.veryEasy:
                difficultyFramesIMG.sprite = nullSprite;
                break;
            case SkillDifficulty.medium:
                difficultyFramesIMG.sprite = frameMedium;
                break;
            case SkillDifficulty.hard:
                difficultyFramesIMG.sprite = frameHard;
                break;
            case SkillDifficulty.brutal:
                difficultyFramesIMG.sprite = frameBrutal;
                break;
            default:
                difficultyFramesIMG.sprite = frameEasy;
                break;
        }
    }

    /// <summary>
    /// Frames and glow are always toggled together.
    /// </summary>
    void DisplayFrames(bool isActive)
    {
        difficultyFrames.SetActive(isActive);
        difficultyGlow.SetActive(isActive);
    }

    void UpdateDisplay() //set sprite
    {

        if(MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.RUNNING || MonoSingleton<DelusionGUI>.Instance.gamePanelState != DelusionGUI.GamePanelState.inactive || MonoSingleton<DelusionGUI>.Instance.hideUseIcon)
        {
            // The mode field itself is overwritten, not just the display. Once the pause or panel
            // ends, the icon stays hidden until useIconMode is set again.
            useIconMode = UseIconDisplayMode.None;
        }
        if(useIconMode == UseIconDisplayMode.None)
        {
            DisplayFrames(false);
            DisplayInteractText(false);
            useIcon.SetActive(false);
            return;
        }
        else
        {
            useIcon.SetActive(true);
        }

        // The frame sprite is refreshed even for modes that then hide the frames.
        SkillDisplay();
        // A mode without a case here leaves the previous icon sprite and text in place while
        // useIcon stays visible.
        switch(useIconMode)
        {
            case UseIconDisplayMode.Use :
                DisplayFrames(false);
                useIconIMG.sprite = useUse;
                DisplayInteractText(true);
                break;
            case UseIconDisplayMode.Bed:
                DisplayFrames(false);

                useIconIMG.sprite = useBed;
                DisplayInteractText(true);

                break;
            case UseIconDisplayMode.Lock:
                DisplayFrames(true);

                useIconIMG.sprite = useLock;
                DisplayInteractText(true);

                break;
            case UseIconDisplayMode.Lore:
                DisplayFrames(true);

                useIconIMG.sprite = useLore;
                DisplayInteractText(true);
                break;
            case UseIconDisplayMode.Talk:
                DisplayFrames(false);

                useIconIMG.sprite = useTalk;
            DisplayInteractText(true);

                break;
            case UseIconDisplayMode.Door:
                DisplayFrames(false);

                useIconIMG.sprite = useDoor;
                DisplayInteractText(true);

                break;
            case UseIconDisplayMode.Teleport:
                DisplayFrames(false);

                useIconIMG.sprite = useTeleport;
                DisplayInteractText(true);

                break;
		case UseIconDisplayMode.Dock:
				DisplayFrames(false);

				useIconIMG.sprite = useDock;
				DisplayInteractText(true);

				break;
        }
        
    }

    void DisplayInteractText(bool v)
    {
        if(!v)
        {
            text.text = string.Empty;
        }
        else
        {
            // The label is fetched from DelusionInput again on every visible frame rather than
            // cached.
            text.text = MonoSingleton<DelusionInput>.Instance.GetInputString("Interact");
        }
    }

}
