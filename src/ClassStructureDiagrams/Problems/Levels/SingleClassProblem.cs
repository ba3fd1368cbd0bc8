using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClassStructureDiagrams.Problems.DataModel;
using Shared;
using ClassStructureDiagrams.Structures.DataModel;
using UnityEngine;
using Random = System.Random;

namespace ClassStructureDiagrams.Problems.Levels
{
    /// <summary>
    /// The <c>SingleClassProblem</c> class inherits from the <c>Problem</c> class and represents a specific kind of problem that involves visualizing a single class.
    /// It overrides the <c>GenerateProblem</c> method from the <c>Problem</c> class to generate the problem.
    /// </summary>
    public class SingleClassProblem : Problem
    {
        /// <summary>
        /// Initializes a new instance of the <c>SingleClassProblem</c> class, passing the provided structure and text to the base class constructor.
        /// </summary>
        /// <param name="structure">The structure associated with the problem.</param>
        /// <param name="text">The text of the problem.</param>
        public SingleClassProblem(StructureController structure, TextAsset text) : base(structure, text)
        {
        }

        /// <summary>
        /// Overrides the <c>GenerateProblem</c> method from the <c>Problem</c> class to generate the specific kind of problem.
        /// It generates a problem that involves visualizing a single class.
        /// </summary>
        public override void GenerateProblem()
        {
            // Next(Count) returns an index from 0 to Count - 1; an empty TopLevelClasses makes
            // Next(0) return 0 and the indexer then throws.
            var chosenClass = TopLevelClasses[RandomNumberGenerator.Next(TopLevelClasses.Count)];
            // Every field and method is offered as private, matching the Visibility.Private
            // expected in the answer key below.
            var attributeList = ConvertToClassMemberModel(
                chosenClass.Fields,
                MemberType.Field, Visibility.Private);
            var methodList = ConvertToClassMemberModel(
                chosenClass.Methods,
                MemberType.Method, Visibility.Private);

            var classModel = new ClassModel(
                attributeList,
                methodList,
                true
            );

            var memberList = new List<InputClassMember>();
            memberList.AddRange(chosenClass.Fields);
            memberList.AddRange(chosenClass.Methods);

            // Keys are member names, so a field and a method sharing one name make ToDictionary
            // throw; every member is answered as a private member of the chosen class.
            var memberDictionary = memberList.ToDictionary(
                member => member.Name,
                member => new ReachableMember(member.Name, chosenClass.ClassName, Visibility.Private)
            );

            // Only one target class is expected, so the capacity is fixed at 1.
            var answerKeys = new List<TargetClass>(1)
            {
                new TargetClass(
                    chosenClass.ClassName,
                    memberDictionary,
                    0,
                    false
                )
            };

            var contextStr = new StringBuilder(Context).Append("\n\n");
            contextStr.Append(chosenClass.Description);
            // Union drops duplicate entries, and the shuffle keeps the description order from
            // revealing which member is a field or a method.
            foreach (var member in chosenClass.Fields
                         .Union(chosenClass.Methods)
                         .ToList()
                         .Shuffle())
            {
                contextStr.Append(" ").Append(member.Description);
            }

            // The blank line separates the descriptions from the question, mirroring the gap after
            // Context.
            contextStr.Append("\n\n");

            contextStr.AppendLine(Question);

            SetProblemProperties(
                classModel,
                answerKeys,
                contextStr.ToString(),
                ProblemType.NonInheritance
            );
        }
    }
}
