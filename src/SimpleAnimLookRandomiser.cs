/*
 * Fires the look trigger at random: each roll above randomThreshold fires it, so 0.8 gives about a
 * 20% chance per roll.
 */
using UnityEngine;

public class SimpleAnimLookRandomiser : MonoBehaviour {

    [Header("How many seconds delay between calculations:")]
    public float secondsBetween = 2f;
    [Header("higher num is LESS chance:")]
    [Range(0f, 1f)]
    public float randomThreshold = 0.8f;

    public Animator charAnim;
    // Use this for initialization
    void Start()
    {
        if (charAnim == null)
        {
            charAnim = GetComponent<Animator>();
        }

        // Rolls start after 5 seconds. secondsBetween is read only here, so later changes don't
        // alter the repeat rate.
        InvokeRepeating("CalculateLook", 5f, secondsBetween);
    }

    void CalculateLook()
    {
        if (Random.Range(0f, 1f) > randomThreshold)
        {
            charAnim.SetTrigger("look");
        }
    }
}
