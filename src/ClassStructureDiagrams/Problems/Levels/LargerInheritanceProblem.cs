using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClassStructureDiagrams.Problems.DataModel;
using ClassStructureDiagrams.Structures.DataModel;
using Shared;
using UnityEngine;

namespace ClassStructureDiagrams.Problems.Levels
{
    /// <summary>
    /// Builds an inheritance problem from up to three top-level class hierarchies, each with one or
    /// two levels of subclasses.
    /// </summary>
    public class LargerInheritanceProblem : Problem
    {
        public LargerInheritanceProblem(StructureController structure, TextAsset text) : base(structure, text)  { SetUserVisibility = true; }

        /// <summary>
        /// Controls whether all the structures' members' visibility should match that of the user's structure (default is TRUE).
        /// This measure isn't done at the structure level because otherwise the random chance of this measure being done to the
        /// program-controlled structure could occur, creating an unhelpful distractor.
        /// </summary>
        protected   bool        SetUserVisibility { get; set; }

        /// <summary>
        /// Generates the problem.  The Structure is a composition of three class hierarchies, each with a varying number of levels and members.
        /// 
        /// Levels of complexity built into the structure are randomly generated,
        /// with a target classes system that records the reachable members and expected inheritance level for each target class.
        /// </summary>
        public override void GenerateProblem()
        {
            // The budget leaves room for four classes outside the subclass levels; a ClassLimit of
            // 12 allows 8 classes across subclass levels.
            var     maxSubClassLevels = ClassLimit - 4;
            var     topClasses      = PickRandomClasses(TopLevelClasses, 3);

            var     targetClasses   = new List<TargetClass>();
            var     contextSections = new List<string>();
            var     fieldModels     = new List<ClassMemberModel>();
            var     methodModels    = new List<ClassMemberModel>();

            var     descriptionDict = new Dictionary<ReachableMember, string>();
            
            foreach (var topClass in topClasses)
            {
                // keep track how many classes are being handled at a time
                var newClasses = targetClasses.Count + 1;
                
                // generate the array of class members that visible from the top level class, at the top level class's set visibility
                var upperClassMembers = MakeReachableMembers(topClass.Fields.Union(topClass.Methods), topClass.ClassName, Structures.DataModel.Visibility.Protected, descriptionDict);
                // at this step, all the top class's members are still ReachableMembers rather than ClassMemberModels

                // create new collections for all members of this hierarchy, to be combined with the existing ones at the end
                // (to keep drawLowerClasses atomic)
                var     hierarchyFieldModels    = new List<ClassMemberModel>();
                var     hierarchyMethodModels   = new List<ClassMemberModel>();
                var     contextSect             = new List<string>();
                var     hierarchyTargets        = new List<TargetClass>();
                
                // select a subset of the top class's children, or the top class is a leaf
                InputClass[]    immediateSubClasses;

                if (topClass.Subclasses.Count == 0)
                {
                    // A leaf top class stands in as its own only subclass, so the loops below run
                    // once without consuming random numbers or budget.
                    immediateSubClasses = new [] {topClass};
                    // this way it doesn't screw with the random value or the newClasses integer above
                }
                else
                {
                    // Chooses 2 or 3 immediate subclasses; Next's upper bound is exclusive.
                    immediateSubClasses = PickRandomClasses(topClass.Subclasses, RandomNumberGenerator.Next(2, 4));
                    newClasses += immediateSubClasses.Length;
                }

                // if we don't have room for all the classes above, don't do any subclassing
                if (newClasses > maxSubClassLevels)
                    break;

                foreach (var immSubClass in immediateSubClasses)
                {
                    // optional variables; not all subclasses will have an extra level
                    InputClass[]                       doubleExtend = null;
                    List<ReachableMember>   extraMem     = null;
                    string                  interClassName = null;
                    TargetClass             interTarget    = null;
                    int                     interPlus;
                    List<ClassMemberModel>  interFields    = null, interMeth = null;
                    
                    // If this class has subclasses and there is room for them, include an extra level
                    if (immSubClass.Subclasses.Count > 0 && newClasses + 2 <= maxSubClassLevels)
                    {
                        doubleExtend    = PickRandomClasses(immSubClass.Subclasses, 2);
                        interPlus       = 2;

                        extraMem = MakeReachableMembers(immSubClass.Fields.Union(immSubClass.Methods), immSubClass.ClassName,
                            Structures.DataModel.Visibility.Protected, descriptionDict);

                        interClassName = immSubClass.ClassName;

                        newClasses              += 2;
                        // The intermediate class's own members become Protected because its two
                        // subclasses inherit them.
                        interFields  = ConvertToClassMemberModel(immSubClass.Fields, MemberType.Field, ProtectedUserVis());
                        interMeth    = ConvertToClassMemberModel(immSubClass.Methods, MemberType.Method, ProtectedUserVis());
                    }
                    else
                    {
                        doubleExtend    = new [] { immSubClass };
                        
                        // controls for the intermediary class that shares the same inherited members as the 
                        // immediateSubClass (i.e. they're both extended by the leaf classes)
                        interPlus       = immSubClass == topClass ? 0 : 1;
                        interFields          = ConvertToClassMemberModel(immSubClass.Fields, MemberType.Field, PrivateUserVis());
                        interMeth            = ConvertToClassMemberModel(immSubClass.Methods, MemberType.Method, PrivateUserVis());
                    }
                    
                    // loop over double extended classes, or in the base case, the immediateSubClasses
                    foreach (var subSubClass in doubleExtend)
                    {
                        var pureInherit = new List<ReachableMember>();
                        // A leaf top class inherits nothing; every other leaf sees the top class's
                        // members.
                        if (subSubClass != topClass)
                            pureInherit.AddRange(upperClassMembers);

                        // store in a dictionary for easier accessing, and for subsequent descriptions in the context
                        var baseClassData = new Dictionary<string, ReachableMember>();

                        foreach (var baseMember in upperClassMembers)
                        {
                            // Keyed by name, so a subclass member with the same name later
                            // replaces the inherited entry.
                            baseClassData[baseMember.Name] = baseMember;
                        }
                        
                        // only add the intermediate classes if they exist and actually apply
                        if (extraMem != null && interClassName != null)
                        {
                            pureInherit.AddRange(extraMem);
                            foreach (var extraMember in extraMem)
                            {
                                baseClassData[extraMember.Name] = extraMember;
                            }
                            
                            // upper and mid class members are defined within the lower classes
                            // definitions and descriptions, to provide full context for the user as needed

                            interFields.AddRange(ConvertToClassMemberModel(subSubClass.Fields,
                                MemberType.Field, PrivateUserVis()));
                            interMeth.AddRange(ConvertToClassMemberModel(subSubClass.Methods,
                                MemberType.Method, PrivateUserVis()));

                            // Created only on the first grandchild; its reachable set is the top
                            // class's members plus its own.
                            if (interTarget == null)
                            {
                                interTarget = new TargetClass(
                                    interClassName,
                                    pureInherit.GroupBy(member => member.Name).ToDictionary(group => group.Key, group => group.Last()), interPlus - 1,
                                    true, topClass.ClassName);
                                hierarchyTargets.Add(interTarget);
                            }
                        }

                        var actualMembers = MakeReachableMembers(subSubClass.Fields.Union(subSubClass.Methods),
                            subSubClass.ClassName,
                            Structures.DataModel.Visibility.Private, descriptionDict);
                        
                        pureInherit.AddRange(actualMembers);

                        foreach (var directMember in actualMembers)
                        {
                            baseClassData[directMember.Name] = directMember;
                        }

                        // if this is a two-extend case, the derived class is the intermediary class, and its inheritance set will
                        // be different from the reg immSubClass class if the derived class' visibility modifier is higher than the 
                        // base level's visibility modifier
                        var parentName = interClassName ?? (topClass.ClassName == subSubClass.ClassName ? null : topClass.ClassName);
                        hierarchyTargets.Add(new TargetClass(subSubClass.ClassName, baseClassData, interPlus, false, parentName));
                        
                        var localDesc = new StringBuilder(subSubClass.Description);
                        
                        // The description covers inherited and own members in random order, so
                        // each leaf text restates what it can reach.
                        foreach (var member in pureInherit.Shuffle())
                        {
                            // Every member in pureInherit was added to descriptionDict by
                            // MakeReachableMembers, so this lookup finds a key.
                            localDesc.Append(" ").Append(descriptionDict[member]);
                        }

                        localDesc.Append("\n\n");
                        
                        contextSect.Add(localDesc.ToString());
                    }
                    
                    hierarchyFieldModels.AddRange(interFields);
                    hierarchyMethodModels.AddRange(interMeth);
                }

                // the top class's own members are added when it has subclasses in this hierarchy
                if (topClass != immediateSubClasses[0])
                {
                    hierarchyFieldModels.AddRange(ConvertToClassMemberModel(topClass.Fields, MemberType.Field, ProtectedUserVis()));
                    hierarchyMethodModels.AddRange(ConvertToClassMemberModel(topClass.Methods, MemberType.Method, ProtectedUserVis()));
                }

                // Adding a two-extend case as base level won't create valid ones, unless the top-most level as has the problem shown
                if (contextSect.Count > 1 || topClass == immediateSubClasses[0])
                {
                    fieldModels.AddRange(hierarchyFieldModels);
                    methodModels.AddRange(hierarchyMethodModels);
                    contextSections.AddRange(contextSect);
                    targetClasses.AddRange(hierarchyTargets);

                    if (topClass != immediateSubClasses[0])
                    {
                        targetClasses.Add(
                            new TargetClass(
                                topClass.ClassName,
                                upperClassMembers.ToDictionary(member => member.Name, member => member),
                                0, immediateSubClasses.Length > 0)
                        );
                    }
                }
            }
            
            var context = new StringBuilder(Context).Append("\n\n");
            foreach (var section in contextSections.Shuffle())
            {
                context.Append(section);
            }

            // The question follows the shuffled sections, so hierarchies do not appear in a fixed
            // order.
            context.AppendLine(Question);

            SetProblemProperties(new ClassModel(fieldModels, methodModels, true), 
                 targetClasses, context.ToString(), ProblemType.Inheritance);
        }

        protected virtual List<ReachableMember> MakeReachableMembers(
	        IEnumerable<InputClassMember> members, string className,
	        Structures.DataModel.Visibility strictVisibility, Dictionary<ReachableMember, string> descriptionDict)
        {
	        var listOfMembers = new List<ReachableMember>();

	        foreach (var member in members)
	        {
		        // Each member gets a new ReachableMember, so the description map holds one entry
		        // per created instance, even for repeated names.
		        var reachableMember = new ReachableMember(member.Name, className, strictVisibility);
		        listOfMembers.Add(reachableMember);
		        descriptionDict[reachableMember] = member.Description;
	        }

	        return listOfMembers;
        }

        protected Structures.DataModel.Visibility PrivateUserVis()
        {
            // With SetUserVisibility off, every member uses the first entry of Visibilities
            // instead of its structural modifier.
            return SetUserVisibility ? Structures.DataModel.Visibility.Private : Visibilities[0];
        }

        protected Structures.DataModel.Visibility ProtectedUserVis()
        {
            return SetUserVisibility ? Structures.DataModel.Visibility.Protected : Visibilities[0];
        }
    }
}
