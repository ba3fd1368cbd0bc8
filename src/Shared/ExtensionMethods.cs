/*
 * Small helpers shared across scenes: in-place list shuffling, rich-text tags, child destruction,
 * button highlighting, aspect-preserving sprite fitting and bit counting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Shared
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Fisher–Yates shuffle: each position i swaps with a random index from i to the end, and
        /// the same list is returned rather than a copy.
        /// </summary>
        public static List<T> Shuffle<T>(this List<T> list)
        {
	        var random = new System.Random();

	        for (var i=0; i<list.Count; i++)
	        {
		        var randomIndex = random.Next(i, list.Count);
		        var temp = list[i];
		        list[i] = list[randomIndex];
		        list[randomIndex] = temp;
	        }

	        return list;
        }

        public static string Bolded(this string str)
        {
	        return $"<b>{str}</b>";
        }

        public static string Italicised(this string str)
        {
	        return $"<i>{str}</i>";
        }

        public static void DestroyAllChildren(this GameObject gameObject)
        {
	        // Walks children from last to first because DestroyImmediate removes each one at once,
	        // which would shift the indices in a forward loop.
	        for (var i = gameObject.transform.childCount - 1; i >= 0; i--)
	        {
		        UnityEngine.Object.DestroyImmediate(gameObject.transform.GetChild(i).gameObject);
	        }
        }
        
        public static void HighlightPrimary(this MonoBehaviour script, GameObject continueButton, GameObject retryButton, bool allCorrect)
        {
	        // When allCorrect is set, the continue button gets the primary colours and retry gets
	        // the plain ones; otherwise the roles swap.
	        var primaryObject = allCorrect ? continueButton : retryButton;
	        var optionalObject = primaryObject == retryButton ? continueButton : retryButton;

	        primaryObject.GetComponent<Image>().color = ColorScheme.Primary;
	        primaryObject.GetComponentInChildren<Text>().color = ColorScheme.Background;

	        optionalObject.GetComponent<Image>().color = ColorScheme.Background;
	        optionalObject.GetComponentInChildren<Text>().color = ColorScheme.Foreground;
        }
        
        public static void FitNewSprite(this Image image, Sprite sprite, int maxWidth, int maxHeight)
        {
            var spriteRect = sprite.rect;
            // The smaller ratio keeps the aspect: a 200x100 sprite in a 100x100 box gives min(0.5,
            // 1) = 0.5 and a 100x50 size, and sprites smaller than the box are scaled up.
            float ratio = Math.Min(maxWidth / spriteRect.width, maxHeight / spriteRect.height);
            var newWidth = (int) Math.Round(ratio * spriteRect.width);
            var newHeight = (int) Math.Round(ratio * spriteRect.height);
            image.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(newWidth, newHeight);
            image.overrideSprite = sprite;
        }
        
        public static int CountOnBits(this int number) {
	        var count = 0;
	        // Each step clears the lowest set bit: 12 (1100) becomes 8 and then 0, giving 2, while
	        // zero and negative inputs return 0.
	        while (number > 0) {
		        number = number & (number - 1);
		        count++;
	        }
	        return count;
        }
    }
}
