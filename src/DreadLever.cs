using UnityEngine;

public class DreadLever : MonoBehaviour
{
   private bool leverIsPulled = false;
   private Animator leverAnim;
   public Light leverLight;
   public AudioSource leverAudio;
   public AudioClip leverPullClip;

   public GameObject dreadLever;

   public GameObject targetObject;
   public GameObject targetObject2;
   public GameObject targetObject3;

   void Start()
   {
      leverAnim = dreadLever.GetComponent<Animator>();
   }

   /// <summary>
   /// One-shot until reset: further uses are ignored and the collider is turned off.
   /// </summary>
   public void PlayerUse()
   {
      if (leverIsPulled)
         return;
      leverIsPulled = true;

      // Audio
      leverAudio.Stop(); // Stops the ambient hum for a moment to play the pulled audio.
      leverAudio.PlayOneShot(leverPullClip);

      // Animation
      leverAnim.SetBool("LeverPulled", true);

      // Send activation signal to objects
      targetObject.SendMessage("Activate");
      if (targetObject2 != null)
      {
         targetObject2.SendMessage("Activate");
      }
      if (targetObject3 != null)
      {
         targetObject3.SendMessage("Activate");
      }

      // Turn off the light bulb
      leverLight.gameObject.SetActive(false);

      // We don't need the player interact anymore.
      gameObject.GetComponent<BoxCollider>().enabled = false;
   }

   //This is for the Alter
   public void ResetLever()
   {
      // A reset on an unpulled lever does nothing, so the sound is not played.
      if (!leverIsPulled)
         return;
      leverAudio.PlayOneShot(leverPullClip);
      ResetActions();
   }
   /// <summary>
   /// Snaps the animator to idle without the pull sound and, unlike ResetLever, also runs on an
   /// unpulled lever.
   /// </summary>
   public void ResetLeverInstant()
   {
      leverAnim.Play("leverIdle");
      ResetActions();
   }

   private void ResetActions()
   {
      leverIsPulled = false;
      // Start the ambient hum again.
      leverAudio.Play();
      leverAnim.SetBool("LeverPulled", false);
      leverLight.gameObject.SetActive(true);
      gameObject.GetComponent<BoxCollider>().enabled = true;
   }

}
