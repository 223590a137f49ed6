/*
 * Property attribute, allowed several times on one field or property, that carries a function
 * name, a display name and optional arguments given as params.
 */
using System;
using UnityEngine;

[AttributeUsage (AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public sealed class ButtonAttribute : PropertyAttribute
{
	public string Function { get; private set; }
	public string Name { get; private set; }
	public object[] Parameters { get; private set; }
	
	public ButtonAttribute (string function, string name, params object[] parameters)
	{
		this.Function = function;
		this.Name = name;
		this.Parameters = parameters;
	}
}
