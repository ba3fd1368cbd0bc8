/*
 * Attribute giving a Scene enum field the Unity scene name or path to load.
 */
using System;

namespace Shared.Attributes
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SceneName : Attribute
	{
		public string Name { get; }

		public SceneName(string name)
		{
			Name = name;
		}
	}
}
