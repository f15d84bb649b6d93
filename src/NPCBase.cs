/*
 * Runs a conversation with an NPC and carries out the actions that dialogue events ask for.
 * StartTalking checks that the game is running and the speaker isn't dying. It then opens the
 * dialogue tree, shows the name, enters the speaking state and forces the camera to look at the
 * NPC. While isSpeaking is set, Update turns the parent object toward the player. When talking
 * ends, through FinishTalking or the GUI exit event hooked in Start, a 4-second realtime window
 * lets Update turn the parent back to the yaw stored in Start. The remaining public methods mostly
 * take one string, split on commas, and hand off to inventory, tasks, saved facts, shops,
 * transactions, charm, cinematics and sibling components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;


/// <summary>
/// Unity adds a QuestObject when this component is added in the editor; Start still looks one up
/// and adds it at runtime if none is found.
/// </summary>
[RequireComponent(typeof(QuestObject))]
public class NPCBase : MonoBehaviour
{
    public enum SpeechTypeTest {speech, choice};

    [Header("Key Variables")]
    public string NPCTag = "";
    public string dialogueTitle = "";
    public DialogueTree dialogueTree;
    QuestObject QuestObjectRef;
    [Header("NPC Name. None if null.")]
    public string NPC_NameTag;
    /// <summary>
    /// Name of a saved bool fact. CalculateCharName reads it to decide whether the name is known,
    /// and KnowName sets it to true. If it is empty, the name always counts as known.
    /// </summary>
    public string nameRevealedOnFact;

    [Header("NPC Faction. Overwtitten by Enemycontroller.")]
    public Factions speakerFaction;

    [Header("LookAt Targets")]
    public Transform lookTarget;
    public Transform secondaryLookTarget;

    [Header("Char World State")]
    public CharWorldState newWorldState = CharWorldState.CharQuests; 

    /// <summary>
    /// The object that is actually rotated. It is taken from transform.parent in Start, so this
    /// component must sit on a child object.
    /// </summary>
    private GameObject parentObject;
    /// <summary>
    /// Set in StartTalkingLogic and cleared in FinishTalkingLogic; while it is set, Update turns
    /// toward the player.
    /// </summary>
    private bool isSpeaking;
    /// <summary>
    /// True only during the 4-second IsReturning window, and cleared early if a new conversation
    /// starts.
    /// </summary>
    private bool isReturning;

    [Header("Main Variables")]
    public Animator characterAnim;
    private GameObject player;
    /// <summary>
    /// When false, Update does nothing, so the NPC neither turns to the player nor turns back.
    /// </summary>
    public bool looksAtPlayer;
    /// <summary>
    /// The turn back to defaultRotation after talking is applied only when this is set.
    /// </summary>
    public bool characterDoesntMove;
    /// <summary>
    /// Yaw of the parent in degrees, captured once in Start and used as the target when turning
    /// back.
    /// </summary>
    private float defaultRotation;
    /// <summary>
    /// Any value above 0.5 zooms the camera when talking starts and resets the FOV when it ends;
    /// 0.5 or less leaves the FOV alone.
    /// </summary>
    public float fovZoomMultiplier;

    
    [Header("TriggerTask [or call Task(id, stage)]")]
    public string questTitleString;
    public int questStage;
    public int questStageAlt;
    public int questStage3;
    public int questStagePopup;

    [Header("Dialogue Poses")]
    public CharDialoguePoses charDialoguePoses;

    [Header("Simple Activation Script")]
    public TriggerWithScript triggerWithScript;

    [Header("Shop Script")]
    public ShopSpeaker shopSpeaker;

    [Header("Non=shop transaction")]
    public CharTransaction transaction;

    [Header("Charm Success Script")]
    public CharCharm charm;

    [Header("Controller Script")]
    public EnemyController enemyController;

    [Header("Academy Portal")]
    public TransitAcademyPortal academyPortalScript;

    [Header("Send Message")]
    public GameObject sendMessageToMe;

    [Header("Teleportation Point")]
    public Transform teleportPlayerToMe;

    [Header("InfoPrinters")]
    public InfoPrinter infoPrinter1;
    public InfoPrinter infoPrinter2;

    [Header("Enemy Faction Changer")]
    public EnemyFactionChanger enemyFactionChanger;

    void Start()
    {
        if (QuestObjectRef == null)
        {
            QuestObjectRef = GetComponent<QuestObject>();
            if (QuestObjectRef == null)
            {
                QuestObjectRef = gameObject.AddComponent<QuestObject>();
            }
        }

        // Throws if this object has no parent, since parentObject and the stored yaw depend on it.
        parentObject = this.gameObject.transform.parent.gameObject;
        defaultRotation = parentObject.transform.eulerAngles.y;

        // Every NPC that subscribes gets each GUI exit event. Only the one whose isSpeaking is set
        // stops its animation and starts turning back.
        if(DelusionGUI.Instance != null) 
            DelusionGUI.Instance.OnGUIExit += FinishTalkingLogic;

    }

    /// <summary>
    /// Unsubscribes so the GUI singleton doesn't keep calling this component after it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if(DelusionGUI.Instance != null)
            DelusionGUI.Instance.OnGUIExit -= FinishTalkingLogic;
    }

    /// <summary>
    /// Discards the result of StartTalking.
    /// </summary>
    public void PlayerUse()
    {
        StartTalking();
    }

    /// <summary>
    /// Returns false with no side effects when the game state isn't RUNNING or the controller
    /// reports the enemy dying. Otherwise it returns true, even when there is no dialogue tree,
    /// which only logs a warning before the speaking state is still entered.
    /// </summary>
    public bool StartTalking()
    {
        if (DelusionManager.Instance.CurrentGameState != DelusionManager.GameState.RUNNING)
        {
            Debug.LogError("[DIALOGUE] - Trying to trigger dialogue when game is not RUNNING. Gamestate == " + DelusionManager.Instance.CurrentGameState);
            return false;
        }        

        if (enemyController != null && enemyController.myStats.enemyIsDying)
        {
            return false;
        }

        if (dialogueTree != null) 
        {
            DelusionDialogueNEW.Instance.ActivateDialogueTree(dialogueTree, NPCTag);
        }
        else
        {
            Debug.LogWarning("This NPC has no dialogue title.");
        }

        // Runs after the tree is activated, so the name shown matches the current fact value.
        CalculateCharName();

        StartTalkingLogic();
        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.speechOpen);

        if (enemyController != null)
            enemyController.StartedTalking();

        DelusionManager.Instance.PlayerForcedLook(lookTarget);

        // The same 0.5 threshold is checked in FinishTalkingLogic, so a zoom here is always paired
        // with a reset there.
        if (fovZoomMultiplier > 0.5f)
            DelusionManager.Instance.PlayerCameraZoom(fovZoomMultiplier);
        
        return true;
    }

    /// <summary>
    /// Name precedence is NPC_NameTag, then NPCTag. If both are empty, nameTagExists stays false
    /// and the name is "". For example, NPC_NameTag "", NPCTag "Guard" and a nameRevealedOnFact
    /// whose stored value is false produce ActivateCharacterName(true, "Guard", false).
    /// </summary>
    public void CalculateCharName()
    {
        bool nameTagExists = false;
        string finalNameTag = "";
        if (!string.IsNullOrEmpty(NPC_NameTag))
        {
            finalNameTag = NPC_NameTag;
            nameTagExists = true;
        }
        else if (!string.IsNullOrEmpty(NPCTag))
        {
            finalNameTag = NPCTag;
            nameTagExists = true;
        }

        bool finalKnowName = true;
        if (!string.IsNullOrEmpty(nameRevealedOnFact))
        {
            // finalKnowName starts as true and is replaced by the stored fact only when a fact
            // name is configured.
            DelusionSave.Instance.Facts.GetFact(nameRevealedOnFact, out finalKnowName);
        }

        Debug.Log("NPC NAME!! : nameTag = " + finalNameTag + " and nameIsKnown = " + finalKnowName);
        DelusionDialogueNEW.Instance.ActivateCharacterName(nameTagExists, finalNameTag, finalKnowName);
    }

    /// <summary>
    /// Unlike the GUI exit path, which only runs FinishTalkingLogic, this also notifies the
    /// QuestObject that the player talked and releases the forced camera look.
    /// </summary>
    public void FinishTalking()
    {
        if (QuestObjectRef)
        {
            QuestObjectRef.CallTalked();
        }

        FinishTalkingLogic();
        DelusionManager.Instance.CancelPlayerForcedLook();
    }

    /// <summary>
    /// Turning toward the player needs both isSpeaking and a cached player. After talking ends, the
    /// turn back runs only for characterDoesntMove NPCs and only while isReturning is set.
    /// </summary>
    void Update()
    {
        if (!looksAtPlayer)
        {
            return;
        }

        if (isSpeaking && player != null)
        {
            TurnToFaceTarget(player.transform);
        }
        else if (isReturning && characterDoesntMove)
        {
            ReturnToDefaultPos();
        }
        
    }

    void StartTalkingLogic()
    {        
        // Set before the animator call so Update starts turning on the next frame.
        isSpeaking = true;

        if(characterAnim != null)
            characterAnim.SetBool("isSpeaking", true);


        // The player is looked up once and kept. If the manager has none yet, player stays null
        // and Update skips turning until a later conversation finds it.
        if (player == null)
        {
            if (DelusionManager.Instance.GetPlayer() != null) //doesn't assign instantly
            {
                player = DelusionManager.Instance.GetPlayer();
            }
        }
        // Stops a pending IsReturning from an earlier conversation, so its timer can't later set
        // isReturning during this one.
        StopAllCoroutines();
        isReturning = false;
        StopAllCoroutines();
    }

    void FinishTalkingLogic()
    {
        // Guards the animation and return steps so a GUI exit with no active conversation doesn't
        // start a return.
        if (isSpeaking == true)
        {
            if (enemyController != null)
                enemyController.FinishedTalking();

            if (characterAnim != null)
                characterAnim.SetBool("isSpeaking", false);

            StopAllCoroutines();

            // Unity can't start a coroutine on an inactive object, so an NPC hidden
            // mid-conversation skips the return phase.
            if(gameObject.activeInHierarchy)
                StartCoroutine(IsReturning());
        }
        
        // The FOV is reset for every multiplier that started a zoom in StartTalking.
        if (fovZoomMultiplier > 0.5f)
            DelusionManager.Instance.ReturnFOVToDefault();

        isSpeaking = false;
    }
    /// <summary>
    /// Rotates the parent only about Y, easing toward the target. With Unity's default fixed step
    /// of 0.02, each frame closes 2% of the remaining angle.
    /// </summary>
    void TurnToFaceTarget(Transform target)
    {
        // The direction includes the height difference, but only the yaw of the resulting rotation
        // is kept on the next lines.
        Quaternion lookToTarget = Quaternion.LookRotation(target.position - parentObject.transform.position);
        float slerpT = 1 * Time.fixedDeltaTime;
        Quaternion rotateOnY = Quaternion.Euler(0, lookToTarget.eulerAngles.y, 0);
        parentObject.transform.rotation = Quaternion.Lerp(parentObject.transform.rotation, rotateOnY, slerpT);
    }

    /// <summary>
    /// Uses the same per-frame easing as TurnToFaceTarget, aimed at the yaw stored in Start.
    /// </summary>
    void ReturnToDefaultPos()
    {
        float slerpT = 1 * Time.fixedDeltaTime;
        Quaternion defaultRotationInQuaternions = Quaternion.Euler(0, defaultRotation, 0);
        parentObject.transform.rotation = Quaternion.Lerp(parentObject.transform.rotation, defaultRotationInQuaternions, slerpT);
    }

    /// <summary>
    /// Uses realtime seconds, so the 4-second window still runs if timeScale is 0.
    /// </summary>
    IEnumerator IsReturning()
    {
        isReturning = true;
        yield return new WaitForSecondsRealtime(4f);
        isReturning = false;
    }

    /// <summary>
    /// Only logs its argument.
    /// </summary>
    public void ParamTest(string parameterTest)
    {
        Debug.Log("TESTING PARAMETERS: " + parameterTest);
    }

    /// <summary>
    /// Accepts "id", "id,amount" or "id,amount,quality". "potion" gives potion ×1 at quality 0,
    /// "potion,3" gives ×3 at quality 0, and "potion,3,2" gives ×3 at quality 2. A non-numeric or
    /// empty field after a comma makes int.Parse throw.
    /// </summary>
    public void GiveItem(string s)
    {
        if (s.Contains(","))
        {
            string[] arrayString = s.Split(',');
            if (arrayString.Length == 1)
            {
                GiveItem(arrayString[0], 0 , 0);
            }
            else if (arrayString.Length == 2)
            {
                GiveItem(arrayString[0], int.Parse(arrayString[1]), 0);
            }
            else
            {
                GiveItem(arrayString[0], int.Parse(arrayString[1]), int.Parse(arrayString[2]));
            }   
        }
        else
        {
            GiveItem(s, 1, 0);
        }   
    }
    /// <summary>
    /// quality is cast straight to ItemRarity. The item is stored with a forced note popup.
    /// </summary>
    public void GiveItem(string itemID, int amount, int quality)
    {
        ItemInstance item = DelusionInventory.Instance.CreateItem(itemID, (ItemRarity)quality, amount);
        DelusionInventory.Instance.StoreItem(item, ItemPopupMode.ForceNote, amount, true);
    }

    /// <summary>
    /// Same formats as GiveItem. "gem" and "gem,2" remove 1 and 2 at ItemRarity.Poor with the third
    /// argument false. "gem,2,3" removes 2 with rarity 3, and the third argument is true only in
    /// that form.
    /// </summary>
    public void TakeItem(string s)
    {   
        if (s.Contains(","))
        {
            string[] arrayString = s.Split(',');
            if (arrayString.Length == 1)
            {                
                DelusionInventory.Instance.RemoveItemByID(arrayString[0], ItemRarity.Poor, false, 1, true);
            }
            else if (arrayString.Length == 2)
            {
                DelusionInventory.Instance.RemoveItemByID(arrayString[0], ItemRarity.Poor, false, int.Parse(arrayString[1]), true);
            }
            else
            {
                DelusionInventory.Instance.RemoveItemByID(arrayString[0], (ItemRarity)int.Parse(arrayString[2]), true, int.Parse(arrayString[1]), true);
            }
        }
        else
        {
            DelusionInventory.Instance.RemoveItemByID(s, ItemRarity.Poor, false, 1, true);
        }
    }

    //Advance a task to a certain point.
    public void Task(string stringToParse)
    {
        TaskParseString(stringToParse, false);
    }

    //advance a task with a modal popup for newly discovered quests.
    public void TaskPopup(string stringToParse)
    {
        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        TaskParseString(stringToParse, true);
    }

    /// <summary>
    /// Expects "title,stage", e.g. " MainQuest , 4" gives ("MainQuest", 4). A stage that isn't a
    /// number becomes 0. A string with no comma has no second element, and the indexing throws.
    /// </summary>
    private void TaskParseString(string stringToParse, bool hasPopup)
    {
        string[] questStringAndStage = stringToParse.Split(',');

        string questString = questStringAndStage[0].Trim();

        int.TryParse(questStringAndStage[1].Trim(), out int questStageInt);

        DelusionTasks.Instance.TaskStageTrigger(questString, questStageInt, hasPopup);
    }


    /// <summary>
    /// Uses the inspector stage questStagePopup, with a popup, after closing the dialogue.
    /// </summary>
    public void TriggerTaskPopup()
    {
        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        TriggerTaskLogic(questStagePopup, true);
        Debug.LogWarning("TriggerTaskAlt() WILL BE DISCONTINUED.");
    }
    /// <summary>
    /// The next three methods use the inspector stages questStage, questStageAlt and questStage3
    /// without a popup.
    /// </summary>
    public void TriggerTask()
    {
        TriggerTaskLogic(questStage, false);
        Debug.LogWarning("TriggerTask() WILL BE DISCONTINUED.");
    }
    public void TriggerTaskAlt()
    {
        TriggerTaskLogic(questStageAlt, false);
        Debug.LogWarning("TriggerTaskAlt() WILL BE DISCONTINUED.");
    }
    public void TriggerTask3()
    {
        TriggerTaskLogic(questStage3, false);
        Debug.LogWarning("TriggerTaskAlt() WILL BE DISCONTINUED.");
    }

    /// <summary>
    /// Only a null title aborts. Any other value, including an empty string, is passed to
    /// DelusionTasks.
    /// </summary>
    private void TriggerTaskLogic(int stage, bool popup)
    {
        Debug.Log("[DIALOGUE] TriggerTask Called with int: " + stage);
        if(questTitleString == null)
        {
            Debug.LogError("Trying to trigger NPC quest but it has no string: " + NPCTag);
            return;
        }
        DelusionTasks.Instance.TaskStageTrigger(questTitleString, stage, popup);
    }

    

    /// <summary>
    /// Writes the speaker's faction state into saved facts for the dialogue. With no controller,
    /// the three speaker facts are set to false and SpeakerIsFollowingPlayer is left unchanged.
    /// </summary>
    public void CheckFaction()
    {
        if (enemyController == null)
        {            
            DelusionSave.Instance.Facts.SetFact("SpeakerFactionInt", false);
            DelusionSave.Instance.Facts.SetFact("SpeakerIsFriendly", false);
            DelusionSave.Instance.Facts.SetFact("SpeakerIsHostile", false);
            return;
        }

        speakerFaction = enemyController.myFaction;
        // Reputation with the faction is stored as an int, while friendship and hostility come
        // from DelusionRegions as two separate bools.
        int speakerRep = DelusionStats.Instance.CheckFactionRepAsInt(speakerFaction);
        bool speakerIsFriendly = DelusionRegions.Instance.CheckPlayerIsFriend(speakerFaction);
        bool speakerIsHostile = DelusionRegions.Instance.CheckPlayerIsEnemy(speakerFaction);

        DelusionSave.Instance.Facts.SetFact("SpeakerFactionInt", speakerRep);
        DelusionSave.Instance.Facts.SetFact("SpeakerIsFriendly", speakerIsFriendly);
        DelusionSave.Instance.Facts.SetFact("SpeakerIsHostile", speakerIsHostile);

        // Only FollowType.PlayerOnly counts as following the player.
        if (enemyController.followType == EnemyController.FollowType.PlayerOnly)
        {
            DelusionSave.Instance.Facts.SetFact("SpeakerIsFollowingPlayer", true);
        }
        else
        {
            DelusionSave.Instance.Facts.SetFact("SpeakerIsFollowingPlayer", false);
        }
    }
    
    /// <summary>
    /// Does nothing when no EnemyFactionChanger is assigned.
    /// </summary>
    public void TriggerFactionChange()
    {
        if(enemyFactionChanger != null)
            enemyFactionChanger.ConvertEnemies();
    }

    /// <summary>
    /// FollowPlayer, StopFollowPlayer and AggroEnemy pass the call to the controller and log an
    /// error when there is none.
    /// </summary>
    public void FollowPlayer()
    {
        if (enemyController == null)
        {
            Debug.LogError("Could not find EnemyController.");
            return;
        }
        enemyController.FollowPlayer();
    }

    public void StopFollowPlayer()
    {
        if (enemyController == null)
        {
            Debug.LogError("Could not find EnemyController.");
            return;
        }
        enemyController.FollowPlayerStop();
    }

    public void AggroEnemy()
    {
        if (enemyController == null)
        {
            Debug.LogError("Could not find EnemyController.");
            return;
        }
        enemyController.AggroFromDialogue();
    }
    

    /// <summary>
    /// Sets the reveal fact, then recomputes the name so the open dialogue shows it at once. With
    /// no fact name configured, the name was already known, and the call only refreshes it.
    /// </summary>
    public void KnowName()
    {
        if (!string.IsNullOrEmpty(nameRevealedOnFact))
        {
            DelusionSave.Instance.Facts.SetFact(nameRevealedOnFact, true);
        }
        CalculateCharName();
    }
    

    //Find an objects 'TriggerWithScript' and Activate it. Can be used for shop signs, portals, etc.
    public void SimpleActivation()
    {
        if (triggerWithScript == null)
        {
            triggerWithScript = gameObject.GetComponent<TriggerWithScript>();
        }

        // Checks the saved state first so an active trigger isn't activated a second time.
        if (triggerWithScript != null)
        {
            if (!triggerWithScript.saveData.IsActive())
            {
                triggerWithScript.Activate(false);
            }
            else
            {
                Debug.Log("NPCBase: triggerWithScript is already active.");
            }
        }
        else
        {
            Debug.LogWarning("NPC does not have a triggerWithScript script.");
        }
    }

    /// <summary>
    /// Mirror of SimpleActivation: it fetches the component if needed and deactivates it only while
    /// its saved state is active.
    /// </summary>
    public void SimpleDeactivation()
    {
        if (triggerWithScript == null)
        {
            triggerWithScript = gameObject.GetComponent<TriggerWithScript>();
        }

        if (triggerWithScript != null)
        {
            if (triggerWithScript.saveData.IsActive())
            {
                triggerWithScript.Deactivate();
            }
            else
            {
                Debug.Log("NPCBase: triggerWithScript is already de-activated.");
            }
            
        }
        else
        {
            Debug.LogWarning("NPC does not have a triggerWithScript script.");
        }
    }

    /// <summary>
    /// Removes the first matching instance at any rarity as a whole. If the player has none, it
    /// only logs.
    /// </summary>
    public void RemoveItem(string itemID)
    {
        ItemInstance itemToRemove = DelusionInventory.Instance.GetItemFromInvAnyRarity(itemID);
        if(itemToRemove == null)
        {
            Debug.Log("PLAYER DOES NOT HAVE ITEM.");
            return;
        }
        Debug.Log("removing item: " + itemToRemove.ReturnItemName());
        DelusionInventory.Instance.RemoveItem(itemToRemove);
    }


    /// <summary>
    /// The dialogue is closed before the shop opens, even when no ShopSpeaker is found.
    /// </summary>
    public void ActivateShop()    
    {
        if (shopSpeaker == null)
        {
            shopSpeaker = gameObject.GetComponent<ShopSpeaker>();
        }

        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        if(shopSpeaker != null)
        {
            shopSpeaker.Activate();
        }
        else
        {
            Debug.LogWarning("NPC does not have a shop.");
        }
    }

    /// <summary>
    /// Reports whether the CharTransaction's requirements are met without running it. It returns
    /// false, with an error, when no component exists on the object.
    /// </summary>
    public bool CheckTransaction()
    {
        if (transaction == null)
        {
            transaction = gameObject.GetComponent<CharTransaction>();
        }

        if (transaction == null)
        {
            Debug.LogError("[DIALOGUE ERROR]: '" + NPCTag + "' --- Check Transaction failed because NPCBase has no CharTransaction component attached.");
            return false;
        }

        bool transactionCanOccur = transaction.CheckTransactionReqsMet();

        return transactionCanOccur;
    }

    /// <summary>
    /// Buys a single unit by passing the string "1".
    /// </summary>
    public bool ActivateTransaction()
    {
        return ActivateTransaction("1");
    }

    /// <summary>
    /// Shared by the transaction methods: it fetches and caches the component, and returns false if
    /// it is still missing.
    /// </summary>
    private bool CheckTransactionScript()
    {
        if (transaction == null)
        {
            transaction = gameObject.GetComponent<CharTransaction>();
        }

        if (transaction == null)
        {
            Debug.LogError("[DIALOGUE ERROR]: '" + NPCTag + "' --- Check Transaction Script failed because NPCBase has no CharTransaction component attached.");
            return false;
        }
        return true;
    }


    public bool ActivateTransaction(string numberToBuy)
    {
        int finalNumberToBuy = 1;
        // TryParse writes 0 into its out value on failure, so "3" buys 3 and "abc" requests 0.
        int.TryParse(numberToBuy, out finalNumberToBuy);

        if (!CheckTransactionScript())
            return false;

        bool transactionDidOccur = transaction.Transaction(finalNumberToBuy);

        return transactionDidOccur;
    }
    /// <summary>
    /// Calls Transaction with a count of 1 and the extra flag set to true.
    /// </summary>
    public bool TransactionMaxItem()
    {
        if (!CheckTransactionScript())
            return false;

        bool transactionDidOccur = transaction.Transaction(1, true);
        return transactionDidOccur;
    }

    public void ShowCoin()
    {
        DelusionCharPanels.instance.ActivateCoinDisplay(true);
    }
    public void HideCoin()
    {
        DelusionCharPanels.instance.ActivateCoinDisplay(false);
    }

    /// <summary>
    /// Without a CharCharm, a generic success note is shown instead. CharmFail does the same with
    /// the failure note.
    /// </summary>
    public void CharmSuccess()
    {
        if (charm == null)
        {
            Debug.Log("[DIALOGUE ERROR]: '" + NPCTag + "' --- missing NPC charm script. ");     
            
            DelusionNote.Instance.StartSimpleNote("IconCharm", "NOTE_CHARM_SUCCESS", true);
            return;
        }

        charm.Success();
    }

    public void CharmFail()
    {
        if (charm == null)
        {
            Debug.Log("[DIALOGUE ERROR]: '" + NPCTag + "' --- missing NPC charm script. ");
            DelusionNote.Instance.StartSimpleNote("IconCharm", "NOTE_CHARM_FAIL", false);          
            return;
        }

        charm.Fail();

    }


    /// <summary>
    /// Applies the inspector value newWorldState.
    /// </summary>
    public void ChangeCharWorldState()
    {
        DelusionStats.Instance.ChangeCharWorldState(newWorldState);
    }

    /// <summary>
    /// Crafting and alchemy both close the dialogue before opening their canvas.
    /// </summary>
    public void ActivateCrafting()
    {
        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        DelusionGUI.Instance.ActivateCraftingCanvas();
    }

    public void ActivateAlchemy()
    {
        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        DelusionGUI.Instance.ActivateAlchemyCanvas();
    }

    /// <summary>
    /// The pose index comes from StringToInt, so text that isn't a number selects pose 0.
    /// TriggerPose passes true and CancelPose passes false for the same index.
    /// </summary>
    public void TriggerPose(string poseString)
    {
        int poseToTrigger = StringToInt(poseString);
        if(charDialoguePoses != null)
            charDialoguePoses.AdvanceToPose(poseToTrigger, true);
    }
    public void CancelPose(string poseString)
    {
        int poseToTrigger = StringToInt(poseString);
        if (charDialoguePoses != null)
            charDialoguePoses.AdvanceToPose(poseToTrigger, false);
    }

    /// <summary>
    /// CheckPlayerKills and CheckPlayerDeaths ask DelusionBooks to write kill and death facts for
    /// the dialogue to read.
    /// </summary>
    public void CheckPlayerKills()
    {

        DelusionBooks.instance.SetKillFacts();
    }

    public void CheckPlayerDeaths()
    {
        DelusionBooks.instance.SetDeathFacts();
    }

    /// <summary>
    /// The amount is a signed string, e.g. "-20" gives -20. The coin jingle plays even when parsing
    /// yields 0.
    /// </summary>
    public void ChangePlayerCoin(string amtString)
    {
        int coinGain = StringToInt(amtString);
        DelusionStats.Instance.ChangeCoin(coinGain, true, true);
        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.coinJingle);
    }

    /// <summary>
    /// Sets the EnoughCoin fact to true or false from the parsed cost. A cost that isn't a number
    /// is checked as 0.
    /// </summary>
    public void CheckPlayerCoin(string amtString)
    {
        int coinCost = StringToInt(amtString);
        if (DelusionStats.instance.CheckEnoughCoin(coinCost))
        {
            DelusionSave.instance.Facts.SetFact("EnoughCoin", true);
        }
        else
        {
            DelusionSave.instance.Facts.SetFact("EnoughCoin", false);
        }
    }

    /// <summary>
    /// Returns 0 for null, empty or non-numeric input instead of throwing.
    /// </summary>
    int StringToInt(string amtString)
    {
        int amt = 0;
        int.TryParse(amtString, out amt);
        return amt;
    }
        


    #region Cutscenes and Cinematics     
    /// <summary>
    /// Enum.Parse is case-sensitive and throws on an unknown name, which happens before the
    /// dialogue is ended.
    /// </summary>
    public void AcademyPortal(string portalString)
    {
        AcademyPortalType portalType = (AcademyPortalType)System.Enum.Parse(typeof(AcademyPortalType), portalString);

        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        DelusionPlayerActions.Instance.AcademyPortalTeleport(portalType);
    }

    /// <summary>
    /// The cinematic methods and Achievement pass their string straight to the matching singleton.
    /// </summary>
    public void StartCutscene(string cutsceneID)
    {
        DelusionCinematics.instance.StartWorldCutsceneFromDialogue(cutsceneID);
    }

    public void StartCinematic(string dialogueID)
    {
        DelusionCinematics.instance.StartDialogueCinematic(dialogueID);
    }

    public void ContinueCinematic(string dialogueID)
    {
        DelusionCinematics.instance.ContinueDialogueCinematic(dialogueID);
    }

    public void EndCinematic()
    {
        DelusionCinematics.instance.EndDialogueCinematic();
    }

    public void Achievement(string achievement)
    {
        DelusionManager.Instance.TriggerAchievement(achievement);
    }

    #endregion

    /// <summary>
    /// For each of the six portal names, writes a PortalCheck_ fact that the dialogue can read.
    /// </summary>
    public void CheckPortal()
    {
        

        SetPortalFact("AcademyPortal");
        SetPortalFact("EndlessPortal");
        SetPortalFact("ClockworkPortal");
        SetPortalFact("HallowPortal");
        SetPortalFact("StartAreaPortal");
        SetPortalFact("ShroomIslePortal");
    }

    /// <summary>
    /// The fact is true when the player holds either map item at any rarity.
    /// </summary>
    public void CheckChartsLandmarks()
    {
        bool gotCharthOrMap = false;
        ItemInstance chart = DelusionInventory.Instance.GetItemFromInvAnyRarity("mapChart");
        ItemInstance landmark = DelusionInventory.Instance.GetItemFromInvAnyRarity("mapLandmark");
        
        if (chart != null)
        {
            gotCharthOrMap = true;
        }
        if (landmark != null)
        {
            gotCharthOrMap = true;
        }

        if (gotCharthOrMap)
        {
            DelusionSave.Instance.Facts.SetFact("GotChartOrLandmark", true);
        }
        else
        {
            DelusionSave.Instance.Facts.SetFact("GotChartOrLandmark", false);

        }

        }

    /// <summary>
    /// Delegates the hand-in to DelusionBooks.
    /// </summary>
    public void CheckCharts()
    {
        DelusionBooks.Instance.ChartHandIn();
    }

    /// <summary>
    /// For example, "HallowPortal" reads "HallowPortal_IsActive" and writes
    /// "PortalCheck_HallowPortal". academyPortalScript must be assigned, because its portal type is
    /// compared on every call.
    /// </summary>
    void SetPortalFact(string portalEnum)
    {
        string factString = portalEnum + "_IsActive";
        string portalResult = "PortalCheck_" + portalEnum;

        bool portalIsActive = false;
        DelusionSave.Instance.Facts.GetFact(factString, out portalIsActive);
        Debug.Log(factString + " getting fact: " + portalIsActive);

        // The portal whose type matches this NPC's academy portal is always reported inactive,
        // whatever its stored fact says.
        if (academyPortalScript.academyPortalType.ToString().Equals(portalEnum))
        {
            portalIsActive = false;
        }

        DelusionSave.Instance.Facts.SetFact(portalResult, portalIsActive);
    }

    /// <summary>
    /// FlashRed and FlashWhite trigger the matching screen flash on the GUI.
    /// </summary>
    public void FlashRed()
    {
        DelusionGUI.Instance.FlashRedScreen();
    }

    public void FlashWhite()
    {
        DelusionGUI.Instance.FlashWhiteScreen();
    }

    /// <summary>
    /// The level is trimmed and parsed, and 0 is used when it isn't a number.
    /// </summary>
    public void ChangeSnow(string snowLevel)
    {
        int snowLevelToChange = 0;
        int.TryParse(snowLevel.Trim(), out snowLevelToChange);
        DelusionDayNight.instance.ChangeCWKSnowLevel(snowLevelToChange);
    }


    /// <summary>
    /// Waits one frame, then activates shopSpeaker without a null check.
    /// </summary>
    IEnumerator DelayedShop()
    {
        yield return 0;
        shopSpeaker.Activate();
    }
    
    /// <summary>
    /// Text that isn't a number is ignored silently, and infoPrinter1 must be assigned for a number
    /// to be queued. InfoPrintTwo works the same way with infoPrinter2.
    /// </summary>
    public void InfoPrintOne(string intAsString)
    {
        if (int.TryParse(intAsString.Trim(), out int intToPrint))
        {
            infoPrinter1.QueuePage(intToPrint);
        }
    }

    public void InfoPrintTwo(string intAsString)
    {
        if (int.TryParse(intAsString.Trim(), out int intToPrint))
        {
            infoPrinter2.QueuePage(intToPrint);
        }
    }

    /// <summary>
    /// "3,7" queues page 3 on the first printer and page 7 on the second. "3" queues only the
    /// first, and entries after the second are ignored.
    /// </summary>
    public void InfoPrintBoth(string infoNums)
    {
        string[] infoNumsArray = infoNums.Split(',');

        if(infoNumsArray.Length > 0)
        {
            InfoPrintOne(infoNumsArray[0]);
        }
        if(infoNumsArray.Length > 1)
        {
            InfoPrintTwo(infoNumsArray[1]);
        }
    }

    /// <summary>
    /// Does nothing when no secondary target is set. LookAtSpeaker turns the view back to
    /// lookTarget.
    /// </summary>
    public void LookAtOther()
    {
        if (secondaryLookTarget != null)
        {
            DelusionManager.Instance.PlayerForcedLook(secondaryLookTarget);
        }
    }

    public void LookAtSpeaker()
    {
        DelusionManager.Instance.PlayerForcedLook(lookTarget);
    }

    /// <summary>
    /// Unity's SendMessage calls the method with that name on every MonoBehaviour on the receiver
    /// and, with default options, logs an error if none has it.
    /// </summary>
    public void SendMsg(string msg)
    {
        if (sendMessageToMe != null)
        {
            Debug.Log("[DIALOGUE] sent message '" + msg + "' to the receiver '" + sendMessageToMe.name);
            sendMessageToMe.SendMessage(msg);
        }
        else
        {
            Debug.LogError("[DIALOGUE ERROR]: '" + NPCTag + "' --- SendMsg dialogue event failed because no receiver has been assigned in the inspector.");
        }
    }

    /// <summary>
    /// Moves the player to the inspector transform teleportPlayerToMe.
    /// </summary>
    public void Teleport()
    {
        DelusionPlayerActions.Instance.PlayerTransitTeleport(teleportPlayerToMe, false);
    }

    /// <summary>
    /// Only logs a warning.
    /// </summary>
    public void TestMethod()
    {
        Debug.LogWarning("TEST METHOD CALLED");
    }

}
