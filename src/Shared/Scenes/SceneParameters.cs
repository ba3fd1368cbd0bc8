/*
 * Values one scene hands to the next through SceneManager.Parameters.
 */
using MCQuiz.DataModel;
using Shared.Activities;
using Shared.DataModel;

namespace Shared.Scenes
{
	public class SceneParameters
	{
		public QuizStats QuizStats { get; set; }
		public int Retries { get; set; }
	}
}
