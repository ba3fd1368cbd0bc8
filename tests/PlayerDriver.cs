using System.IO;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Runs the console player in-process on fresh PlayerPrefs and reads its screen.</summary>
class PlayerDriver
{
	public readonly StringWriter Output = new StringWriter();
	public Session Session { get; private set; }

	public static PlayerDriver Start()
	{
		Fresh.Start();
		var driver = new PlayerDriver();
		driver.Session = new Session(driver.Output);
		return driver;
	}

	/// <summary>Saves PlayerPrefs and starts the player again on the same folder, as a new run of the game.</summary>
	public void Restart()
	{
		PlayerPrefs.Save();
		Session = new Session(Output);
	}

	/// <summary>Runs each command; fails if the player refused one (no such control, disabled...). Returns the last screen.</summary>
	public string Do(params string[] commands)
	{
		foreach (var command in commands)
		{
			var before = Output.GetStringBuilder().Length;
			Session.Execute(command);
			var printed = Output.ToString().Substring(before);
			Assert.True(printed.Contains($"== {Engine.ActiveSceneName} ==\n") || Session.Ended, $"{command}: {printed}");
		}
		return Screen;
	}

	public string Screen => Session.Screen();

	public static void NoErrors() => Assert.Empty(Engine.Errors);
}
