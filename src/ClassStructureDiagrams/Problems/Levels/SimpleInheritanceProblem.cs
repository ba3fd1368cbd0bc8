/*
 * Builds an inheritance exercise from one random top-level class as the root and two of its
 * subclasses, chosen through PickRandomClasses. The root's fields and methods become protected
 * target members. Each child's target copies the root's members and adds its own members as
 * private, at depth 1 with the root as parent. All members from the root and both children are
 * pooled into one ClassModel for user input and handed to SetProblemProperties as an Inheritance
 * problem, together with a text describing each child.
 */
namespace ClassStructureDiagrams.Problems.Levels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using ClassStructureDiagrams.Problems.DataModel;
    using ClassStructureDiagrams.Structures.DataModel;
    using Shared;
    using UnityEngine;

    /// <summary>
    /// A problem solved with inheritance.
    /// </summary>
    public class SimpleInheritanceProblem : Problem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleInheritanceProblem"/> class.
        /// </summary>
        /// <param name="structure"> The StructureController to get user input.</param>
        /// <param name="text">The TextAsset to use for generation.</param>
        public SimpleInheritanceProblem(StructureController structure, TextAsset text)
            : base(structure, text)
        {
        }

        /// <summary>
        /// Generates the problem's required class structures.
        /// </summary>
        public override void GenerateProblem()
        {
            // Capacity 3 covers the root plus the two children.
            List<TargetClass> targetClasses = new List<TargetClass>(3);
            List<ClassMemberModel> fields = new List<ClassMemberModel>();
            List<ClassMemberModel> methods = new List<ClassMemberModel>();

            // Create the root target class
            InputClass rootClass = this.TopLevelClasses[RandomNumberGenerator.Next(this.TopLevelClasses.Count)];
            fields.AddRange(ConvertToClassMemberModel(rootClass.Fields, MemberType.Field, Visibility.Protected));
            methods.AddRange(ConvertToClassMemberModel(rootClass.Methods, MemberType.Method, Visibility.Protected));

            List<InputClassMember> rootMembers = new List<InputClassMember>();
            rootMembers.AddRange(rootClass.Fields);
            rootMembers.AddRange(rootClass.Methods);
            // ToDictionary throws if two root members share a name, for example a field and a
            // method with the same name.
            Dictionary<string, ReachableMember> rootReachables = rootMembers.ToDictionary(member => member.Name, member => new ReachableMember(member.Name, rootClass.ClassName, Visibility.Protected));
            targetClasses.Add(new TargetClass(rootClass.ClassName, rootReachables, 0, true));

            InputClass[] children = this.PickRandomClasses(rootClass.Subclasses, 2);

            foreach (InputClass child in children)
            {
                fields.AddRange(ConvertToClassMemberModel(child.Fields, MemberType.Field, Visibility.Private));
                methods.AddRange(ConvertToClassMemberModel(child.Methods, MemberType.Method, Visibility.Private));

                List<InputClassMember> childMembers = new List<InputClassMember>();
                childMembers.AddRange(child.Fields);
                childMembers.AddRange(child.Methods);
                // A new dictionary per child, so adding this child's members leaves rootReachables
                // and the other child's entries unchanged.
                Dictionary<string, ReachableMember> childReachables = rootReachables.ToDictionary(kvPair => kvPair.Key, kvPair => kvPair.Value);

                foreach (InputClassMember childMember in childMembers)
                {
                    // The indexer overwrites rather than throws, so a child member named like a
                    // root member replaces the inherited protected entry with a private one.
                    childReachables[childMember.Name] = new ReachableMember(childMember.Name, child.ClassName, Visibility.Private);
                }

                TargetClass childTarget = new TargetClass(child.ClassName, childReachables, 1, false, rootClass.ClassName);
                targetClasses.Add(childTarget);
            }

            StringBuilder problemText = new StringBuilder(this.Context).Append("\n\n");
            // The root never gets a paragraph of its own; its member descriptions are repeated
            // inside every child's paragraph, so the common base must be inferred from what the
            // children share.
            List<InputClassMember> commonReachables = rootClass.Fields.Union(rootClass.Methods).ToList();
            foreach (InputClass child in children)
            {
                problemText.Append(child.Description);
                // Union drops repeats, so a member listed both in the child and in the root is
                // described only once.
                var memberDescs = child.Fields.Union(child.Methods).Union(commonReachables).ToList().Shuffle();
                foreach (InputClassMember member in memberDescs)
                {
                    problemText.Append(" ").Append(member.Description);
                }

                problemText.Append("\n\n");
            }

            problemText.AppendLine(this.Question);

            this.SetProblemProperties(new ClassModel(fields, methods, true), targetClasses, problemText.ToString(), ProblemType.Inheritance);
        }
    }
}
