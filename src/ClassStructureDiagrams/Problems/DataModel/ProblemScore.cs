namespace ClassStructureDiagrams.Problems.DataModel
{
    /// <summary>
    /// This class encapsulates the properties that represent both one category of scoring and the various levels
    /// of a users success.  The structure of this class can thereby be changed directly in
    /// this ProblemScore class, instead of modifying all the logic in Structure.
    /// </summary>
    public class ProblemScore
    {
        /// <summary>
        /// All counts start at 0 and are plain tallies for a single attempt.
        /// </summary>
        public int NumTargetClasses { get; set; }                   
        public int NumUserClasses { get; set; }            
        public int Unmatched { get; set; }          
        public int MultipleMatches { get; set; }          
        public int ExcessMembers { get; set; }            
        public int LowInheritance { get; set; }           
        /// <summary>
        /// Counts excess-member results that were not also counted as low inheritance, so the two
        /// categories do not overlap.
        /// </summary>
        public int ExcessMemButNotLow { get; set; }        
        public int HighInheritance { get; set; }          
        public int SpecialRequirement { get; set; }      
    }
}
