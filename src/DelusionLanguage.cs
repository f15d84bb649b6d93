/*
 * Serializable choice between two languages; English is value 0 and so the default.
 */
using System;

[Serializable]
public enum DelusionLanguage
{
	English,
	Voidspeak
}
