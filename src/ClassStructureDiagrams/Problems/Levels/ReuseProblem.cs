namespace ClassStructureDiagrams.Problems.Levels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using ClassStructureDiagrams.Problems.DataModel;
    using ClassStructureDiagrams.Structures;
    using ClassStructureDiagrams.Structures.DataModel;
    using Shared;
    using UnityEngine;

    /// <summary>
    /// A problem with two parts: the first involves no inheritance and the second adds inheritance.
    /// </summary>
    public class ReuseProblem : Problem
    {
        /// <summary>
        /// List of multiple <see cref="TargetClass"/> objects developed from an inheritance structure.
        /// </summary>
        private List<TargetClass> InheritanceTargetClasses { get; set; }

        /// <summary>
        /// Number of methods and fields in a structure without inheritance.
        /// </summary>
        private int NumberOfMembersWithoutInheritance { get; set; }

        /// <summary>
        /// Number of methods and fields in a structure with inheritance.
        /// </summary>
        private int NumberOfMembersWithInheritance { get; set; }

        /// <summary>
        /// The <see cref="ClassModel"/> to use to generate user input.
        /// </summary>
        private ClassModel CleanClassModel { get; set; }

        /// <summary>
        /// If the structure was correct, before moving on to the inheritance portion.
        /// </summary>
        private bool NoninheritanceCorrect { get; set; }

        /// <summary>
        /// The body of the problem text, to be customized in <see cref="Continue"/>.
        /// </summary>
        private string ProblemTextBody { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReuseProblem"/> class.
        /// </summary>
        /// <param name="structure">The StructureController to get user input.</param>
        /// <param name="text">The TextAsset to use for generation.</param>
        public ReuseProblem(StructureController structure, TextAsset text)
            : base(structure, text)
        {
            // The problem starts in its first part, without inheritance; Continue switches it to
            // the inheritance part.
            this.TypeOfProblem = ProblemType.NonInheritance;
        }

        /// <summary>
        /// Generates the problem's required class structures.
        /// </summary>
        public override void GenerateProblem()
        {
            // Both target lists are rebuilt on every generation, so regenerating does not
            // accumulate classes.
            this.InheritanceTargetClasses = new List<TargetClass>();
            List<TargetClass> withoutInheritance = new List<TargetClass>();
            List<ClassMemberModel> fields = new List<ClassMemberModel>();
            List<ClassMemberModel> methods = new List<ClassMemberModel>();

            InputClass rootClass = this.TopLevelClasses[RandomNumberGenerator.Next(this.TopLevelClasses.Count)];
            // The shared pool of members on offer is marked protected, which matches the
            // visibility they have in the inheritance answer.
            fields.AddRange(ConvertToClassMemberModel(rootClass.Fields, MemberType.Field, Visibility.Protected));
            methods.AddRange(ConvertToClassMemberModel(rootClass.Methods, MemberType.Method, Visibility.Protected));

            List<InputClassMember> rootMembers = new List<InputClassMember>();
            rootMembers.AddRange(rootClass.Fields);
            rootMembers.AddRange(rootClass.Methods);
            Dictionary<string, ReachableMember> rootReachableAll = rootMembers.ToDictionary(member => member.Name, member => new ReachableMember(member.Name, rootClass.ClassName, Visibility.Protected));
            // The root class is a target only in the inheritance part; the part without
            // inheritance has children alone.
            this.InheritanceTargetClasses.Add(new TargetClass(rootClass.ClassName, rootReachableAll, 0, true));

            // Up to three children; each one contributes exactly one private method of its own.
            InputClass[] children = this.PickRandomClasses(rootClass.Subclasses, 3);
            Dictionary<string, string> descriptionDict = new Dictionary<string, string>();

            foreach (InputClass childClass in children)
            {
                // Throws if a child has no methods, since Next(0) returns 0 and indexes an empty
                // list.
                InputClassMember privateMethod = childClass.Methods[RandomNumberGenerator.Next(childClass.Methods.Count)];
                methods.Add(new ClassMemberModel(privateMethod.Name, MemberType.Method, Visibility.Private, false));
                descriptionDict[childClass.ClassName] = privateMethod.Description;

                // Without inheritance each child repeats every root member itself, so all of them
                // become private there.
                Dictionary<string, ReachableMember> childReachableNoInher = rootMembers.ToDictionary(member => member.Name, member => new ReachableMember(member.Name, childClass.ClassName, Visibility.Private));
                childReachableNoInher[privateMethod.Name] = new ReachableMember(privateMethod.Name, childClass.ClassName, Visibility.Private);
                // This copies the root's dictionary so that adding the child's own method leaves
                // the root's entries unchanged.
                Dictionary<string, ReachableMember> childReachableInher = rootReachableAll.ToDictionary(kvPair => kvPair.Key, kvPair => kvPair.Value);
                childReachableInher[privateMethod.Name] = new ReachableMember(privateMethod.Name, childClass.ClassName, Visibility.Private);

                withoutInheritance.Add(new TargetClass(childClass.ClassName, childReachableNoInher, 0, false));
                this.InheritanceTargetClasses.Add(new TargetClass(childClass.ClassName, childReachableInher, 1, false, rootClass.ClassName));
            }

            StringBuilder problemText = new StringBuilder(this.Context).Append("\n\n");

            problemText.Append(rootClass.Description);
            foreach (InputClassMember member in rootMembers)
            {
                problemText.Append(" ").Append(member.Description);
            }

            problemText.Append("\n\n");

            foreach (InputClass child in children)
            {
                problemText.Append(child.Description);
                // Only the chosen private method is described for each child, so the child's other
                // members never show in the text.
                problemText.Append(" ").Append(descriptionDict[child.ClassName]);
                problemText.Append("\n\n");
            }

            problemText.Append(this.Question);

            // The body is kept so that Continue can re-issue the same text with the inheritance
            // suffix.
            this.ProblemTextBody = problemText.ToString();

            this.CleanClassModel = new ClassModel(fields, methods, true);
            this.SetProblemProperties(this.CleanClassModel, withoutInheritance, this.ProblemTextBody + " without inheritance.".Bolded().Italicised(), ProblemType.NonInheritance);

            // Each child holds all root members plus its own method; for example, 4 root members
            // and 3 children give (4+1)*3 = 15.
            this.NumberOfMembersWithoutInheritance = (rootMembers.Count + 1) * children.Length;
            // The root holds the shared members once and each child adds one; with the same
            // numbers that is 4+3 = 7, a saving of 8.
            this.NumberOfMembersWithInheritance = rootMembers.Count + children.Length;
        }

        /// <summary>
        /// Evaluates the problem rules. The behaviour depends on the <see cref="Problem.ProblemType"/>.
        /// </summary>
        /// <param name="userClasses">Classes from the user's diagram.</param>
        /// <param name="basicRulesMet">If the basic rules checked in <see cref="Problem"/> base implementation have been met.</param>
        /// <returns>If the evaluation succeeded.</returns>
        protected override bool EvaluateProblemRules(List<Class> userClasses, bool basicRulesMet)
        {
            if (this.TypeOfProblem == ProblemType.NonInheritance)
            {
                // The special requirement records which part was scored: 1 for the first part, 2
                // if the first part was correct before inheritance, and 3 if it was not.
                this.Score.SpecialRequirement = 1;
                // This is only recorded in the first part, so the score in the second part
                // reflects how the first part went.
                this.NoninheritanceCorrect = basicRulesMet;
            }
            else
            {
                this.Score.SpecialRequirement = this.NoninheritanceCorrect ? 2 : 3;
            }

            return basicRulesMet;
        }

        /// <summary>
        /// If the user successfully completes the inheritance structure, or if the diagram is incorrect,
        /// asks the User to repeat the question, with inheritance.
        /// </summary>
        /// <returns>Whether continuing was successful.</returns>
        public override bool Continue()
        {
            // The second part is final, so continuing there completes the problem.
            if (this.TypeOfProblem == ProblemType.Inheritance)
            {
                return true;
            }

            // Clearing errors first keeps feedback from the first part out of the inheritance
            // attempt.
            this.ClearErrors();

            this.SetProblemProperties(this.CleanClassModel, this.InheritanceTargetClasses, this.ProblemTextBody + " with inheritance.".Bolded().Italicised(), ProblemType.Inheritance);

            // Returning false keeps the student on this problem for its inheritance part.
            return false;
        }

        /// <summary>
        /// If the user has been through both parts of the problem: generates feedback depending on user's inheritance usage.
        /// </summary>
        /// <returns>Postivie feedback for fixing both.</returns>
        protected override List<string> ProblemSpecificPositiveFeedback()
        {
            List<string> feedback = new List<string>();
            if (this.IsCorrect && this.TypeOfProblem == ProblemType.NonInheritance)
            {
                feedback.Add("You should move on to the inheritance part of this problem");
            }

            return feedback;
        }

        /// <summary>
        /// Generates feedback about the inheritance benefit.
        /// </summary>
        /// <returns>Critical feedback about inheritance technique.</returns>
        protected override StringBuilder ProblemSpecificCriticalFeedback()
        {
            StringBuilder feedback = new StringBuilder();
            if (!this.IsCorrect && this.TypeOfProblem == ProblemType.NonInheritance)
            {
                feedback.Append("You should fix issues with the structure before continuing".Bolded().Italicised() + ", but you can still continue to the inheritance part of the problem, if you wish to.\n\n");
            }

            if (this.TypeOfProblem == ProblemType.Inheritance)
            {
                feedback.Append("<b><size=30>Reuse Benefit" + "</size></b>\n");
                feedback.Append($"<b>Note:</b> Without inheritance, {this.NumberOfMembersWithoutInheritance} methods and fields are need in total. With inheritance, only {this.NumberOfMembersWithInheritance} are.");
                feedback.Append($" This means a total of {this.NumberOfMembersWithoutInheritance - this.NumberOfMembersWithInheritance} duplicated class members can be removed using the inheritance solution.\n\n");
            }

            return feedback;
        }
    }
}
