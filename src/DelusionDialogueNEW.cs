/*
 * Scene-level entry point for dialogue, reached through its singleton Instance. It holds the
 * typing speed and on/off settings the controller reads, adds the controller to its own GameObject
 * when none is assigned, and prepares the dialogue panel. ActivateDialogueTree switches the GUI to
 * speech, then sets and starts the tree in that order.
 */
using System.Collections;
using UnityEngine;

public class DelusionDialogueNEW : MonoSingleton<DelusionDialogueNEW>
{
    public float TextProgressionSpeed = 0.1f;
    public bool TextProgression = true;
    public AudioSource audioSource;

    internal DelusionDialogueController DialogueController;
    public DialoguePanelController DialogueControllerPanel;
    public GameObject PanelsCanvas;

    public void Start()
    {
        if (DialogueController == null)
        {
            DialogueController = gameObject.AddComponent<DelusionDialogueController>();
            DialogueController.audioSource = audioSource;
        }

        if (DialogueControllerPanel == null)
        {
            DialogueControllerPanel = GameObject.FindObjectOfType<DialoguePanelController>();
        }
        if (DialogueControllerPanel != null)
        {
            DialogueControllerPanel.SetupPanel();
            DialogueControllerPanel.gameObject.SetActive(true);
            StartCoroutine(DelayedDeactivateGUI());
        }
    }

    /// <summary>
    /// Yielding a plain value waits one frame, so the GUI is deactivated only after the panel has
    /// been set up and shown.
    /// </summary>
    IEnumerator DelayedDeactivateGUI()
    {
        yield return 1;
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
    }

    public void ActivateDialogueTree(DialogueTree tree, string SpeakerTagOverride)
    {
        MonoSingleton<DelusionGUI>.Instance.ActivateDialogueSpeech();
        DialogueController.SetTree(tree, SpeakerTagOverride);
        DialogueController.StartDialogueTree();
    }

    /// <summary>
    /// When the name is known, a missing tag or empty text hides the name field. An unknown name
    /// shows the NPC_NONE text with the visibility as passed.
    /// </summary>
    public void ActivateCharacterName(bool isVisible, string nameDataTag = null, bool nameIsKnown = true)
    {
        string npcName = null;

        if (nameIsKnown)
        {
            if (!string.IsNullOrEmpty(nameDataTag))
            {
                npcName = DelusionTextFiles.Instance.GetText(nameDataTag);
            }
            if (string.IsNullOrEmpty(npcName))
            {
                isVisible = false;
            }
        }
        else
        {
            npcName = DelusionTextFiles.Instance.GetText("NPC_NONE");
        }

        DialogueControllerPanel.EnableNPCName(npcName, isVisible);
    }
}
