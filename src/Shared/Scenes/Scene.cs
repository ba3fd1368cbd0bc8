using Shared.Attributes;

namespace Shared.Scenes
{
    /// <summary>
    /// The different scenes in the application...
    /// if you add a scene, you MUST add it here
    /// and build that new scene in Unity
    /// </summary>
    public enum Scene
    {
        /// <summary>
        /// Help screen
        /// </summary>
        [SceneName("_Scenes/HelpScreen")]
        Help,

        /// <summary>
        /// Main menu
        /// </summary>
        [SceneName("_Scenes/MainMenu")]
        MainMenu,

        /// <summary>
        /// Menu containing a list of all levels
        /// </summary>
        [SceneName("_Scenes/TopicMenu")]
        TopicMenu,

        /// <summary>
        /// Scene used for background information
        /// </summary>
        [SceneName("_Scenes/LevelBackground")]
        LevelBackground,

        /// <summary>
        /// One Class Diagram Editor is used for all class structure problems.
        /// </summary>
        [SceneName("_Scenes/Activities/ClassStructureEditor")]
        ClassStructureEditor,

        /// <summary>
        /// Level: Quiz
        /// </summary>
        [SceneName("_Scenes/Activities/Quiz")]
        Quiz,

        /// <summary>
        /// Quiz Results Scene, shown after a quiz is completed
        /// </summary>
        [SceneName("_Scenes/Activities/QuizResults")]
        QuizResults
    }
}
