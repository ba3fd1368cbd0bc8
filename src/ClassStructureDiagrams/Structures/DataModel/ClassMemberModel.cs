/*
 * Holds one field or method of a class: its name, kind, visibility and whether the user has
 * selected it. Clone copies it, and by default clears the selection.
 */
namespace ClassStructureDiagrams.Structures.DataModel
{
    public class ClassMemberModel
    {
        public ClassMemberModel(string name, MemberType type, Visibility visibility = DataModel.Visibility.Public, bool isSelected = false)
        {
            Name = name;
            MemberType = type;
            MemberVisibility = visibility;
            IsSelected = isSelected;
        }


        public string Name { get; set; }
        public MemberType MemberType { get; set; }
        public Visibility MemberVisibility { get; set; }
        public bool IsSelected { get; set; }

        public ClassMemberModel Clone(bool keepSelected = false)
        {
            // The selection is kept only when keepSelected is true and the original is selected;
            // otherwise the clone is unselected.
            return new ClassMemberModel(Name, MemberType, MemberVisibility, keepSelected && IsSelected);
        }
    }
}
