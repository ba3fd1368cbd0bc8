using System.Collections.Generic;
using ClassStructureDiagrams.Structures;
using ClassStructureDiagrams.Structures.DataModel;

namespace ClassStructureDiagrams.Problems.DataModel
{
    /// <summary>
    /// This object is what gets selected and operated on during the problem generation phase.  The information
    /// in this class is explicit in a way to facilitate problem generation and efficient pathfinding, as opposed
    /// to the Class class, which is most optimal for problem analysis.
    /// </summary>
    public class TargetClass
    {
        /// <summary>
        /// Compared with drawn node names and used as ParentName by child targets.
        /// </summary>
        public string                           Name { get; set; }                  // csDiagram node name
        public string                           ParentName { get; set; }            // If this is null, no parent
        /// <summary>
        /// Leaves are 1 under a top class and 2 under an intermediate class; intermediate classes
        /// are 1 and top classes 0.
        /// </summary>
        public int                              ExpectedLevel { get; set; }         // How deep in the inheritance tree this class's members are defined, 0 means this class' own members
        /// <summary>
        /// The same name from several levels keeps the most derived member, since later entries
        /// overwrite earlier ones.
        /// </summary>
        public Dictionary<string, ReachableMember>      ReachableMembers { get; set; }      // Reachable members by name - is a dictionary so that duplicate members in the structure get merged
        /// <summary>
        /// Not set by the constructor; remains null until assigned elsewhere.
        /// </summary>
        public List<Class>                       BestMatches { get; set; }           // All valid responses for this instance
        public bool                             PseudocodeOnly { get; set; }




        /// <summary>
        /// Constructor method
        /// </summary>
        /// <param name="name">name of the target class</param>
        /// <param name="reachableMembers">the names of the nodes this class has access to</param>
        /// <param name="expectedLevel">the number of the structure that best matches this class's members</param>
        /// <param name="pseudocodeOnly">flag that determines if the estimated pseudocode is the only correct response for this target class</param>
        /// <param name="parentName">the csDiagram node name of the parent node, or null if this is a base class</param>
        public TargetClass(string name, Dictionary<string, ReachableMember> reachableMembers, int expectedLevel,
	        bool pseudocodeOnly, string parentName = null)
        {
	        Name             = name;
	        ReachableMembers = reachableMembers;
	        ExpectedLevel    = expectedLevel;
	        ParentName       = parentName;
	        PseudocodeOnly   = pseudocodeOnly;
        }
    }
}
