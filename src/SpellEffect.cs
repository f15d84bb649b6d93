/*
 * Plays a one-off visual and sound effect, then hides itself when its animation reports
 * completion. StartEffect shows the graphics, fires the activate trigger, optionally plays a named
 * state and raises a bool. AnimComplete lowers that bool and deactivates the object.
 */
using UnityEngine;

public class SpellEffect : MonoBehaviour {
    [Header("Graphics")]
    public GameObject effectGfx;
    public Animator effectAnim;
    public AudioSource explosionSFX;
    public string animationString = "EffectStart";
    public string animationToggleBool = "";
    private void Start() {
        
    }
    public void StartEffect() {
        effectGfx.SetActive(true);
        effectAnim.SetTrigger("activate");
        // An empty animationString or animationToggleBool skips that step.
        if (!string.IsNullOrEmpty(animationString)) effectAnim.Play(animationString);
        if (!string.IsNullOrEmpty(animationToggleBool)) effectAnim.SetBool(animationToggleBool, true);
        if (explosionSFX != null) explosionSFX.Play();
    }
    public void ToggleBool(bool isActive) {
        if (!string.IsNullOrEmpty(animationToggleBool)) effectAnim.SetBool(animationToggleBool, isActive);
    }
    public void PlayAnim(string animName) {
        effectAnim.Play(animName);
    }
    /// <summary>
    /// Intended for an animation event. Lowering the bool before deactivating means the next
    /// StartEffect begins from false.
    /// </summary>
    public void AnimComplete() {
        Debug.Log("ExplosionAnim Complete");
        if (!string.IsNullOrEmpty(animationToggleBool)) effectAnim.SetBool(animationToggleBool,false);
        gameObject.SetActive(false);
    }
}
