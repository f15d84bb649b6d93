/*
 * Declares a single-use field attribute carrying a Name string, plus a global static dictionary
 * from string keys to Types.
 */
using System;
using System.Collections.Generic;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class ComponentIdentifierAttribute : Attribute
{
	public string Name { get; set; }
}


public static class ComponentCache
{
	public static Dictionary<string, Type> Registrations = new Dictionary<string, Type>();
}
