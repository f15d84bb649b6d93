/*
 * Maps string tags to text assets and to style strings, each kept in a serializable list edited as
 * an asset. Both lookups scan their list in order with an exact, case-sensitive match. They return
 * the first hit, or null when no tag matches or the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;


[System.Serializable]
public class TagToTextSet
{
    public string Tag;
    public TextAsset TxtAsset;
}

[System.Serializable]
public class TextStyleSet
{
    public string Tag;
    public string StyleStr;
}

[System.Serializable]
[CreateAssetMenu(fileName = "TextAssetDatabase", menuName = "ScriptableObjects/TextAssetDatabase", order = 1)]
public class TextDatabase : ScriptableObject
{
    public List<TagToTextSet> TaggedAssets = new List<TagToTextSet>();
    public List<TextStyleSet> TaggedStyles = new List<TextStyleSet>();

    public TextAsset GetTaggedTxtAsset(string iTag)
    {
        for (int i = 0; i < TaggedAssets.Count; i++)
        {
            // Every entry needs a non-null Tag, since Equals is called on it. When two entries
            // share a tag, the earlier one wins.
            if (TaggedAssets[i].Tag.Equals(iTag))
            {
                return TaggedAssets[i].TxtAsset;
            }
        }

        return null;
    }

    public string GetTaggedStyle(string iStyleTag)
    {
        for (int i = 0; i < TaggedStyles.Count; i++)
        {
            if (TaggedStyles[i].Tag.Equals(iStyleTag))
            {
                return TaggedStyles[i].StyleStr;
            }
        }

        return null;
    }
}
