/*
 * Builds the background information screen for the current activity. It loads the JSON text asset
 * named by that activity's data source, turns it into a list of entries and unloads the asset. It
 * then creates a text or image item under the scroll content for each entry, in list order, and
 * fills it in. Any other entry type throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using LevelBackground.DataModel;
using Newtonsoft.Json;
using Shared.Attributes;
using Shared.Scenes;
using UnityEngine;

namespace LevelBackground
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class LevelBackground : MonoBehaviour
    {
        public GameObject ScrollContent;
        public GameObject TextPrefab;
        public GameObject ImagePrefab;


        // ReSharper disable once UnusedMember.Local
        private void Start()
        {
            var resourceName = EnumUtil.GetActivityData(SceneManager.Activity).ActivityDataSource;
            var json = Resources.Load<TextAsset>(resourceName);
            var background = JsonConvert.DeserializeObject<List<BackgroundInformationEntry>>(json.text);
            // The asset can be unloaded here because the entries have already been read from its
            // text.
            Resources.UnloadAsset(json);

            foreach (var backgroundEntry in background)
            {
                BackgroundItem instance;
                switch (backgroundEntry.Type)
                {
                    case BackgroundInformationType.Text:
                        instance = Instantiate(TextPrefab, ScrollContent.transform).GetComponent<TextItem>();

                        break;

                    case BackgroundInformationType.Image:
                        instance = Instantiate(ImagePrefab, ScrollContent.transform).GetComponent<ImageItem>();

                        break;

                    default:
                        throw new ArgumentException();
                }

                // Each item checks the entry type again itself and throws if it does not match.
                instance.ApplyContent(backgroundEntry);
            }
        }

        public void BackToMenu()
        {
            SceneManager.LoadScene(Scene.TopicMenu);
        }
    }
}
