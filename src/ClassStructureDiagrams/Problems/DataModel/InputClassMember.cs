namespace ClassStructureDiagrams.Problems.DataModel
{
    /// <summary>
    /// This object is drawn when generating the problem and is what gets converted into the pure data model of just fields and methods.
    /// </summary>
    public class InputClassMember
    {
        public string       Name { get; set; }
        public string       Description { get; set; }
        /// <summary>
        /// Stored with the member but not read by the problem generators shown.
        /// </summary>
        public string       AlternateDescription { get; set; }
    }
}
