/*
 * Fades a popup's Image up to Opacity and its Text up to full alpha over FadeTimeSeconds, holds
 * for ShowForSeconds, fades both back to zero over the same time, then destroys the popup.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    
    public class QuestionnaireAvailablePopup : MonoBehaviour
    {
        public float FadeTimeSeconds;
        public float Opacity;
        public int ShowForSeconds;

        public void TriggerPopup()
        {
            StartCoroutine(ShowAndHidePopup());
        }
        
        private IEnumerator ShowAndHidePopup()
        {
            Image image = GetComponent<Image>();
            Color imageColor = image.color;

            Text text = GetComponentInChildren<Text>();
            Color textColor = text.color;

            float elapsedTime = 0;

            // Ends on the Image alpha. Because Lerp clamps its fraction to one, the loop stops
            // once elapsed time reaches FadeTimeSeconds; with 0.5 s and Opacity 0.8, alpha is 0.4
            // at 0.25 s. If the Image already starts at or above Opacity, there is no fade-in.
            while (imageColor.a < Opacity)
            {
                imageColor.a = Mathf.Lerp(0f, Opacity, elapsedTime / FadeTimeSeconds);
                image.color = imageColor;
                
                textColor.a = Mathf.Lerp(0f, 1f, elapsedTime / FadeTimeSeconds);
                text.color = textColor;

                elapsedTime += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(ShowForSeconds);
            
            elapsedTime = 0;
            
            // Ends when the Image alpha reaches exactly zero, which the clamped Lerp gives after
            // FadeTimeSeconds.
            while (imageColor.a > 0)
            {
                imageColor.a = Mathf.Lerp(Opacity, 0f, elapsedTime / FadeTimeSeconds);
                image.color = imageColor;
                
                textColor.a = Mathf.Lerp(1f, 0f, elapsedTime / FadeTimeSeconds);
                text.color = textColor;

                elapsedTime += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }
            
            Destroy(gameObject);
        }
    }
}
