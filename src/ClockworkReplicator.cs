/*
 * On first use, shows one randomly chosen object from objectsToSpawn, opens the doors and removes
 * the interact tag. isOpen keeps later uses from repeating this.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClockworkReplicator : UsableBase {
    public GameObject[] objectsToSpawn;
    public GameObject doorClip;
    public Animator doorsAnim;
    public AudioSource doorAudio;
    bool isOpen;

    public override void OnStart() {
        base.OnStart();
        foreach(GameObject go in objectsToSpawn) {
            go.SetActive(false);
        }
    }

    public override void PlayerUse() {
        base.PlayerUse();
        if(!isOpen)
            ActivateObject();
    }

    public override void ActivateObject() {
        base.ActivateObject();
        isOpen = true;
        SpawnObject();
        StartCoroutine(OpenDoors());
        gameObject.tag = "Untagged";
        doorAudio.Play();
    }

    void SpawnObject() {
        // The first element's parent is switched on so that the chosen child can show.
        objectsToSpawn[0].transform.parent.gameObject.SetActive(true);
        foreach(GameObject go in objectsToSpawn)
            go.SetActive(false);

        // The upper bound is excluded, so with 3 objects the index is 0, 1 or 2.
        int _object = Random.Range(0, objectsToSpawn.Length);
        objectsToSpawn[_object].SetActive(true);
    }

    IEnumerator OpenDoors() {
        doorsAnim.SetBool("open", true);
        yield return new WaitForSeconds(1);
        doorClip.SetActive(false);
    }
}
