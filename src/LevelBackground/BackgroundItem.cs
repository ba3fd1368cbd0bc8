using LevelBackground.DataModel;
using UnityEngine;

namespace LevelBackground
{
    /// <summary>
    /// Abstract superclass for background info items.
    /// </summary>
    public abstract class BackgroundItem : MonoBehaviour
    {
        
        /// <summary>
        /// Fills this item with the specified content.
        /// </summary>
        /// <param name="data">The info to apply to the item.</param>
        /// <exception cref="System.ArgumentException">Thrown if the type in the input data is incompatible with this item.</exception>
        public abstract void ApplyContent(BackgroundInformationEntry data);
    }
}
