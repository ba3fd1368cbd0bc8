/*
 * Help screen that, when remote settings allow, appends the analytics participant id to its
 * existing text and reveals it. It also opens the participant information sheet URL taken from
 * remote settings, and returns to the main menu through its button or Escape.
 */
using Shared;
using Shared.Analytics;
using Shared.Scenes;

using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class HelpScreen : MonoBehaviour
    {
        public GameObject ParticipantGuidText;

        private void Start()
        {
            if (Shared.RemoteSettings.ShowGuidOnAboutScreen())
            {
                Text text = ParticipantGuidText.GetComponent<Text>();
                text.text += $" {Analytics.ParticipantId}";
                ParticipantGuidText.SetActive(true);
            }
        }

        public void BackToMenu()
        {
            SceneManager.LoadScene(Scene.MainMenu);
        }
        
        public void ParticipantInformation()
        {
            Application.OpenURL(Shared.RemoteSettings.GetParticipantInformationSheetUrl());
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                BackToMenu();
        }
    }
}
