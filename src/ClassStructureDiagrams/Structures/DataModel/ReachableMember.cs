/*
 * Records one member's name, the class it belongs to and its visibility; ClassModel keeps these in
 * a dictionary under string keys.
 */
namespace ClassStructureDiagrams.Structures.DataModel
{
    public class ReachableMember
    {
        public ReachableMember(string name, string className, Visibility visibility)
        {
            Name = name;
            ClassName = className;
            Visibility = visibility;
        }


        public string Name { get; set; }
        public string ClassName { get; set; }
        public Visibility Visibility { get; set; }
    }
}
