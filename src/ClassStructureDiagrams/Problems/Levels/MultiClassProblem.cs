using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClassStructureDiagrams.Structures.DataModel;
using ClassStructureDiagrams.Problems.DataModel;
using Shared;
using UnityEngine;

namespace ClassStructureDiagrams.Problems.Levels
{
    /// <summary>
    /// Builds a problem without inheritance: 3 to 5 unrelated top-level classes, each with only its
    /// own private members.
    /// </summary>
    public class MultiClassProblem : Problem
    {
        public MultiClassProblem(StructureController structure, TextAsset text) : base(structure, text)  { SetUserVisibility = true; }

        /// <summary>
        /// Controls whether all the structures' members' visibility should match that of the user's structure (default is TRUE).
        /// This measure isn't done at the structure level because otherwise the random chance of this measure being done to the
        /// program-controlled structure could occur, creating an unhelpful distractor.
        /// </summary>
        protected   bool        SetUserVisibility { get; set; }
        
        public override void GenerateProblem()
        {
            // Max # top level classes will be 5
            int             numProblemClasses   = RandomNumberGenerator.Next(3, Math.Min(TopLevelClasses.Count, 5) + 1);
            
            var             problemClasses      = PickRandomClasses(TopLevelClasses, numProblemClasses);
            var             targetClasses       = new List<TargetClass>(numProblemClasses);
            var             fieldModels         = new List<ClassMemberModel>();  
            var             methodModels        = new List<ClassMemberModel>();  
            var             context             = new StringBuilder(Context).Append("\n\n");
            
            foreach (var problemClass in problemClasses)
            {
                fieldModels.AddRange(ConvertToClassMemberModel(problemClass.Fields,
                    MemberType.Field, PrivateUserVis()));
                methodModels.AddRange(ConvertToClassMemberModel(problemClass.Methods,
                    MemberType.Method, PrivateUserVis()));

                // the newly generated TargetClass model needs a reachableMembers list, which contains only the problem class's fields and methods -- treated as private (since no inheritance)
                var allMembers       = new List<InputClassMember>();
                allMembers.AddRange(problemClass.Fields);
                allMembers.AddRange(problemClass.Methods);

                // Every member is Private since nothing is inherited.
                var reachableMembers = MakeReachableMembers(allMembers, problemClass.ClassName);  // each has Private Vis

                // Expected level 0 and no parent, since each class defines all its members itself.
                targetClasses.Add(new TargetClass(problemClass.ClassName, reachableMembers, 0, false));   // parent class is null

                context.Append(problemClass.Description);
                
                // Member sentences are shuffled so their order in the text does not show which are
                // fields and which are methods.
                foreach (var member in problemClass.Fields.Union(problemClass.Methods).ToList().Shuffle())
                {
                    context.Append(" ").Append(member.Description);
                }
                
                context.Append("\n\n");
            }
            
            context.AppendLine(Question);

            SetProblemProperties(new ClassModel(fieldModels, methodModels, true), 
                 targetClasses, context.ToString(), ProblemType.NonInheritance);
        }
        
        /// <summary>
        /// Creates a new dictionary of the specified members, which assumes all members are private (for instances where
        /// there are no superclasses)
        /// </summary>
        /// <param name="members">The members of this target class</param>
        /// <param name="problemClassName">The name of this target class' class</param>
        /// <returns>The node name and modifier object needed to create the model</returns>
        protected virtual Dictionary<string, ReachableMember> MakeReachableMembers(List<InputClassMember> members, string problemClassName)
        {
            // ToDictionary throws on a duplicate member name within a class, including a field and
            // method with the same name.
            return members.ToDictionary(member => member.Name, member => new ReachableMember(member.Name, problemClassName, Structures.DataModel.Visibility.Private));
        }

        protected Structures.DataModel.Visibility PrivateUserVis()
        {
            // With SetUserVisibility off, members use the first entry of Visibilities.
            return SetUserVisibility ? Structures.DataModel.Visibility.Private : Visibilities[0];
        }
    }
}
