/*
 * Shows a text entry by putting its data string into this object's Text component; any entry that
 * is not text throws ArgumentException.
 */
using System;
using LevelBackground.DataModel;
using UnityEngine.UI;

namespace LevelBackground
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class TextItem : BackgroundItem
    {
        public override void ApplyContent(BackgroundInformationEntry data)
        {
            if (data.Type != BackgroundInformationType.Text)
                throw new ArgumentException("Data passed to text item must be text.");

            gameObject.GetComponent<Text>().text = data.Data;
        }
    }
}
