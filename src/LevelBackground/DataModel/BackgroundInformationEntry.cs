using Newtonsoft.Json;

namespace LevelBackground.DataModel
{
    /// <summary>
    /// An item in the background information's scrollable container.
    /// </summary>
    public class BackgroundInformationEntry
    {
        /// <summary>
        /// Json.NET builds entries through this constructor, because both properties are get-only.
        /// </summary>
        [JsonConstructor]
        public BackgroundInformationEntry(BackgroundInformationType type, string data)
        {
            Type = type;
            Data = data;
        }

        /// <summary>
        /// The general type of info being presented.
        /// </summary>
        public BackgroundInformationType Type { get; }
        /// <summary>
        /// The accompanying data to configure the graphical element presenting this info.  Could be the actual text, or perhaps a file path to the image, etc.
        /// </summary>
        public string Data { get; }
    }
}
