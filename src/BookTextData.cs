/*
 * One parsed book row holding its ID, an optional sprite ID, a title and body text.
 */
using System;
using UnityEngine;

[Serializable]
public class BookTextData
{
    public string bookID;
    public bool hasSprite;
    public string bookSpriteID;

    public string bookTitle;

    public string bookText;
}
