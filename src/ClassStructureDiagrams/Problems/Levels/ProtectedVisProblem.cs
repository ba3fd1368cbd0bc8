namespace ClassStructureDiagrams.Problems.Levels
{
    using System.Collections.Generic;
    using System.Text;
    using ClassStructureDiagrams.Problems.DataModel;
    using ClassStructureDiagrams.Structures.DataModel;
    using Shared;
    using UnityEngine;

    /// <summary>
    /// A <see cref="LargerInheritanceProblem"/> for which class members must be either protected or public.
    /// </summary>
    public class ProtectedVisProblem : LargerInheritanceProblem
    {
        /// <summary>
        /// Whether or not the errors have been checked.
        /// </summary>
        private bool _errorsChecked;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProtectedVisProblem"/> class.
        /// </summary>
        /// <param name="structure">The StructureController to get user input.</param>
        /// <param name="text">The TextAsset to use for generation.</param>
        public ProtectedVisProblem(StructureController structure, TextAsset text)
            : base(structure, text)
        {
            // As with the private variant, visibility is being tested, so it is fixed by the
            // problem rather than set by the student.
            this.SetUserVisibility = false;
        }

        /// <summary>
        /// Gets or sets a list of incorrect visibilities for which the feedback is generated.
        /// </summary>
        private List<string> _incorrectVisList = new List<string>(0);

        /// <summary>
        /// Clears any errors, and the list of incorrect visibilities.
        /// </summary>
        public override void ClearErrors()
        {
            base.ClearErrors();
            this._incorrectVisList.Clear();
        }

        /// <summary>
        /// Creates the ReachableMembers for the given members. This includes both fields and methods.
        /// </summary>
        /// <param name="members">The members to create ReachableMembers for.</param>
        /// <param name="className">The name of the class.</param>
        /// <param name="strictVisibility">The visibility to choose.</param>
        /// <param name="descriptionDict">The dictionary to store the descriptions of the members.</param>
        /// <returns>A new List of ReachableMembers.</returns>
        protected override List<ReachableMember> MakeReachableMembers(IEnumerable<InputClassMember> members, string className, Visibility strictVisibility, Dictionary<ReachableMember, string> descriptionDict)
        {
            List<ReachableMember> reachableMembers = new List<ReachableMember>();

            foreach (InputClassMember member in members)
            {
                // Each member gets the caller's strict visibility or public with even odds,
                // independent of the other members.
                Visibility visibility = (RandomNumberGenerator.Next(2) == 0) ? strictVisibility : Visibility.Public;
                ReachableMember reachable = new ReachableMember(member.Name, className, visibility);
                reachableMembers.Add(reachable);
                // The strict visibility keeps the original description and public gets the
                // alternate one, so the text tells the student which to choose.
                descriptionDict[reachable] = visibility == strictVisibility ? member.Description : member.AlternateDescription;
            }

            return reachableMembers;
        }

        /// <summary>
        /// Evaluates the problem rules.
        /// </summary>
        /// <param name="userClasses">The user classes.</param>
        /// <param name="basicRulesMet">If the basic rules checked in <see cref="Problem"/> base implementation have been met.</param>
        /// <returns>If the evaluation succeeded.</returns>
        protected override bool EvaluateProblemRules(List<Structures.Class> userClasses, bool basicRulesMet)
        {
            if (!basicRulesMet)
            {
                // Cleared so that critical feedback explains that visibilities were not checked
                // instead of reporting a stale result.
                this._errorsChecked = false;
                return false;
            }

            this._errorsChecked = true;
            this._incorrectVisList = new List<string>();

            foreach (TargetClass targetClass in this.TargetClasses)
            {
                // Pseudocode-only targets are not drawn by the student, so there is no user class
                // to compare with.
                if (targetClass.PseudocodeOnly)
                {
                    continue;
                }

                // Assumes a best match exists once basic rules are met; an empty match list would
                // throw here.
                var userClass = targetClass.BestMatches[0];

                foreach (string memberName in targetClass.ReachableMembers.Keys)
                {
                    // Throws KeyNotFoundException if the matched user class lacks a member that
                    // the target expects.
                    Visibility userVisibility = userClass.Model.ReachableMembers[memberName].Visibility;
                    Visibility correctVisibility = targetClass.ReachableMembers[memberName].Visibility;

                    if (userVisibility != correctVisibility)
                    {
                        this._incorrectVisList.Add($"{memberName.Italicised()} in your class {userClass.Model.Name.Italicised()} should be " + correctVisibility.ToString().ToLower());
                    }
                }
            }

            // Zero mismatches means the special requirement is met.
            this.Score.SpecialRequirement = this._incorrectVisList.Count;
            return this._incorrectVisList.Count == 0;
        }

        /// <summary>
        /// Gives positive feedback for private visibilities if they are all correct.
        /// </summary>
        /// <returns>The positive feedback.</returns>
        protected override List<string> ProblemSpecificPositiveFeedback()
        {
            List<string> lines = new List<string>();

            // The checked flag keeps praise from showing when evaluation stopped before comparing
            // visibilities.
            if (this._incorrectVisList.Count == 0 && this._errorsChecked)
            {
                lines.Add("You chose visibilities correctly!");
            }

            return lines;
        }

        /// <summary>
        /// Generates feedback for private visibilities if they are incorrect.
        /// </summary>
        /// <returns>The critical feedback.</returns>
        protected override StringBuilder ProblemSpecificCriticalFeedback()
        {
            StringBuilder feedback = new StringBuilder(string.Empty);

            if (this._incorrectVisList.Count == 0)
            {
                if (this._errorsChecked)
                {
                    return feedback;
                }
                else
                {
                    // The extra hint points at a likely cause of failed structure checks in this
                    // protected-visibility level.
                    Problem.FormatFeedbackSection(feedback, "Visibilities", "Visibilities could not be checked because of issues with the class structure. Once they are fixed, your use of visibilities can be checked. Make sure you haven't marked anything that should be protected as private.", null);
                }
            }
            else
            {
                Problem.FormatFeedbackSection(feedback, "Visibilities", "Some visibilites are do not match the requirements of the problem description. Specifically:", this._incorrectVisList);
            }

            return feedback;
        }
    }
}
