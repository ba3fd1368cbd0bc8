namespace Shared.DataModel
{
    /// <summary>
    /// Completion status of an activity
    /// </summary>
    public enum ActivityCompletion
    {
        /// <summary>
        /// The activity was completed
        /// </summary>
        Complete,

        /// <summary>
        /// The activity was not completed
        /// </summary>
        Incomplete
    }
}
