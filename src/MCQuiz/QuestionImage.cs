/*
 * Shows a question's picture, loaded from Resources by path and fitted within MaxWidth by
 * MaxHeight, or hides the whole object when the path is null or empty.
 */
using Shared;

using UnityEngine;
using UnityEngine.UI;

namespace MCQuiz
{
    public class QuestionImage : MonoBehaviour
    {
        public int MaxHeight;
        public int MaxWidth;

        public void SetImage(string spriteResource)
        {
            if (string.IsNullOrEmpty(spriteResource))
            {
                gameObject.SetActive(false);
                return;
            }

            Sprite sprite = Resources.Load<Sprite>(spriteResource);
            GetComponent<Image>().FitNewSprite(sprite, MaxWidth, MaxHeight);
            gameObject.SetActive(true);
        }
    }
}
