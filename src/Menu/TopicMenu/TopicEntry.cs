/*
 * List entry for one topic. ApplyTopic shows the topic's name and description and stores the
 * dialog and topic, so Activate can later open the activity dialog for that topic.
 */
using Shared.Activities;
using Shared.Attributes;

using UnityEngine;
using UnityEngine.UI;

namespace Menu.TopicMenu
{
    public class TopicEntry : MonoBehaviour
    {
        public Text TopicTitle;
        public Text TopicDescription;

        private Topic _topic;
        private ActivitySelectDialog _activitySelectDialog;

        public void ApplyTopic(ActivitySelectDialog activitySelectDialog, Topic topicValue)
        {
            _activitySelectDialog = activitySelectDialog;

            _topic = topicValue;

            TopicData topicData = topicValue.GetTopicData();

            TopicTitle.text = topicData.Name;
            TopicDescription.text = topicData.Description;
        }

        public void Activate()
        {
            // Needs ApplyTopic to have run first; otherwise the dialog reference is null.
            _activitySelectDialog.ShowModal(_topic);
        }
    }
}
