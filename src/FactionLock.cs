/*
 * Bars or unbars a linked door when the player walks into this trigger, depending on whether the
 * player is currently a friend of the owning faction. The door's stats object is taken from the
 * assigned DoorsDelusion at Start, and the door is told to recompute its lock only when the state
 * actually changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.InputSystem;
using Steamworks;


public class FactionLock : MonoBehaviour
{
    //PUBLICS

    public Factions factionOwner;
    private DoorsDelusionStats doorStats;
    public DoorsDelusion doorsDelusion;

    private void Start()
    {
        CheckScripts();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player"){
            CalculateLock();
        }
    }

    private void CheckScripts()
    {
        if (doorStats == null){
            doorStats = doorsDelusion.doorStats;
        }
    }

    private void CalculateLock()
    {
        // A lock owned by no faction never changes the door.
        if (factionOwner == Factions.None){
            return;
        }

        if (MonoSingleton<DelusionRegions>.Instance.CheckPlayerIsFriend(factionOwner)){
            UnlockState();
        } else{
            LockState();
        }
    }

    private void LockState()
    {
        //set doorStats to barred
        if(doorStats.isLocked != DoorsDelusionStats.IsLocked.Barred){
            doorStats.isLocked = DoorsDelusionStats.IsLocked.Barred;
            doorsDelusion.CalculateLock();
        }

        // The note is shown on every hostile entry, even when the door was already barred.
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("QuestCup", "FACTION_LOCKED", false);
    }

    private void UnlockState()
    {
        //set doorStats to unbarred
        if(doorStats.isLocked != DoorsDelusionStats.IsLocked.Unbarred){
            doorStats.isLocked = DoorsDelusionStats.IsLocked.Unbarred;
            doorsDelusion.CalculateLock();
        }

    }

}
