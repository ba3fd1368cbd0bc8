/*
 * Modal that lists one topic's activities. ShowModal fills in the topic title and description,
 * rebuilds one TopicActivityButton per activity, shows the dialog and forces its layout to update.
 */
using Shared;
using Shared.Activities;
using Shared.Attributes;

using UnityEngine;
using UnityEngine.UI;

namespace Menu.TopicMenu
{
    public class ActivitySelectDialog : MonoBehaviour
    {
        public Text TopicTitle;
        public Text TopicDescription;

        public GameObject ActivityButtonPrefab;
        public GameObject ActivityButtonPanel;

        public void ShowModal(Topic topic)
        {
            TopicData topicData = topic.GetTopicData();
            
            TopicTitle.text = topicData.Name;
            TopicDescription.text = topicData.Description;
            
            // Buttons from a previously opened topic are removed first, so the lists of two topics
            // never mix.
            ActivityButtonPanel.DestroyAllChildren();

            foreach (Activity activity in topicData.Activities)
            {
                CreateActivityButton(activity);
            }
            
            gameObject.SetActive(true);

            GameObject child = transform.GetChild(0).gameObject;
            
            // Forced after activation so the first child resizes to the new buttons in this frame
            // rather than on a later layout pass.
            child.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            LayoutRebuilder.ForceRebuildLayoutImmediate(child.transform as RectTransform);
        }

        private void CreateActivityButton(Activity activity)
        {
            GameObject newActivityButton = Instantiate(ActivityButtonPrefab, ActivityButtonPanel.transform);

            newActivityButton.GetComponent<TopicActivityButton>().SetActivity(activity);
        }
    }
}
