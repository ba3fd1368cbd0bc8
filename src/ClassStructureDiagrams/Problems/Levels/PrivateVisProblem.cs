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
    /// A <see cref="MultiClassProblem"/> for which class members can be either private or public.
    /// </summary>
    public class PrivateVisProblem : MultiClassProblem
    {
        /// <summary>
        /// Whether or not the errors have been checked.
        /// </summary>
        private bool _errorsChecked;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrivateVisProblem"/> class.
        /// </summary>
        /// <param name="structure">The StructureController to get user input.</param>
        /// <param name="text">The TextAsset to use for generation.</param>
        public PrivateVisProblem(StructureController structure, TextAsset text)
            : base(structure, text)
        {
            // Visibility is part of what is being tested, so it is chosen here rather than by the
            // student.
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
        /// <param name="problemClassName">The name of the class.</param>
        /// <returns>A new Dictionary.</returns>
        protected override Dictionary<string, ReachableMember> MakeReachableMembers(List<InputClassMember> members, string problemClassName)
        {
            Dictionary<string, Visibility> visibilities = new Dictionary<string, Visibility>();

            foreach (InputClassMember member in members)
            {
                // Each member is independently private or public with even odds, so a class may
                // come out all private or all public.
                if (RandomNumberGenerator.Next(2) == 0)
                {
                    visibilities[member.Name] = Visibility.Private;
                }
                else
                {
                    visibilities[member.Name] = Visibility.Public;
                    // A public member gets its alternate description so that the problem text
                    // signals the public choice; the private branch keeps the original
                    // description.
                    member.Description = member.AlternateDescription;
                }
            }

            // Keys come from member names, so two members with the same name would make
            // ToDictionary throw; the visibility lookup always hits because the loop above filled
            // every name.
            return members.ToDictionary(member => member.Name, member => new ReachableMember(member.Name, problemClassName, visibilities[member.Name]));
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
                // Resetting the flag makes the critical feedback report that visibilities could
                // not be checked, rather than reusing a result from an earlier evaluation.
                this._errorsChecked = false;
                return false;
            }

            this._errorsChecked = true;
            // A fresh list replaces, rather than appends to, the previous evaluation's entries.
            this._incorrectVisList = new List<string>();

            foreach (TargetClass targetClass in this.TargetClasses)
            {
                // Only the first best match is compared; this relies on basic rules having passed,
                // which is taken to mean a match exists.
                Structures.Class userClass = targetClass.BestMatches[0];

                foreach (string memberName in targetClass.ReachableMembers.Keys)
                {
                    // Indexing the user's members by target names assumes the matched class has
                    // every target member; a missing one would throw KeyNotFoundException.
                    Visibility userVisibility = userClass.Model.ReachableMembers[memberName].Visibility;
                    Visibility correctVisibility = targetClass.ReachableMembers[memberName].Visibility;

                    if (userVisibility != correctVisibility)
                    {
                        this._incorrectVisList.Add($"{memberName.Italicised()} in your class {userClass.Model.Name.Italicised()} should be " + correctVisibility.ToString().ToLower());
                    }
                }
            }

            // The count of wrong visibilities is the score's special requirement, so zero means
            // all were correct.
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

            // An empty list alone is not enough, since it is also empty when evaluation stopped
            // early on failed basic rules.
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

            // Three outcomes: checked and correct gives no section, not checked gives a notice,
            // and mismatches give the list.
            if (this._incorrectVisList.Count == 0)
            {
                if (this._errorsChecked)
                {
                    return feedback;
                }
                else
                {
                    Problem.FormatFeedbackSection(feedback, "Visibilities", "Visibilities could not be checked because of issues with the class structure. Once they are fixed, your use of visibilities can be checked.", null);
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
