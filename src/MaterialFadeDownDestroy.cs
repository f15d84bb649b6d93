/*
 * Fades every child mesh's alpha toward zero over roughly fadeTime seconds, and destroys the
 * object once fadeTime has passed. Start launches both coroutines together. The destroy timer runs
 * on its own, whatever alpha the fade has reached.
 */
using System.Collections;
using UnityEngine;


public class MaterialFadeDownDestroy : MonoBehaviour
{
   public float fadeTime = 4.0f;

   void Start()
   {
      StartCoroutine(FadeMaterialAlpha(0, fadeTime));
      StartCoroutine(DestroyAfterTime());
   }

   IEnumerator FadeMaterialAlpha(float aValue, float aTime)
   {
		MeshRenderer[] children = GetComponentsInChildren<MeshRenderer>();
		float t = 0.0f;
      while (t < 1.0f)
      {
			foreach(var mesh in children)
			{
				float alpha = mesh.material.color.a;
				// The colour is set to white every frame; only alpha changes.
				Color newColor = new Color(1, 1, 1, Mathf.Lerp(alpha, aValue, t));
				mesh.material.color = newColor;
			}
         yield return null;
         t += Time.deltaTime / aTime; 
      }
   }

   IEnumerator DestroyAfterTime()
   {
      yield return new WaitForSeconds(fadeTime);
      Destroy(gameObject);
   }
    
}
