/*
 * Opens a door once the linked CrystalSkull_Master reports challengeComplete. Using it then fires
 * the activate animation and sound, hides clip and disables colliderTrig. isOpen blocks any later
 * open.
 */
using UnityEngine;

public class CrystalSkull_Door : UsableBase
{
    //open 'treasure' door post challenges

    public CrystalSkull_Master masterScript;
    public Animator anim;
    public AudioSource audioS;
    public GameObject clip;

    public bool isOpen;
    public BoxCollider colliderTrig;

    public override void PlayerUse() {
        base.PlayerUse();

        // Uses before the challenge is done are accepted by the base class but do nothing here.
        if (masterScript.challengeComplete) {
            if (!isOpen) {
                ActivateObject();
            }
        }
    }

    public override void ActivateObject() {
        base.ActivateObject();
        OpenDoor();
    }

    void OpenDoor() {
        isOpen = true;
        anim.SetTrigger("activate");
        audioS.Play();
        clip.SetActive(false);
        // Disabling the trigger collider after opening stops further use of the door.
        colliderTrig.enabled = false;
    }
}
