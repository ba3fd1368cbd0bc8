using System;
using System.IO;

/// <summary>Starts the Unity stand-in clean, with PlayerPrefs in a new empty folder.</summary>
static class Fresh
{
	public static string Start()
	{
		var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_DIR", dir);
		UnityEngine.Engine.Reset();
		return dir;
	}
}
