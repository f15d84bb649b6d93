/*
 * When used, calls a named method on another object through SendMessage, passing at most one
 * argument chosen by priority.
 */
using UnityEngine;

public class TriggerSendMessage : UsableBase
{
    [Header("Object with script:")]
    public GameObject objWithScript;
    [Header("Message to send:")]
    public string messageToSend;
    [Header("Use only one. Not fully tested:")]
    public float floatParameter;
    public int intParameter;
    public string stringParameter;

    public override void PlayerUse() {
        base.PlayerUse();
        if(objWithScript == null || string.IsNullOrEmpty(messageToSend))
            return;
        CheckParamsAndSend();
    }

    void CheckParamsAndSend() {
        // Priority goes float, then int, then string. A zero number counts as unset, so 0 can't be
        // sent, and a float of 2 with an int of 5 sends only 2.
        if(floatParameter != 0) {
            objWithScript.SendMessage(messageToSend, floatParameter);
            return;
        }
        if(intParameter != 0) {
            objWithScript.SendMessage(messageToSend, intParameter);
            return;
        }
        if(!string.IsNullOrEmpty(stringParameter)) {
            objWithScript.SendMessage(messageToSend, stringParameter);
            return;
        }
        objWithScript.SendMessage(messageToSend);
    }
}
