/*
 * Checks that ActivityManager's completion count, success flags and summed activity time are
 * written through PlayerPrefs and read back after Engine.Reset, which the test uses as a restart
 * of the game.
 */
using System;
using Shared.Activities;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests in this assembly run one at a time because Fresh.Start sets a process-wide environment
/// variable and resets the static Engine that every test uses.
/// </summary>
public class ActivityManagerTests
{
	[Fact]
	public void ProgressBitsAndTimeSurviveARestart()
	{
		Fresh.Start();
		Assert.Equal(0, ActivityManager.CompletedActivityCount);
		Assert.Equal(TimeSpan.Zero, ActivityManager.ActivityTime);

		ActivityManager.RegisterCompleted(Activity.ClassesSingle);
		ActivityManager.RegisterCompleted(Activity.ClassesSingle);
		ActivityManager.RegisterCompleted(Activity.ClassesBackground);
		ActivityManager.RegisterCompleted(Activity.Reuse);
		ActivityManager.RegisterCompleted(Activity.InheritanceQuiz);
		Assert.Equal(3, ActivityManager.CompletedActivityCount);
		ActivityManager.UnregisterCompleted(Activity.InheritanceQuiz);
		Assert.Equal(2, ActivityManager.CompletedActivityCount);

		ActivityManager.RegisterSuccess(Activity.Reuse);
		ActivityManager.RegisterSuccess(Activity.ClassesQuiz);
		ActivityManager.UnregisterSuccess(Activity.ClassesQuiz);
		ActivityManager.RegisterActivityTime(TimeSpan.FromSeconds(1.5));
		ActivityManager.RegisterActivityTime(TimeSpan.FromSeconds(2));

		// Progress is saved before the reset so the checks below read it back from storage: Reuse
		// keeps its success, ClassesSingle was only completed and so is not successful, and the
		// time sums 1.5 + 2 = 3.5 s.
		PlayerPrefs.Save();
		Engine.Reset();

		Assert.Equal(2, ActivityManager.CompletedActivityCount);
		Assert.True(ActivityManager.SuccessfullyCompleted(Activity.Reuse));
		Assert.False(ActivityManager.SuccessfullyCompleted(Activity.ClassesQuiz));
		Assert.False(ActivityManager.SuccessfullyCompleted(Activity.ClassesSingle));
		Assert.Equal(TimeSpan.FromSeconds(3.5), ActivityManager.ActivityTime);
	}
}
