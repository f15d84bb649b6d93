/*
 * Serializable house rooms: main (0), library, workshop and garden.
 */
using System;

[Serializable]
public enum PlayerHouseRoom
{
	main,
	library,
	workshop,
	garden
}
