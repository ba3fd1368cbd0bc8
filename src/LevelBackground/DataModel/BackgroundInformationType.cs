namespace LevelBackground.DataModel
{
    /// <summary>
    /// Specifies the type of background information
    /// </summary>
    public enum BackgroundInformationType
    {
        /// <summary>
        /// Displays the background information by pasting raw text on the game board
        /// </summary>
        Text,
        /// <summary>
        /// Displays the background information by pasting an image on the game board
        /// </summary>
        Image
    }
}
