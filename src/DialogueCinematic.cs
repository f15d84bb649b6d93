/*
 * Asset describing one cinematic: an ID, four layered sprites and a flag for offsetting the
 * midground layer.
 */
using UnityEngine;
using UnityEngine.Video;

[CreateAssetMenu(fileName = "Dialogue Cinematic Asset", menuName = "Cinematics", order = 1)]
public class DialogueCinematic : ScriptableObject
{
    public string cinematicID;

    //Sprites
    public Sprite backgroundSpite;
    public Sprite midgroundSprite;
    public Sprite foregroundSprite;
    public Sprite characterSprite;

    public bool offsetMidground;
}
