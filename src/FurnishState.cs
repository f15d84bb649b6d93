/*
 * Serializable furnishing themes; unfurnished is value 0 and so the default.
 */
using System;

[Serializable]
public enum FurnishState
{
	unfurnished,
	noTheme,
	union,
	outlaw,
	endless,
	clockwork
}
