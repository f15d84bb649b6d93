/*
 * An empty PropertyAttribute marker that a custom property drawer can match on fields.
 */
using UnityEngine;

public class ReadOnlySOAttribute : PropertyAttribute
{
	public ReadOnlySOAttribute()
	{
	}
}
