/*
 * Drives the dialogue UI from events raised by the DelusionDialogueNEW dialogue controller and
 * from input events, once SetupPanel has wired both. When a node starts or changes, the panel
 * picks speech mode or choice mode, and it uses a separate set of widgets while DelusionCinematics
 * is in its DialogueCinematic state. A changed node also rewrites the node text and choice labels
 * and plays a sound. Only three choice buttons exist, so m_startingChoiceIndex works as a scroll
 * window over the controller's choice list. Arrow buttons, scroll input and directional moves past
 * an edge button shift that window, and each click sends the window start plus the button's offset
 * back to the controller.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TextMeshProText = TMPro.TextMeshProUGUI;

public class DialoguePanelController : MonoBehaviour
{
    [Header("Main Panels")]
    public GameObject MainPanel;

    public GameObject SpeechActionsPanel, ChoiceArrowsPanel, CharacterNamePanel;

    [Header("Buttons")]
    public Button DialogueChoice1_Btn;

    public Button DialogueChoice2_Btn, DialogueChoice3_Btn, SpeechBack_Btn, SpeechExit_Btn, SpeechTrade_Btn, DialogueChoiceUp_Btn, DialogueChoiceDn_Btn;

    [Header("Texts")]
    public TextMeshProText DialogueText;
    public TextMeshProText DialogueChoice1_Txt;
    public TextMeshProText DialogueChoice2_Txt;
    public TextMeshProText DialogueChoice3_Txt;
    public TextMeshProText CharacterName_Txt;

    [Header("Dialogue Cinematics")]
    public TextMeshProText DialogueCinematicText;
    public GameObject DialogueChoicesPanel;

    public Button DialogueChoice1_Btn_Cinema;
    public Button DialogueChoice2_Btn_Cinema;
    public Button DialogueChoice3_Btn_Cinema;
    public TextMeshProText DialogueChoice1_Txt_Cinema;
    public TextMeshProText DialogueChoice2_Txt_Cinema;
    public TextMeshProText DialogueChoice3_Txt_Cinema;

    /// <summary>
    /// Index of the choice shown on the first button; the second and third buttons show the next
    /// two. It is reset to 0 whenever the choice panels are rebuilt, and scrolling keeps it between
    /// 0 and the choice count minus 3 when there are more than three choices.
    /// </summary>
    private int m_startingChoiceIndex = 0;

    /// <summary>
    /// Setup the dialogue panel.
    /// </summary>
    public void SetupPanel()
    {
        // Each call adds another set of handlers to the controller, buttons and input, so this
        // should run once per panel, after the singletons exist.
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.OnDialogueStarted += DialogueController_OnDialogueStarted;
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.OnDialogueFinished += DialogueController_OnDialogueFinished;
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.OnDialogueChanged += DialogueController_OnDialogueChanged;
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.OnDialogueTextUpdate += DialogueController_OnDialogueTextUpdate;
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.OnDialogueSkip += DialogueController_OnDialogueSkip;

        // Normal and cinematic buttons share the same click handlers, so a given button position
        // picks the same choice offset in either mode.
        DialogueChoice1_Btn.onClick.AddListener(OnChoice1Click);
        DialogueChoice2_Btn.onClick.AddListener(OnChoice2Click);
        DialogueChoice3_Btn.onClick.AddListener(OnChoice3Click);

        DialogueChoice1_Btn_Cinema.onClick.AddListener(OnChoice1Click);
        DialogueChoice2_Btn_Cinema.onClick.AddListener(OnChoice2Click);
        DialogueChoice3_Btn_Cinema.onClick.AddListener(OnChoice3Click);

        SpeechBack_Btn.onClick.AddListener(OnDlgBackClick);
        SpeechExit_Btn.onClick.AddListener(OnDlgExitClick);
        SpeechTrade_Btn.onClick.AddListener(OnDlgTradeClick);

        DialogueChoiceUp_Btn.onClick.AddListener(OnChoiceUpClick);
        DialogueChoiceDn_Btn.onClick.AddListener(OnChoiceDnClick);

        // Scroll input reuses the arrow-button handlers. Directional moves go through OnMoveUp and
        // OnMoveDown, which scroll only when the selection sits on an edge button.
        MonoSingleton<DelusionInput>.Instance.ScrollUp += OnChoiceUpClick;
        MonoSingleton<DelusionInput>.Instance.ScrollDown += OnChoiceDnClick;

        MonoSingleton<DelusionInput>.Instance.DirectionMovedUp += OnMoveUp;
        MonoSingleton<DelusionInput>.Instance.DirectionMovedDown += OnMoveDown;
    }

    #region Events

    private void DialogueController_OnDialogueStarted()
    {
        // On start only the panels are prepared; the node text and choice labels are filled in by
        // the changed handler.
        UpdateChoicePanels();
    }

    private void UpdateChoicePanels()
    {
        // Exactly one of the two widget sets is configured per call, chosen by the current cinema
        // state.
        if (MonoSingleton<DelusionCinematics>.instance.cinemaState == DelusionCinematics.CinemaState.DialogueCinematic)
        {
            UpdateChoicePanels_CinemaLogic();
            return;
        }

        UpdateChoicePanels_NormalLogic();
    }

    private void UpdateChoicePanels_NormalLogic()
    {
        // A new node always begins with its first choice on the first button.
        m_startingChoiceIndex = 0;

        // Branching nodes get the choice layout in both DelusionGUI and DelusionCharPanels; other
        // nodes get the speech layout.
        if (MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.IsBranchingNode())
        {
            MonoSingleton<DelusionGUI>.Instance.ActivateDialogueChoice();
        }
        else
        {
            MonoSingleton<DelusionGUI>.Instance.ActivateDialogueSpeech();
        }

        if (MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.IsBranchingNode())
        {
            MonoSingleton<DelusionCharPanels>.Instance.HideDialogueSpeech();
            MonoSingleton<DelusionCharPanels>.Instance.ActivateDialogueChoice();
        }
        else
        {
            MonoSingleton<DelusionCharPanels>.Instance.HideDialogueChoice();
            MonoSingleton<DelusionCharPanels>.Instance.ActivateDialogueSpeech();
        }

        int numChoices = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.CurrentChoicesNum;

        // The arrows appear only when the list cannot fit on three buttons: five choices show
        // them, three do not.
        if (numChoices > 3)
        {
            ChoiceArrowsPanel.SetActive(true);
            MonoSingleton<DelusionCharPanels>.Instance.ActivateDialogueChoiceArrows();
        }
        else
        {
            ChoiceArrowsPanel.SetActive(false);
            MonoSingleton<DelusionCharPanels>.Instance.HideDialogueChoiceArrows();
        }

        // Buttons past the choice count are hidden. For example, one choice leaves only the first
        // button visible, and zero hides all three.
        DialogueChoice1_Btn.gameObject.SetActive(numChoices > 0);
        DialogueChoice2_Btn.gameObject.SetActive(numChoices > 1);
        DialogueChoice3_Btn.gameObject.SetActive(numChoices > 2);

        if (numChoices > 0)
        {
            // The first button is selected inside a coroutine rather than directly, so keyboard
            // and controller navigation get a starting point after the panel has been switched on.
            StartCoroutine(TimeUtils.OneFrameLater(() =>
            {
                DialogueChoice1_Btn.Select();
            }));
        }
    }

    /// <summary>
    /// true shows the cinematic speech text and hides the cinematic choices panel; false does the
    /// reverse.
    /// </summary>
    private void ToggleCinematicPanels(bool isNormalSpeech)
    {
        DialogueCinematicText.gameObject.SetActive(isNormalSpeech);
        DialogueChoicesPanel.SetActive(!isNormalSpeech);
    }

    private void UpdateChoicePanels_CinemaLogic()
    {
        // Follows the normal logic but uses the cinematic widgets, and leaves the choice arrows
        // panel and arrow buttons untouched.
        m_startingChoiceIndex = 0;

        if (MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.IsBranchingNode())
        {
            MonoSingleton<DelusionGUI>.Instance.ActivateDialogueChoice();

            ToggleCinematicPanels(false);

            MonoSingleton<DelusionCharPanels>.Instance.HideDialogueSpeech();
            MonoSingleton<DelusionCharPanels>.Instance.ActivateDialogueChoice();
        }
        else
        {
            MonoSingleton<DelusionGUI>.Instance.ActivateDialogueSpeech();
            ToggleCinematicPanels(true);

            MonoSingleton<DelusionCharPanels>.Instance.HideDialogueChoice();
            MonoSingleton<DelusionCharPanels>.Instance.ActivateDialogueSpeech();
        }

        int numChoices = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.CurrentChoicesNum;

        DialogueChoice1_Btn_Cinema.gameObject.SetActive(numChoices > 0);
        DialogueChoice2_Btn_Cinema.gameObject.SetActive(numChoices > 1);
        DialogueChoice3_Btn_Cinema.gameObject.SetActive(numChoices > 2);

        if (numChoices > 0)
        {
            StartCoroutine(TimeUtils.OneFrameLater(() =>
            {
                DialogueChoice1_Btn_Cinema.Select();
            }));
        }
    }

    private void DialogueController_OnDialogueChanged()
    {
        // Panels are updated first because that resets m_startingChoiceIndex, which UpdateChoices
        // then reads to fill the labels.
        UpdateChoicePanels();

        // DialogueText is refreshed even during cinematics, because its character count is what
        // gets reported to the controller below.
        SetupText(DialogueText);

        if (MonoSingleton<DelusionCinematics>.instance.cinemaState == DelusionCinematics.CinemaState.DialogueCinematic)
        {
            SetupText(DialogueCinematicText);
        }

        // This is valid only after SetupText, whose ForceMeshUpdate rebuilds textInfo for the new
        // string; otherwise the count would still describe the previous text.
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.SetCurTextMaxCharCnt(DialogueText.textInfo.characterCount);
        
        UpdateChoices();

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.speechNext);
    }

    private void DialogueController_OnDialogueSkip()
    {
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.speechSkip);
    }

    private void SetupText(TextMeshProText textToUpdate)
    {
        textToUpdate.text = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GetCurrentNodeText();

        // Forcing the update regenerates the mesh even when the object is inactive, so textInfo
        // matches the new text right away.
        textToUpdate.ForceMeshUpdate(true, true);
        // The controller's character count caps how many characters are visible;
        // OnDialogueTextUpdate reapplies this cap on each text update event.
        textToUpdate.maxVisibleCharacters = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GetCurrentTextCharacterCnt();
    }

    public void EnableNPCName(string parsedName, bool isVisible)
    {
        // The name is written even when isVisible is false; only the panel's active state depends
        // on the flag.
        CharacterName_Txt.text = parsedName;

        if (isVisible)
        {
            CharacterNamePanel.SetActive(true);
        }
        else
        {
            CharacterNamePanel.SetActive(false);
        }
    }

    private void UpdateChoices()
    {
        if (MonoSingleton<DelusionCinematics>.instance.cinemaState == DelusionCinematics.CinemaState.DialogueCinematic)
        {
            UpdateChoices_CinemaLogic();
            return;
        }

        UpdateChoices_NormalLogic();
    }

    private void UpdateChoices_NormalLogic()
    {
        List<string> curChoices = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GetCurrentChoicesText();

        // A label is written only if the window has a choice for its position. Labels past the end
        // keep their old text, but UpdateChoicePanels_NormalLogic has already hidden their buttons
        // by count.
        if (curChoices.Count > m_startingChoiceIndex)
        {
            DialogueChoice1_Txt.text = curChoices[m_startingChoiceIndex];
        }

        if (curChoices.Count > m_startingChoiceIndex + 1)
        {
            DialogueChoice2_Txt.text = curChoices[m_startingChoiceIndex + 1];
        }

        if (curChoices.Count > m_startingChoiceIndex + 2)
        {
            DialogueChoice3_Txt.text = curChoices[m_startingChoiceIndex + 2];
        }

        // Up is usable whenever the window is below the top. Down is usable only while choices
        // remain below the window: with five choices it is enabled at indices 0 and 1 and disabled
        // at 2, where choices 2, 3 and 4 are shown.
        DialogueChoiceUp_Btn.interactable = m_startingChoiceIndex > 0;
        DialogueChoiceDn_Btn.interactable = curChoices.Count > 3 && m_startingChoiceIndex < (curChoices.Count - 3);
    }

    private void UpdateChoices_CinemaLogic()
    {
        // Labels the cinematic buttons the same way as the normal logic; the arrow buttons'
        // interactable state is not changed here.
        List<string> curChoices = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GetCurrentChoicesText();

        if (curChoices.Count > m_startingChoiceIndex)
        {
            DialogueChoice1_Txt_Cinema.text = curChoices[m_startingChoiceIndex];
        }

        if (curChoices.Count > m_startingChoiceIndex + 1)
        {
            DialogueChoice2_Txt_Cinema.text = curChoices[m_startingChoiceIndex + 1];
        }

        if (curChoices.Count > m_startingChoiceIndex + 2)
        {
            DialogueChoice3_Txt_Cinema.text = curChoices[m_startingChoiceIndex + 2];
        }
    }

    private void DialogueController_OnDialogueTextUpdate()
    {
        // Text updates within a node skip ForceMeshUpdate; they only refresh the string and the
        // visible character cap.
        UpdateText(DialogueText);

        if (MonoSingleton<DelusionCinematics>.instance.cinemaState == DelusionCinematics.CinemaState.DialogueCinematic)
        {
            UpdateText(DialogueCinematicText);
        }
    }

    private void UpdateText(TextMeshProText textToUpdate)
    {
        textToUpdate.text = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GetCurrentNodeText();

        textToUpdate.maxVisibleCharacters = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GetCurrentTextCharacterCnt();
    }

    private void DialogueController_OnDialogueFinished()
    {
        // Plays the exit sound and deactivates the whole GUI when the controller reports that the
        // dialogue has finished.
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.speechExit);
        
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
    }

    #endregion

    #region Methods

    internal void SetDialogueVisible(bool bVisible)
    {
        // Turning visibility on also activates the arrows panel whatever the choice count; only
        // UpdateChoicePanels_NormalLogic sets it by count.
        MainPanel.SetActive(bVisible);
        SpeechActionsPanel.SetActive(bVisible);
        ChoiceArrowsPanel.SetActive(bVisible);
        CharacterNamePanel.SetActive(bVisible);
    }

    private void OnChoice1Click()
    {
        // disable player from skipping onto other dialogue (possibly the next node's), since button is tied to current
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.DoPreventSkip();
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.TransitionToTreeChoice(m_startingChoiceIndex);
    }

    private void OnChoice2Click()
    {
        // Same guard as the first choice, with offset 1; with the window at 2, this button picks
        // choice 3.
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.DoPreventSkip();
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.TransitionToTreeChoice(m_startingChoiceIndex + 1);
    }

    private void OnChoice3Click()
    {
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.DoPreventSkip();
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.TransitionToTreeChoice(m_startingChoiceIndex + 2);
    }

    private void OnChoiceUpClick()
    {
        // At the top already, so there is no scroll and no sound.
        if (m_startingChoiceIndex <= 0)
        {
            return;
        }

        // A positive index moves up by one, and the clamp keeps the result between 0 and the last
        // choice index.
        m_startingChoiceIndex = Mathf.Clamp(m_startingChoiceIndex - 1, 0,
            Mathf.Max(MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.CurrentChoicesNum - 1, 0));

        UpdateChoices();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.speechScroll);
    }

    private void OnChoiceDnClick()
    {
        int curChoicesNum = MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.CurrentChoicesNum;
        // Scrolling stops once the last three choices are visible: with six choices the window can
        // reach 3 (choices 3, 4 and 5) and no further.
        if (curChoicesNum <= 3 || m_startingChoiceIndex >= curChoicesNum - 3)
        {
            return;
        }

        // The guard leaves the index at most count minus 4 here, so one step stays within count
        // minus 3 and the upper clamp of count minus 2 never takes effect.
        m_startingChoiceIndex = Mathf.Clamp(m_startingChoiceIndex + 1, 0,
            Mathf.Max(0, MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.CurrentChoicesNum - 2));

        UpdateChoices();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.speechScroll);
    }

    #region Button Nav

    private int OnPanelSelection()
    {
        // Maps the current selection to 1, 2 or 3 for the normal choice buttons, and to 0 for
        // anything else, including the cinematic buttons or no selection.
        GameObject currentSelectedButton = EventSystem.current.currentSelectedGameObject;

        if (currentSelectedButton == DialogueChoice1_Btn.gameObject)
        {
            return 1;
        }

        if (currentSelectedButton == DialogueChoice2_Btn.gameObject)
        {
            return 2;
        }

        if (currentSelectedButton == DialogueChoice3_Btn.gameObject)
        {
            return 3;
        }

        return 0;
    }

    private Button ButtonFromIndex(int i)
    {
        // Reverses OnPanelSelection for 1 to 3; any other index gives null, which callers check
        // before selecting.
        switch (i)
        {
            case 1: return DialogueChoice1_Btn;
            case 2: return DialogueChoice2_Btn;
            case 3: return DialogueChoice3_Btn;
            default: return null;
        }
    }

    private void OnMoveDown()
    {
        int currentSelectedIndex = OnPanelSelection();
        int oldIndex = m_startingChoiceIndex;

        // Only a move down from the third button scrolls; from buttons 1 and 2, or with no normal
        // button selected, the method returns.
        if (currentSelectedIndex < 3)
        {
            return;
        }

        OnChoiceDnClick();

        // After a scroll, selecting the second button keeps the same choice highlighted: when the
        // window moves from 0 to 1, choice 2 moves from button 3 to button 2.
        if (m_startingChoiceIndex != oldIndex)
        {
            Button b = ButtonFromIndex(currentSelectedIndex - 1);
            if (b != null)
            {
                b.Select();
            }
        }
    }

    private void OnMoveUp()
    {
        int currentSelectedIndex = OnPanelSelection();
        int oldIndex = m_startingChoiceIndex;

        // Scrolls from the first button, and also when no normal choice button is selected (index
        // 0), in which case button 1 is selected after the scroll.
        if (currentSelectedIndex > 1)
        {
            return;
        }

        OnChoiceUpClick();

        // Mirrors OnMoveDown: moving the window from 2 to 1 shifts choice 2 from button 1 to
        // button 2, which is then reselected.
        if (m_startingChoiceIndex != oldIndex)
        {
            Button b = ButtonFromIndex(currentSelectedIndex + 1);
            if (b != null)
            {
                b.Select();
            }
        }
    }

    #endregion

    private void OnDlgBackClick()
    {
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.GoBackInDialogue();
    }

    private void OnDlgExitClick()
    {
        MonoSingleton<DelusionDialogueNEW>.Instance.DialogueController.EndDialogue();
    }

    private void OnDlgTradeClick()
    {
        
    }

    #endregion
}
