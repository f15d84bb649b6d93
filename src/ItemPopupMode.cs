/*
 * Serializable note and popup modes for items; ForceNote is value 0 and so the default.
 */
using System;

[Serializable]
public enum ItemPopupMode
{
	ForceNote,
	PopupIfNew,
	ForcePopup,
	NoNote
}
