/*
 * Shows an image entry by loading a Sprite from Resources at the path in the entry's data. It
 * passes the sprite with MaxWidth and MaxHeight to FitNewSprite on this object's Image, and any
 * entry that is not an image throws.
 */
using System;
using LevelBackground.DataModel;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace LevelBackground
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ImageItem : BackgroundItem
    {
        public int MaxWidth;
        public int MaxHeight;

        public override void ApplyContent(BackgroundInformationEntry data)
        {
            if (data.Type != BackgroundInformationType.Image)
                throw new ArgumentException("Data passed to image item must be an image.");

            var sprite = Resources.Load<Sprite>(data.Data);
            gameObject.GetComponent<Image>().FitNewSprite(sprite, MaxWidth, MaxHeight);
        }
    }
}
