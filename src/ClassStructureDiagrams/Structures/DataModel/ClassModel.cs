/*
 * Holds a class's fields and methods together with its name, inheritance level, display option and
 * reachable members. CloneMembers copies only the member lists, and GetSelectedMembers filters
 * them by selection and visibility.
 */
using System.Collections.Generic;
using System.Linq;
using Shared;

namespace ClassStructureDiagrams.Structures.DataModel
{
    public class ClassModel
    {
        public ClassModel(List<ClassMemberModel> fields, List<ClassMemberModel> methods, bool shuffle, string name = null)
        {
            // Null lists become empty lists, so later code can read Fields and Methods without
            // null checks.
            if (fields == null)
                fields = new List<ClassMemberModel>(1);
            if (methods == null)
                methods = new List<ClassMemberModel>(1);

            if (shuffle)
            {
                fields.Shuffle();
                methods.Shuffle();
            }

            Name = name;
            // The given lists are stored as they are, not copied.
            Fields = fields;
            Methods = methods;
            HideUnselected = false;
        }
        

        public string Name { get; set; }
        public int InheritanceLevel { get; set; }

        public List<ClassMemberModel> Fields { get; set; }
        public List<ClassMemberModel> Methods { get; set; }
        public bool HideUnselected { get; set; }

        public Dictionary<string, ReachableMember> ReachableMembers { get; set; }

        public ClassModel CloneMembers(bool keepSelections = false)
        {
            var fieldsClone = Fields.Select(field => field.Clone(keepSelections)).ToList();
            var methodsClone = Methods.Select(method => method.Clone(keepSelections)).ToList();
            // The clone has no name, inheritance level 0, no reachable members and HideUnselected
            // false.
            return new ClassModel(fieldsClone, methodsClone, false);
        }

        public List<ClassMemberModel> GetSelectedMembers(bool includePrivate)
        {
            // Public and protected members always count; private members count only when
            // includePrivate is true. For example, a selected private field is left out when
            // includePrivate is false. Fields come before methods in the result.
            var allowedVisibilities = new List<Visibility> { Visibility.Public, Visibility.Protected };
            if (includePrivate)
                allowedVisibilities.Add(Visibility.Private);

            var memberList = new List<ClassMemberModel>(Fields.Count + Methods.Count);
            memberList.AddRange(Fields.Where(f => f.IsSelected && allowedVisibilities.Contains(f.MemberVisibility)));
            memberList.AddRange(Methods.Where(m => m.IsSelected && allowedVisibilities.Contains(m.MemberVisibility)));
            return memberList;
        }
    }
}
