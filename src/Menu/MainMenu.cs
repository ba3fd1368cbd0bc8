/*
 * Main menu with links to help and topics and a quit confirmation. Two items depend on analytics
 * and remote settings: the questionnaire button appears only once the questionnaire threshold is
 * met, and a prize notice appears only for the participant whose id matches the remote winner id.
 */
using Shared;
using Shared.Analytics;
using Shared.Scenes;

using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class MainMenu : MonoBehaviour
    {
        public GameObject QuestionnaireButton;
        public GameObject PrizeWinnerNotification;
        public GameObject ConfirmationDialog;
        public Button ConfirmButton;
        public Text ConfirmationText;

        private void Start()
        {
            QuestionnaireButton.SetActive(Analytics.QuestionnaireThresholdMet());

            // Both conditions must hold for the bolded codeword to be appended and the notice
            // shown; otherwise the notification object is destroyed rather than hidden.
            if (Shared.RemoteSettings.ShowPrizeWinnerNotification() &&
                Shared.RemoteSettings.GetPrizeWinnerId() == Analytics.ParticipantId)
            {
                // This is a bit hacky. I know.
                PrizeWinnerNotification.GetComponentInChildren<Text>().text +=
                    $" {Shared.RemoteSettings.GetPrizeWinnerCodeword().Bolded()}</size>";
                PrizeWinnerNotification.SetActive(true);
            }
            else
            {
                Destroy(PrizeWinnerNotification);
            }
        }

        public void ShowHelp()
        {
            SceneManager.LoadScene(Scene.Help);
        }

        public void ShowTopicMenu()
        {
            SceneManager.LoadScene(Scene.TopicMenu);
        }

        public void GoToQuestionnaire()
        {
            Application.OpenURL(Analytics.GetQuestionnaireLink());
        }

        public void Quit()
        {
            Application.Quit();
        }

        #region Confirmation Dialog

        public void ConfirmQuit()
        {
            // Clearing first stops repeated opens from stacking extra Quit listeners, and the
            // second listener hides the dialog after the click.
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(Quit);
            ConfirmButton.onClick.AddListener(() => { ConfirmationDialog.SetActive(false); });

            ConfirmationText.text = "Are you sure you want to quit?";

            ConfirmationDialog.SetActive(true);
        }
        #endregion
        public void Update()
        {
            // Only a new press counts, so an Escape still held from the scene before opens nothing.
            if (Input.GetKeyDown(KeyCode.Escape))
                ConfirmQuit();
        }
    }
}
