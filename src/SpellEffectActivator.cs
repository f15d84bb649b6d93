/*
 * Turns player spell visuals on for a given time, then off again. Each Activate method enables one
 * effect through the PlayerAnimations taken from the player-spell singleton. It then starts a
 * timer coroutine whose callback disables the effect. Each effect has its own coroutine handle, so
 * calling it again while active stops the old timer and restarts the full duration.
 */
using System.Collections;
using UnityEngine;

public class SpellEffectActivator : MonoBehaviour
{
    delegate void Callback();

    private PlayerAnimations playerAnims;
    private Coroutine vignetteCoroutine;
    private Coroutine spiralCoroutine;
    private Coroutine glyphsCoroutine;
    private Coroutine wallCoroutine;
    private Coroutine speedStarsCoroutine;

    /// <summary>
    /// Caches PlayerAnimations on first use. Each Activate method calls this before using the
    /// playerAnims field directly, so the field is set by then.
    /// </summary>
    PlayerAnimations PlayerAnims()
    {
        if (playerAnims == null)
        {
            playerAnims = MonoSingleton<DelusionPlayerSpell>.Instance.playerAnims;
        }
        return playerAnims;
    }

    /// <summary>
    /// Waits duration seconds of scaled time, then runs the callback; a null callback is skipped.
    /// </summary>
    private IEnumerator SpellEffectDuration(Callback callback, float duration)
    {
        yield return new WaitForSeconds(duration);
        Debug.Log("Callback complete");
        callback?.Invoke();
    }

    public void ActivateSpiral(float duration)
    {
        GameObject obj = PlayerAnims().spellSpiral;
        playerAnims.ToggleEffect(obj, true);

        if (spiralCoroutine != null) StopCoroutine(spiralCoroutine);

        // The lambda captures obj, so the timer switches off the same object that was switched on
        // here.
        var coroutine = SpellEffectDuration(() => playerAnims.ToggleEffect(obj, false), duration);
        spiralCoroutine = StartCoroutine(coroutine);
    }

    public void ActivateVignette(float duration)
    {
        GameObject obj = PlayerAnims().spellVignette;
        playerAnims.ToggleEffect(obj, true);

        if (vignetteCoroutine != null) StopCoroutine(vignetteCoroutine);

        var coroutine = SpellEffectDuration(() => playerAnims.ToggleEffect(obj, false), duration);
        vignetteCoroutine = StartCoroutine(coroutine);
    }

    public void ActivateGlyphs(float duration)
    {
        GameObject obj = PlayerAnims().spellWallGlyphs;
        playerAnims.ToggleEffect(obj, true);

        if (glyphsCoroutine != null) StopCoroutine(glyphsCoroutine);

        var coroutine = SpellEffectDuration(() => playerAnims.ToggleEffect(obj, false), duration);
        glyphsCoroutine = StartCoroutine(coroutine);
    }

    public void ActivateWall(float duration)
    {
        GameObject obj = PlayerAnims().spellWall;
        playerAnims.ToggleEffect(obj, true);

        if (wallCoroutine != null) StopCoroutine(wallCoroutine);

        var coroutine = SpellEffectDuration(() => playerAnims.ToggleEffect(obj, false), duration);
        wallCoroutine = StartCoroutine(coroutine);
    }

    public void ActivateSpeedStars(float duration)
    {
        var ps = PlayerAnims().speedStars;
        playerAnims.StartParticles(ps);

        if (speedStarsCoroutine != null) StopCoroutine(speedStarsCoroutine);

        var coroutine = SpellEffectDuration(() => playerAnims.StopParticles(ps), duration);
        speedStarsCoroutine = StartCoroutine(coroutine);
    }

}
