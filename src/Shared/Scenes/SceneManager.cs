using Shared.Attributes;
using System.Linq;
using System.Reflection;
using Shared.Activities;
using UnityEngine.SceneManagement;

namespace Shared.Scenes
{
	/// <summary>
	/// Wraps Unity scene loading and records the activity, parameters and previous scene across
	/// loads.
	/// </summary>
	public static class SceneManager
	{
		/// <summary>
		/// The parameters passed to this scene from the previous one
		/// </summary>
		public static SceneParameters Parameters { get; private set; }

		/// <summary>
		/// The current activity
		/// </summary>
		public static Activity Activity { get; private set; }

		/// <summary>
		/// The scene that was loaded before this one
		/// </summary>
		public static Scene PreviousScene { get; private set; }
		
		public static void LoadScene(Scene scene)
		{
			// Loading a plain scene clears the current activity and resets the parameters.
			Activity = Activity.NoActivity;
			LoadScene(scene, false);
		}

		/// <summary>
		/// Load a scene
		/// </summary>
		/// <param name="scene">Which scene to load</param>
		/// <param name="preserveParameters">Whether to keep or reset the parameters</param>
		private static void LoadScene(Scene scene, bool preserveParameters)
		{
			if (!preserveParameters)
			{
				Parameters = new SceneParameters();
			}

			// Must run before LoadSceneAsync, while the active scene is still the one being left.
			SetActiveScene();

			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene.GetSceneName());
		}

		/// <summary>
		/// Load an activity
		/// </summary>
		/// <param name="activity">Which activity</param>
		/// <param name="parameters">The parameters to use (if any) to load the activity</param>
		/// <param name="overrideScene">A scene to override the activity default scene. Defaults to the activity default scene if not set.</param>
		public static void LoadActivity(Activity activity, SceneParameters parameters = null, Scene? overrideScene = null)
		{
			Activity = activity;
			// Parameters are set here, so LoadScene is told to preserve them.
			Parameters = parameters ?? new SceneParameters();
			LoadScene(overrideScene == null ? activity.GetActivityData().Scene : overrideScene.Value, true);
		}

		/// <summary>
		/// Determine which <see cref="Scene"/> is loaded
		/// </summary>
		private static void SetActiveScene()
		{
			var currentSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			var currentScenePath = UnityEngine.SceneManagement.SceneManager.GetActiveScene().path;
			// Drop leading 'Assets/' + trailing '.unity'
			currentScenePath = currentScenePath.Substring(7, currentScenePath.Length - 13);
			// First throws if the active scene matches no Scene field's SceneName.
			PreviousScene = typeof(Scene)
				.GetFields()
				.Select(scene => new { scene, attr = scene.GetCustomAttribute<SceneName>() })
				.Where(a => a.attr != null && (a.attr.Name == currentSceneName || a.attr.Name == currentScenePath))
				.Select(a => a.scene.GetValue(null)).Cast<Scene>().First();
		}
	}
}
