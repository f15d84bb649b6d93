/*
 * Asset grouping footstep audio clips with the materials and textures they match, plus an impact
 * value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Footstep SO", menuName = "Footstep Texture Group", order = 1)]
public class FootstepTextures : ScriptableObject
{
    public AudioClip[] footsteps;
    public Material[] materials;
    public Texture2D[] textures;
    public int impact;
}
