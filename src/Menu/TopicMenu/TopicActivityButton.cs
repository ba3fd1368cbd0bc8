/*
 * Button for one activity. It shows the activity's name, a check mark when ActivityManager records
 * the activity as successfully completed, and a glyph chosen by the activity's scene; clicking it
 * loads the stored activity.
 */
using Shared.Activities;

using Shared.Attributes;
using Shared.Scenes;

using UnityEngine;
using UnityEngine.UI;

namespace Menu.TopicMenu
{
    public class TopicActivityButton : MonoBehaviour
    {
        public GameObject CheckMark;
        public Text ActivityText;
        public Text ActivitySymbol;

        private Activity _activity;

        public void SetActivity(Activity activity)
        {
            // Kept for GoToActivity, which runs later when the button is clicked.
            _activity = activity;

            ActivityData activityData = activity.GetActivityData();
            
            ActivityText.text = activityData.Name;

            // Reads the persisted success bits, so the mark also reflects earlier sessions.
            CheckMark.SetActive(ActivityManager.SuccessfullyCompleted(activity));

            ActivitySymbol.text = GetActivitySceneIcon(activityData.Scene);
        }

        public void GoToActivity()
        {
            SceneManager.LoadActivity(_activity);
        }

        private string GetActivitySceneIcon(Scene activityScene)
        {
            switch (activityScene)
            {
                case Scene.LevelBackground:
                    return "\uF0F6";
                case Scene.ClassStructureEditor:
                    return "\uF0E8";
                case Scene.Quiz:
                    return "\uF29C";
                default:
                    // Scenes without a glyph get an empty string, which leaves the symbol blank.
                    return string.Empty;
            }
        }
    }
}
