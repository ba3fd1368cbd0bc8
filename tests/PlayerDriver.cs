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

	/// <summary>Holds Escape down over several frames, as a press longer than one frame does. Returns the screen.</summary>
	public string HoldEscape(int frames)
	{
		for (var i = 0; i < frames; i++)
		{
			Engine.HoldKey(KeyCode.Escape);
			Engine.Step();
		}
		return Screen;
	}

	public static void NoErrors() => Assert.Empty(Engine.Errors);
}
