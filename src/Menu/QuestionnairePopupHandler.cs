/*
 * Keeps a handler alive across scene loads while the questionnaire is enabled and its threshold is
 * not yet met, and registers it with ActivityManager. When asked to show, it waits three seconds,
 * adds the popup to a Canvas found in the scene open at that moment, starts the popup's fade and
 * then destroys itself.
 */
using System.Collections;

using Shared.Analytics;
using Shared.Activities;

using UnityEngine;

namespace Menu
{
    public class QuestionnairePopupHandler : MonoBehaviour
    {
        public GameObject QuestionnairePopupPrefab;
        
        private void Awake()
        {
            if (Shared.RemoteSettings.QuestionnaireEnabled() && !Analytics.QuestionnaireThresholdMet())
            {
                DontDestroyOnLoad(gameObject);

                ActivityManager.RegisterQuestionnairePopupHandler(this);
            }
            else
            {
                Destroy(gameObject);
            }
        }
        
        private IEnumerator TriggerPopup()
        {
            yield return new WaitForSeconds(3.0f);
            
            Transform canvas = FindObjectOfType<Canvas>().transform;

            GameObject popup = Instantiate(QuestionnairePopupPrefab, canvas);

            popup.GetComponent<QuestionnaireAvailablePopup>().TriggerPopup();
            
            Destroy(gameObject);
        }
        
        public void ShowPopup()
        {
            StartCoroutine(TriggerPopup());
        }
    }
}
