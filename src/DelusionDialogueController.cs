/*
 * Runs one dialogue tree at a time: SetTree picks the root node and speaker and hooks the Confirm
 * input, StartDialogueTree enters the root, and ActivateTreeNode shows each node's text, choices
 * and audio in turn. Text is typed out by a coroutine or completed at once. A Confirm press goes
 * through SkipManually, which completes running text first and on a later press moves on through
 * SkipToNextTreeNode. A one-shot guard, m_bPreventSkip, swallows the first advance request after a
 * node is entered, so the end of typing alone never moves on. Choices, fact branches, charm checks
 * and timed nodes pick the next node; a null node ends the dialogue, clearing state and firing
 * OnDialogueFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using static HideChoiceCondition;

public class DelusionDialogueController : MonoBehaviour
{
    public event DialogueAction OnDialogueChanged;
    public event DialogueAction OnDialogueTextUpdate;
    public event DialogueAction OnDialogueStarted;
    public event DialogueAction OnDialogueFinished;
    public event DialogueAction OnDialogueSkip;

    /// <summary>
    /// Full resolved text of the page on show. m_curNodeProgressingText holds the same string, and
    /// m_curTxtCharProgression is the count of characters listeners should reveal.
    /// </summary>
    string m_curNodeText = "";
    List<string> m_curNodeChoicesText = new List<string>();
    string m_curNodeProgressingText = "";
    int m_curTxtCharProgression = 0;
    int m_curTxtMaxCharCnt = 0;

    /// <summary>
    /// True once typing of the current page has finished or been completed; SkipTreeTextProgression
    /// reads it to choose between finishing the text and advancing.
    /// </summary>
    bool m_textProgressionDone = true;
    /// <summary>
    /// One-shot guard: while true, the next SkipToNextTreeNode call only clears it and returns.
    /// Entering a node sets it, so the call made when typing ends is absorbed and the player must
    /// press Confirm again to advance.
    /// </summary>
    bool m_bPreventSkip = true;
    /// <summary>
    /// Handle of the running typing coroutine, kept so that an early skip can stop it.
    /// </summary>
    Coroutine m_textProgressionRoutine;

    PlayerLook m_playerLookAt;

    internal AudioSource audioSource;

    NPCBase Speaker;
    DialogueTree tree;
    DialogueGraphNode currentNode;
    DialogueGraphNode previousNode;
    /// <summary>
    /// True only until the first node is entered after SetTree received a speaker override, so that
    /// node's own tag does not replace the override speaker.
    /// </summary>
    bool m_keepOverrideSpeaker;

    public string GetCurrentNodeText() { return m_curNodeProgressingText; }
    public int GetCurrentTextCharacterCnt() { return m_curTxtCharProgression; }
    public List<string> GetCurrentChoicesText() { return m_curNodeChoicesText; }
    /// <summary>
    /// True when the node needs the player to pick: several choices, or a single choice with its
    /// own text. Branch-type nodes and nodes without choices give false, and a single choice with
    /// empty text counts as a plain continue.
    /// </summary>
    public bool IsBranchingNode()
    {
        if (currentNode != null)
        {
            if (currentNode.Type == EDialogueTransitionType.Branch)
            {
                return false;
            }

            if (currentNode.Choices.Count == 0)
            {
                return false;
            }

            if (currentNode.Choices.Count > 1 ||
                !string.IsNullOrEmpty(currentNode.Choices[0].Default))
            {
                return true;
            }		
        }

        return false;
    }
    public string GetNPCName()
    {
        if (Speaker)
        {
            return Speaker.name;
        }

        return "";
    }

    /// <summary>
    /// Counts choices that are neither hidden by their fact condition nor hidden after an earlier
    /// pick. This is the same filter that builds m_curNodeChoicesText, so the count matches that
    /// list.
    /// </summary>
    public int CurrentChoicesNum
    {
        get 
        {
            if (currentNode != null)
            {
                int cnt = 0;
                for (int i = 0; i < currentNode.Choices.Count; ++i)
                {
                    if (!currentNode.Choices[i].IsHidden
                        && !hiddenAfterSelect.Contains(currentNode.Choices[i]))
                    {
                        cnt++;
                    }
                }
                return cnt;
            }
            return 0;
        }
    }

    /// <summary>
    /// When no player is found, m_playerLookAt stays null and EndDialogue skips the look reset.
    /// </summary>
    public void Start()
    {
        m_bPreventSkip = false;

        GameObject playerObject = DelusionManager.Instance.GetPlayer(true);
        m_playerLookAt = playerObject ? playerObject.GetComponent<PlayerLook>() : null;

        m_hasExtendedText = false;
        m_extendedTextID = -1;
    }

    /// <summary>
    /// Audio clips and the auto-skip flag of the node being entered, read once in ActivateTreeNode;
    /// all pages of an extended-text node share this array.
    /// </summary>
    AudioClip[] currentNodeAudioClips = null;
    bool currentNodeAudioAutoSkips = false;
    /// <summary>
    /// Set while a clip plays on a node whose text asks to skip after audio; Update advances once
    /// the source stops playing.
    /// </summary>
    bool audioAutoSkipPending = false;
    
    private void Update()
    {
        // The advance still passes through m_bPreventSkip, so if the guard is up this call only
        // clears it.
        if (audioAutoSkipPending && !audioSource.isPlaying)
        {
            audioAutoSkipPending = false;
            SkipToNextTreeNode();
        }
    }

    /// <summary>
    /// Must run before StartDialogueTree, which enters the node chosen here. The speaker comes from
    /// the override tag when one is given, otherwise from the root node's tag. Each call adds a
    /// Confirm handler, and EndDialogue removes one.
    /// </summary>
    public void SetTree(DialogueTree tree, string speakerTagOverride = null)
    {
        this.tree = tree;
        currentNode = tree.GetRootNode();

        GameObject playerObject = DelusionManager.Instance.GetPlayer(true);
        m_playerLookAt = playerObject ? playerObject.GetComponent<PlayerLook>() : null;

        m_bPreventSkip = false;

        if (currentNode != null)
        {
            Speaker = GetNewSpeakerByTag(speakerTagOverride != null ? speakerTagOverride : currentNode.SpeakerTag);
        }
        m_keepOverrideSpeaker = speakerTagOverride != null;

        MonoSingleton<DelusionInput>.Instance.Confirm += new Action(SkipManually);
    }

    /// <summary>
    /// Scans every NPCBase in the scene and returns the first whose NPCTag matches, or null when
    /// none does. It runs for each entered node that names a speaker.
    /// </summary>
    NPCBase GetNewSpeakerByTag(string speakerTag)
    {
        NPCBase[] allNPCs = UnityEngine.Object.FindObjectsOfType<NPCBase>();
        foreach (NPCBase npc in allNPCs)
        {
            if (npc.NPCTag == speakerTag)
            {
                return npc;
            }
        }

        return null;
    }

    /// <summary>
    /// Drops the tree and current node, so later null checks see no dialogue, and raises the guard
    /// so a stray skip is absorbed. Emptying hiddenAfterSelect brings back choices hidden after
    /// selection.
    /// </summary>
    public void ClearData()
    {
        m_curNodeText = "";
        m_curNodeProgressingText = "";
        m_curTxtCharProgression = 0;
        m_curTxtMaxCharCnt = 0;
        m_curNodeChoicesText.Clear();
        m_bPreventSkip = true;
        m_hasExtendedText = false;
        m_extendedTextID = -1;

        tree = null;
        currentNode = null;
        
        hiddenAfterSelect.Clear();
    }

    /// <summary>
    /// Raises the guard before entering, though ActivateTreeNode raises it again itself.
    /// </summary>
    public void StartDialogueTree()
    {
        m_bPreventSkip = true;
        if (OnDialogueStarted != null)
        { 
            OnDialogueStarted();
        }
        ActivateTreeNode(currentNode);
    }

    /// <summary>
    /// Stops the previous page's clip before looking up the new one, so pages without audio are
    /// silent. Auto-skip is armed only when a clip actually starts.
    /// </summary>
    private void PlayDialogueAudioClip()
    {
        audioAutoSkipPending = false;

        audioSource.Stop();

        AudioClip clipToPlay = GetCurrentNodeAudio();
        if (clipToPlay == null)
        {
            return;
        }
        
        Debug.Log($"time to play dialogue audio clip {clipToPlay}");

        if (currentNodeAudioAutoSkips)
        {
            audioAutoSkipPending = true;
        }
        audioSource.clip = clipToPlay;
        audioSource.Play();
    }
    /// <summary>
    /// Entering a node: StopAllCoroutines cancels the old node's typing, page loop and pending
    /// timed transition. The enter action runs before any text is shown and may end the dialogue. A
    /// non-Branch node with empty default text shows nothing and moves straight on after releasing
    /// the guard, so such nodes can chain within one call.
    /// </summary>
    public void ActivateTreeNode(DialogueGraphNode node)
    {
        StopAllCoroutines();
        m_bPreventSkip = true;
        previousNode = currentNode;
        currentNode = node;

        if (currentNode != null)
        {
            currentNodeAudioClips = currentNode.Text != null ? currentNode.Text.audioClips : null;
            currentNodeAudioAutoSkips = currentNode.Text != null ? currentNode.Text.skipAfterAudio : false;
        }
        else
        {
            currentNodeAudioClips = null;
            currentNodeAudioAutoSkips = false;
        }

        if (currentNode == null)
        {
            EndDialogue();
            return;
        }

        // The override speaker lasts for the first node only. Later nodes with a non-empty tag
        // replace the speaker, and nodes with no tag keep the previous one.
        if (m_keepOverrideSpeaker)
        {
            m_keepOverrideSpeaker = false;
        }
        else if (!string.IsNullOrEmpty(currentNode.SpeakerTag))
        {
            Speaker = GetNewSpeakerByTag(currentNode.SpeakerTag);
        }

        if (Speaker != null)
        {
            Speaker.CalculateCharName();
        }

        if (DoNodeAction(currentNode.OnNodeEnter) == EDialogueActionType.EndDialogue)
        {
            return;
        }

        // Catches a dialogue ended during the enter action by some other route, since EndDialogue
        // clears currentNode.
        if (currentNode == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(currentNode.Text.Default) && currentNode.Type != EDialogueTransitionType.Branch)
        {
            m_bPreventSkip = false;
            SkipToNextTreeNode();
        }
        else
        {
            // Nodes with extra pages go to a coroutine that shows Default and then each
            // ExtendedDefault entry. Other nodes show their text and choices at once.
            m_hasExtendedText = currentNode.Text.ExtendedDefault.Count > 0;
            m_extendedTextID = -1;

            PlayDialogueAudioClip();

            if (m_hasExtendedText)
            {
                StartCoroutine(ExtendedTreeTextProgression());
            }
            else
            {
                ProcessCurrentTreeTextData();
            }
        }
    }
    /// <summary>
    /// Polls each frame for m_extendedTextChanged, which is set here at start and by
    /// SkipToNextTreeNode on each advance, then loads the page for m_extendedTextID. Index -1 means
    /// Default and 0 upward indexes ExtendedDefault. With two extra pages it shows Default, [0],
    /// [1], and the loop stops once the index reaches 2. Pages shown here list no choices and skip
    /// the fact-based text conditions.
    /// </summary>
    private IEnumerator ExtendedTreeTextProgression()
    {
        m_extendedTextID = -1;
        m_extendedTextChanged = true;
        
        do
        {
            if (m_extendedTextChanged)
            {
                m_extendedTextChanged = false;

                m_curNodeText = m_extendedTextID < 0 ? DelusionTextFiles.Instance.GetTextByTags(currentNode.Text.Default) : DelusionTextFiles.Instance.GetTextByTags(currentNode.Text.ExtendedDefault[m_extendedTextID]);
                m_curNodeProgressingText = m_curNodeText;
                m_curTxtCharProgression = 0;
                m_curTxtMaxCharCnt = m_curNodeText.Length;
                m_curNodeChoicesText.Clear();

                PlayDialogueAudioClip();
                
                if (OnDialogueChanged != null)
                { 
                    OnDialogueChanged();
                }

                // As in ProcessCurrentTreeTextData, the text is typed out when TextProgression is
                // on and completed at once when it is off.
                if (DelusionDialogueNEW.Instance.TextProgression)
                {
                    m_textProgressionRoutine = StartCoroutine(StartTreeTextProgression());
                }
                else
                {
                    SkipTreeTextProgression();
                }
            }
            
            yield return null;
        }
        while (m_extendedTextID < currentNode.Text.ExtendedDefault.Count);
    }

    /// <summary>
    /// Resolves the node text through its fact conditions and collects the visible choice texts,
    /// then notifies listeners before typing starts so they see the full text and choices.
    /// </summary>
    void ProcessCurrentTreeTextData()
    {
        m_curNodeText = GetDialogueText(currentNode.Text);
        m_curNodeProgressingText = m_curNodeText;
        m_curTxtCharProgression = 0;
        m_curTxtMaxCharCnt = m_curNodeText.Length;
        m_curNodeChoicesText.Clear();
        
        for (int i = 0; i < currentNode.Choices.Count; ++i)
        {
            if (!currentNode.Choices[i].IsHidden
                && !hiddenAfterSelect.Contains(currentNode.Choices[i]))
            {
                m_curNodeChoicesText.Add(GetDialogueText(currentNode.Choices[i]));
            }
        }

        if (OnDialogueChanged != null)
        { 
            OnDialogueChanged();
        }

        if (DelusionDialogueNEW.Instance.TextProgression)
        {
            m_textProgressionRoutine = StartCoroutine(StartTreeTextProgression());
        }
        else
        {
            SkipTreeTextProgression();
        }
    }

    /// <summary>
    /// Maps the page to a clip: the Default page (index -1) gets clip 0, and extended page i gets
    /// clip i + 1. With two clips and three pages, the first two pages get clips 0 and 1 and the
    /// last page gets none.
    /// </summary>
    public AudioClip GetCurrentNodeAudio()
    {
        if (currentNodeAudioClips == null)
        {
            return null;
        }
        if (currentNodeAudioClips.Length == 0)
        {
            return null;
        }

        if (m_extendedTextID == -1)
        {
            return currentNodeAudioClips[0];
        }

        if (m_extendedTextID + 1 < currentNodeAudioClips.Length)
        {
            return currentNodeAudioClips[m_extendedTextID + 1];
        }
        
        return null;
    }

    /// <summary>
    /// iChoice counts only visible choices, as the UI lists them, so the loop maps it back to the
    /// raw index. With choices A (hidden), B and C, iChoice 1 picks C at raw index 2. An index with
    /// no match leaves the raw index at 0. OnChoice is indexed in step with Choices.
    /// </summary>
    public void TransitionToTreeChoice(int iChoice)
    {
        int choiceValidAction = 0;
        int choiceReadIdx = -1;

        for (int i = 0; i < currentNode.Choices.Count; ++i)
        {
            if (!currentNode.Choices[i].IsHidden 
                && !hiddenAfterSelect.Contains(currentNode.Choices[i]))
            {
                choiceReadIdx++;

                if (choiceReadIdx == iChoice)
                {
                    choiceValidAction = i;
                }
            }
        }

        if (choiceValidAction >= currentNode.OnChoice.Count || choiceValidAction < 0)
        {
            Debug.LogWarning($"Trying to do action for {iChoice} while having {currentNode.OnChoice.Count} choice actions");
            return;
        }
        
        DialogueNodeActionData action = currentNode.OnChoice[choiceValidAction];
        
        DoNodeAction(action);

        
        // A non-ending choice with no connected node ends the dialogue here. EndDialogue clears
        // currentNode, so the block below is then skipped.
        if (action.Type != EDialogueActionType.EndDialogue && currentNode.GetChoiceConnection(choiceValidAction) == null)
        {
            EndDialogue();
        }

        if (currentNode != null && currentNode.GetNext() != null)
        {
            // Filters the choice out of later visits. The set matches by content, so any other
            // choice with equal content is hidden as well.
            if (currentNode.Choices[choiceValidAction].HideCondition.hideIfSelectedOnce)
            {
                hiddenAfterSelect.Add(currentNode.Choices[choiceValidAction]);
            }
            ActivateTreeNode(currentNode.GetChoiceConnection(choiceValidAction));
        }
    }

    /// <summary>
    /// Takes the first visible choice; the delayed transition of timed nodes uses this.
    /// </summary>
    public void TransitionOnInput()
    {
        if (currentNode != null)
        {
            TransitionToTreeChoice(0);
        }
    }

    /// <summary>
    /// Started once typing of a Time-type node finishes. ActivateTreeNode's StopAllCoroutines
    /// cancels it if the node is left first.
    /// </summary>
    IEnumerator OnLateTransition(float Time)
    {
        yield return new WaitForSeconds(Time);
        TransitionOnInput();
    }


    /// <summary>
    /// Speaker and player look are released while still set, and only then does ClearData run;
    /// OnDialogueFinished fires last. Removing a freshly built delegate works because delegates
    /// with the same target and method compare equal.
    /// </summary>
    public void EndDialogue()
    {
        Debug.Log("Dialogue ended");

        audioSource.Stop();
        currentNodeAudioClips = null;
        currentNodeAudioAutoSkips = false;

        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.Confirm -= new Action(SkipManually);
        }

        if (Speaker)
        {
            Speaker.FinishTalking();
        }

        if (m_playerLookAt)
        {
            m_playerLookAt.ExitForcedLook();
        }

        ClearData();

        DelusionCinematics.instance.EndDialogueCinematic();

        if (OnDialogueFinished != null)
        {
            OnDialogueFinished();
        }
    }

    /// <summary>
    /// Returns the action's type so callers can tell whether it ended the dialogue; a null action
    /// or None does nothing. SetFact tries Param as an integer first, then as a boolean: "3" stores
    /// 3, "true" stores true, and other text stores nothing. The call types send Name as a message
    /// with Param as its argument.
    /// </summary>
    EDialogueActionType DoNodeAction(DialogueNodeActionData iActionData)
    {
        if (iActionData == null || iActionData.Type == EDialogueActionType.None)
        {
            return EDialogueActionType.None;
        }

        switch (iActionData.Type)
        {
            default:
                break;
            case EDialogueActionType.SetFact:
                {
                    int iVal;
                    if (Int32.TryParse(iActionData.Param, out iVal))
                    {
                        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(iActionData.Name, iVal);
                    }
                    else
                    {
                        bool bVal;
                        if (Boolean.TryParse(iActionData.Param, out bVal))
                        {
                            MonoSingleton<DelusionSave>.Instance.Facts.SetFact(iActionData.Name, bVal);
                        }
                    }

                    break;
                }

            case EDialogueActionType.CallOnSpeaker:
                {
                    if (Speaker)
                    {
                        Speaker.gameObject.SendMessage(iActionData.Name, iActionData.Param);
                    }
                    break;
                }
            case EDialogueActionType.CallOnPlayer:
                {
                    GameObject player = GameObject.FindGameObjectWithTag("Player");
                    if (player)
                    {
                        player.SendMessage(iActionData.Name, iActionData.Param);
                    }
                    break;
                }
            case EDialogueActionType.EndDialogue:
                {
                    EndDialogue();
                    break;
                }
            case EDialogueActionType.RefreshHiddenChoices:
                {
                    hiddenAfterSelect.Clear();
                    break;
                }
        }

        return iActionData.Type;
    }

    /// <summary>
    /// Null data gives an empty string. Conditions are tried in list order and the first one that
    /// holds supplies the text; if none holds, Default is used. Every result is passed through
    /// GetTextByTags.
    /// </summary>
    string GetDialogueText(DialogueNodeTextData iTextData)
    {
        if (iTextData == null)
        {
            return "";
        }
        if (iTextData.FactBasedConditions.Count == 0)
        {
            return DelusionTextFiles.Instance.GetTextByTags(iTextData.Default);
        }

        for (int i = 0; i < iTextData.FactBasedConditions.Count; ++i)
        {
            FactBasedConditionText factBasedConditionText = iTextData.FactBasedConditions[i];
            Debug.Log("validating " + factBasedConditionText.FactKey);
            if (FactDB.ValidateFactCondition(factBasedConditionText.FactKey, 
                factBasedConditionText.FactValue, factBasedConditionText.Condition, false))
            {
                return DelusionTextFiles.Instance.GetTextByTags(factBasedConditionText.Text);
            }
        }

        return DelusionTextFiles.Instance.GetTextByTags(iTextData.Default);
    }

    /// <summary>
    /// Fires OnDialogueSkip only when the press completed running text, not when it advanced to
    /// another node.
    /// </summary>
    void SkipManually()
    {
        if (SkipTreeTextProgression())
        {
            OnDialogueSkip?.Invoke();
        }
    }

    //returns if the text was skipped
    public bool SkipTreeTextProgression()
    {
        // Acts only in the SPEECH state. If typing was still running, it completes the text and
        // returns true; if typing was already done, it asks SkipToNextTreeNode to advance and
        // returns false. The typing coroutine's own end also calls this, and that advance is the
        // one the entry guard absorbs.
        if (DelusionManager.Instance.CurrentGameState != DelusionManager.GameState.SPEECH)
        {
            return false;
        }

        //Set the text to the end
        m_curNodeProgressingText = m_curNodeText;
        m_curTxtCharProgression = m_curTxtMaxCharCnt;
        // Read before SetTreeTextProgressionDone sets the flag, so it records whether typing had
        // already finished when this call began.
        bool skipNow = m_textProgressionDone;

        if (OnDialogueTextUpdate != null)
        { 
            OnDialogueTextUpdate();
        }

        // A typing run stopped early never makes its own closing call, so the guard that call
        // would use up is released here.
        if (m_textProgressionRoutine != null)
        {
            StopCoroutine(m_textProgressionRoutine);
            m_textProgressionRoutine = null;
            if (!skipNow) m_bPreventSkip = false;
        }

        SetTreeTextProgressionDone();

        if (skipNow)
        {
            SkipToNextTreeNode();
        }

        return !skipNow;
    }

    /// <summary>
    /// Timed nodes start their delayed transition only after the text is fully shown, whether typed
    /// out or completed by a press.
    /// </summary>
    void SetTreeTextProgressionDone()
    {
        m_textProgressionDone = true;

        if (currentNode != null)
        {
            if (currentNode.Type == EDialogueTransitionType.Time)
            {
                StartCoroutine(OnLateTransition(currentNode.Time));
            }
        }
    }

    /// <summary>
    /// Page state of a node with extra pages: whether pages remain, the current page index (-1 for
    /// Default), and a flag the page coroutine polls.
    /// </summary>
    bool m_hasExtendedText;
    bool m_extendedTextChanged;
    int m_extendedTextID;
    /// <summary>
    /// On an extended node it first moves to the next page, raising the guard so that page's typing
    /// end does not advance again; it leaves the node only after the last page. A fact branch with
    /// exactly two branches picks the first branch when the condition holds, otherwise the second.
    /// A charm check picks the first branch on success or a lucky roll, showing a note either way.
    /// Nodes with zero or one choice go to their first next node, or end the dialogue if there is
    /// none; nodes with more choices wait for TransitionToTreeChoice.
    /// </summary>
    void SkipToNextTreeNode()
    {
        if (m_bPreventSkip)
        {
            m_bPreventSkip = false;
            return;
        }
        
        if (m_hasExtendedText)
        {
            m_extendedTextID++;
            m_extendedTextChanged = true;

            if (m_extendedTextID < currentNode.Text.ExtendedDefault.Count)
            { 
                m_bPreventSkip = true;
                return;
            }

            m_hasExtendedText = false;
        }

        List<DialogueGraphNode> branches = currentNode.GetBranches();
        DialogueBranching curBranch = currentNode.Branching;

        if (curBranch != null)
        {
            DialogueGraphNode busFactBranch = branches.Count > 0 ? branches[0] : null;
            DialogueGraphNode elseBranch = branches.Count > 1 ? branches[1] : null;

            // A fact branch with no key, or with other than two branches, falls through to the
            // plain next-node handling below.
            if (curBranch.CheckCharm == false)
            {
                if (!string.IsNullOrEmpty(curBranch.FactKey) && branches.Count == 2)
                {
                    if (FactDB.ValidateFactCondition(curBranch.FactKey, curBranch.FactValue, curBranch.Condition, false))
                    {
                        ActivateTreeNode(busFactBranch);
                    }
                    else
                    {
                        ActivateTreeNode(elseBranch);
                    }
                    return;
                }
            }
            else if (curBranch.CheckCharm == true)
            {
                if (!string.IsNullOrEmpty(curBranch.CharmValue))
                {
                    if (FactDB.ValidateCharmCondition(curBranch.CharmValue, curBranch.Condition))
                    {
                        DelusionNote.Instance.StartCharmNote(true, true, false);
                        ActivateTreeNode(busFactBranch);
                    }
                    else
                    {
                        if (DelusionDiceRoll.Instance.CharmLuckySuccess())
                        {
                            DelusionNote.Instance.StartCharmNote(true, true, true);
                            ActivateTreeNode(busFactBranch);
                        }
                        else
                        {
                            DelusionNote.Instance.StartCharmNote(false, true, false);
                            ActivateTreeNode(elseBranch);
                        }
                    }
                    return;
                }
            }
        }

        if (currentNode.Choices.Count == 0)
        {
            List<DialogueGraphNode> next = currentNode.GetNext();
            ActivateTreeNode((next != null && next.Count > 0) ? next[0] : null);
        }
        else if (currentNode.Choices.Count == 1)
        {
            List<DialogueGraphNode> next = currentNode.GetNext();
            ActivateTreeNode((next != null && next.Count > 0) ? next[0] : null);
        }
    }

    /// <summary>
    /// Reveals one more character, notifies listeners, then waits TextProgressionSpeed seconds, so
    /// 20 characters at 0.1 take about 2 seconds. The count rises before the wait, so the first
    /// character shows at once. Empty text finishes without any reveal.
    /// </summary>
    IEnumerator StartTreeTextProgression()
    {
        m_textProgressionDone = false;
        m_curNodeProgressingText = m_curNodeText;

        if (m_curNodeText.Length == 0)
        {
            m_textProgressionDone = true;
        }
        while (!m_textProgressionDone)
        {
            m_curTxtCharProgression += 1;
            if (OnDialogueTextUpdate != null)
            { 
                OnDialogueTextUpdate();
            }

            yield return new WaitForSeconds(DelusionDialogueNEW.Instance.TextProgressionSpeed);
            if (m_curTxtCharProgression >= m_curTxtMaxCharCnt)
            {
                m_textProgressionDone = true;
            }
        }
        SkipTreeTextProgression();
    }

    /// <summary>
    /// Re-enters the previous node and runs its enter action again. With no previous node,
    /// ActivateTreeNode(null) ends the dialogue.
    /// </summary>
    public void GoBackInDialogue()
    {
        if (previousNode == null)
        {
            Debug.LogWarning("Trying to get back to non-existent dialogue node");
        }
        
        ActivateTreeNode(previousNode);
    }

    public void DoPreventSkip()
    {
        m_bPreventSkip = true;
    }

    /// <summary>
    /// Changes the character count at which typing stops and to which a skip jumps.
    /// </summary>
    public void SetCurTextMaxCharCnt(int maxCharCnt)
    {
        m_curTxtMaxCharCnt = maxCharCnt;
    }
    /// <summary>
    /// Choices picked with hideIfSelectedOnce, compared by content equality and cleared by
    /// ClearData or a RefreshHiddenChoices action.
    /// </summary>
    HashSet<DialogueNodeTextData> hiddenAfterSelect = new HashSet<DialogueNodeTextData>();
}
