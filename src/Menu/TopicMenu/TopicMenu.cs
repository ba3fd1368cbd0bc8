/*
 * Builds the topic list with one TopicEntry for each Topic enum value, ordered by underlying value
 * and all wired to the same activity dialog. It returns to the main menu through its button or
 * Escape.
 */
using System;
using System.Linq;

using Shared.Activities;
using Shared.Scenes;

using UnityEngine;
using UnityEngine.UI;

namespace Menu.TopicMenu
{
    public class TopicMenu : MonoBehaviour
    {
        public GameObject TopicEntryPrefab;
        public Transform TopicListPane;
        public ActivitySelectDialog ActivityDialog;

        private void Start()
        {
            // Frees Resources assets that are no longer referenced when the menu opens.
            Resources.UnloadUnusedAssets();
            
            foreach (Topic topic in Enum.GetValues(typeof(Topic)).Cast<Topic>())
            {
                GameObject newTopicEntry = Instantiate(TopicEntryPrefab, TopicListPane);

                newTopicEntry.GetComponent<TopicEntry>().ApplyTopic(ActivityDialog, topic);
            }
        }

        public void BackToMenu()
        {
            SceneManager.LoadScene(Scene.MainMenu);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                BackToMenu();
        }
    }
}
