/*
 * Attribute placed on Activity enum fields to give each one a name, scene, data source and an
 * optional Problem subclass, together with EnumUtil extension methods that read such attributes
 * back from enum values by reflection.
 */
using ClassStructureDiagrams.Problems;
using Shared.Activities;
using Shared.Scenes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Shared.Attributes
{
	[AttributeUsage(AttributeTargets.Field)]
	public class ActivityData : Attribute
	{
		public string Name { get; }

		public Type ProblemClass { get; }

		public Scene Scene { get; }

		/// <summary>
		/// To be used as the <see cref="Activity.ActivityDataSource"/>
		/// </summary>
		public string ActivityDataSource { get; }

		/// <summary>
		/// Rejects any type that does not derive from Problem, so ProblemClass is either such a
		/// subclass or, through the other constructor, null.
		/// </summary>
		public ActivityData(string name, Scene scene, string activityDataSource, Type problemClass)
		{
			if (!problemClass.IsSubclassOf(typeof(Problem)))
			{
				throw new ArgumentException($"Activity problem class {problemClass} must be a subclass of Problem");
			}

			Name = name;
			ProblemClass = problemClass;
			Scene = scene;
			ActivityDataSource = activityDataSource;
		}

		public ActivityData(string name, Scene scene, string activityDataSource)
		{
			Name = name;
			Scene = scene;
			ActivityDataSource = activityDataSource;
		}
	}

	public static class EnumUtil
	{
		public static ActivityData GetActivityData(this Activity value)
		{
			// First throws InvalidOperationException when the field has no ActivityData, whereas
			// GetBitValue falls back to 0.
			return GetAttributes<ActivityData>(value).First();
		}

		public static int GetBitValue(this Activity value)
		{
			return (GetAttributes<BitValue>(value).FirstOrDefault()?.Value) ?? 0;
		}

		private static IEnumerable<T> GetAttributes<T>(Enum value) where T : Attribute
		{
			// The field is looked up by the value's name, so a value that matches no single named
			// member, such as an undefined number, gives a null field and throws.
			var field = value.GetType().GetField(value.ToString());
			return field.GetCustomAttributes(typeof(T)).Cast<T>();
		}

		public static string GetSceneName(this Scene value)
		{
			return GetAttributes<SceneName>(value).First().Name;
		}

		public static TopicData GetTopicData(this Topic value)
		{
			return GetAttributes<TopicData>(value).First();
		}
	}
}
