using Shared;
using ClassStructureDiagrams.Structures;
using ClassStructureDiagrams.Structures.DataModel;
using ClassStructureDiagrams.Problems.DataModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace ClassStructureDiagrams.Problems
{
    public abstract class Problem
    {
        public enum ProblemType
        {
            Inheritance,
            NonInheritance
        };

        /// <summary>
        /// Object that is used to obtain level-specific intricacies
        /// </summary>
        private StructureController _structure;

        /// <summary>
        /// Input file that holds the defintion of this problem
        /// </summary>
        private TextAsset _problemFile;

        /// <summary>
        /// Containers of the expected structure that still have to be laid out when it is shown
        /// </summary>
        private List<ClassContainer> _containersToRelocate;

        /// <summary>
        /// Random number generator used to pick classes for a problem
        /// </summary>
        protected System.Random RandomNumberGenerator = new System.Random();

        private readonly List<TargetClass> _unmatchedClasses = new List<TargetClass>();
        private readonly List<TargetClass> _multipleMatches = new List<TargetClass>();
        private readonly List<TargetClass> _excessMembers = new List<TargetClass>();
        private readonly List<TargetClass> _inheritanceTooLow = new List<TargetClass>();
        private readonly List<TargetClass> _inheritanceTooHigh = new List<TargetClass>();

        /// <summary>
        /// Generates the problem definition
        /// </summary>
        public abstract void GenerateProblem();

        protected Problem(StructureController structure, TextAsset problemFile)
        {
            _structure = structure;
            _problemFile = problemFile;
            // The attempt id joins a new GUID with the current tick count, so each constructed
            // problem gets its own id for tracking answers.
            AttemptId = $"{Guid.NewGuid()}-{DateTime.Now.Ticks}";
            // The problem file is read here, in the base constructor, so the JSON values are in
            // place before any derived constructor body runs and before GenerateProblem is called.
            ReadProblemFromJson(_problemFile.text);
        }

        #region Properties
        /// <summary>
        /// The learning objective for this problem
        /// </summary>
        public string LearningObjective { get; set; }

        /// <summary>
        /// Additional text provided by a problem-definition file
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        /// Question description providing context to problem
        /// </summary>
        public string Question { get; set; }

        /// <summary>
        /// The maximium number of classes that the student should generate a structure for
        /// </summary>
        public int ClassLimit { get; set; }

        /// <summary>
        /// Definition of proper visibility settings that should be used (optional gradable thing)
        /// </summary>
        public List<Visibility> Visibilities { get; set; }

        /// <summary>
        /// Top level classes that should be included in the final solution
        /// </summary>
        public List<InputClass> TopLevelClasses { get; set; }

        public virtual void ClearErrors()
        {
            _unmatchedClasses.Clear();
            _multipleMatches.Clear();
            _excessMembers.Clear();
            _inheritanceTooLow.Clear();
            _inheritanceTooHigh.Clear();
            IsCorrect = false;
        }

        /// <summary>
        /// Attempt id, used for tracking answers.
        /// </summary>
        public string AttemptId { get; set; }

        /// <summary>
        /// Indicates if problem was done correctly
        /// </summary>
        public bool IsCorrect { get; protected set; }

        /// <summary>
        /// Inheritance or Non-inheritance problem
        /// </summary>
        public ProblemType TypeOfProblem { get; protected set; }

        /// <summary>
        /// Class model that represents the problem to be solved
        /// </summary>
        public ClassModel ProblemClassModel { get; set; }

        /// <summary>
        /// Set of target classes that are to be represented
        /// </summary>
        public List<TargetClass> TargetClasses { get; set; }

        /// <summary>
        /// Generated problem text
        /// </summary>
        public string ProblemText { get; set; }

        /// <summary>
        /// Gets or Sets the Model Solution and assigns a game object name
        /// </summary>
        private GameObject _expectedStructure;
        public GameObject ExpectedStructure
        {
            get { return _expectedStructure; }
            set
            {
                // The previous model solution is destroyed before it is replaced, so that only one
                // expected structure is left after a re-evaluation.
                if (_expectedStructure != null)
                {
                    UnityEngine.Object.Destroy(_expectedStructure);
                }
                _expectedStructure = value;
                // Every assigned structure is renamed, whatever name it had before.
                _expectedStructure.name = "ExpectedStructure";
            }
        }

        /// <summary>
        /// The feedback generated for a student's evaluation
        /// </summary>
        public string Feedback { get; set; }

        /// <summary>
        /// The pseudocode representation of a student class answer
        /// </summary>
        public string UserPseudocode { get; set; }

        /// <summary>
        /// The pseudocode representation of a problem class solution
        /// </summary>
        public string ExpectedPseudocode { get; set; }

        public ProblemScore Score { get; set; }
        #endregion

        private void ReadProblemFromJson(string json)
        {
            // This fills the public settable properties of this instance from the JSON, such as
            // LearningObjective, Context, Question, ClassLimit, Visibilities and TopLevelClasses.
            // Properties missing from the file keep their current values.
            JsonConvert.PopulateObject(json, this);
        }

        /// <summary>
        /// Helper method to create a problem solution
        /// </summary>
        /// <param name="problemClassModel">Expected problem solution</param>
        /// <param name="targetClasses">Problem definition details</param>
        /// <param name="problemText">Generated problem statement</param>
        /// <param name="typeOfProblem">Inheritance or non-inheritance problem</param>
        protected void SetProblemProperties(ClassModel problemClassModel, List<TargetClass> targetClasses,
            string problemText, ProblemType typeOfProblem)
        {
            ProblemClassModel = problemClassModel;
            TargetClasses = targetClasses;
            ProblemText = $"{ExtensionMethods.Bolded("Learning Objective")}: {LearningObjective}\n\n{problemText}";
            TypeOfProblem = typeOfProblem;
        }

        /// <summary>
        /// Converts a structure problem definition into a class structure model (member.Name, memberType, visibility, false)
        /// </summary>
        protected List<ClassMemberModel> ConvertToClassMemberModel(List<InputClassMember> members,
            MemberType memberType, Visibility visibility)
        {
            List<ClassMemberModel> modelMembers = new List<ClassMemberModel>(members.Count);
            modelMembers.AddRange(members.Select(member =>
                new ClassMemberModel(member.Name, memberType, visibility, false)));

            return modelMembers;
        }

        /// <summary>
        /// Pick a random set of classes to be used by the problem
        /// </summary>
        /// <param name="inputClasses"></param>
        /// <param name="numRandomClasses"></param>
        /// <returns></returns>
        protected InputClass[] PickRandomClasses(List<InputClass> inputClasses, int numRandomClasses)
        {
            // An empty array is returned when zero or fewer classes are asked for, or when more
            // are asked for than exist. Callers must handle an empty result.
            if (numRandomClasses < 1 || inputClasses.Count < numRandomClasses)
            {
                return new InputClass[0]; //make empty
            }

            // Indices are drawn until an unseen one appears, so no class is picked twice. Because
            // numRandomClasses is at most inputClasses.Count, an unused index always remains.
            HashSet<int> numbersSeen = new HashSet<int>();
            InputClass[] classesPicked = new InputClass[numRandomClasses];
            for (int index = 0; index < numRandomClasses; index++)
            {
                int indexSelector;
                while (true)
                {
                    indexSelector = RandomNumberGenerator.Next(0, inputClasses.Count);
                    if (!numbersSeen.Contains(indexSelector))
                    {
                        numbersSeen.Add(indexSelector);
                        classesPicked[index] = inputClasses[indexSelector];
                        break;
                    }
                }
            }

            return classesPicked;
        }

        /// <summary>
        /// Evaluates a set of user classes for matches to model solution
        /// </summary>
        /// <param name="userClasses">User's structure</param>
        public void Evaluate(List<Class> userClasses)
        {
            bool basicMatch = true;
            foreach (var userClass in userClasses)
            {
                // Reachable members must be computed before matching, because
                // ClassPossibleAndExactMatch and ExactMatchExists read Model.ReachableMembers.
                userClass.ComputeReachableMembers();
            }

            foreach (var targetClass in TargetClasses)
            {
                // Pseudocode-only targets are not graded, but they still count in NumTargetClasses
                // and still appear in the expected structure and pseudocode.
                if (targetClass.PseudocodeOnly) continue;
                basicMatch &= CheckClass(targetClass, userClasses);
            }

            // The error lists are read after all targets are checked. ClearErrors must be called
            // between evaluations, or the counts and feedback will mix in results from earlier
            // attempts.
            Score = new ProblemScore
            {
                NumTargetClasses = TargetClasses.Count,
                NumUserClasses = userClasses.Count,
                Unmatched = _unmatchedClasses.Count,
                MultipleMatches = _multipleMatches.Count,
                ExcessMembers = _excessMembers.Count,
                ExcessMemButNotLow =
                    _excessMembers.Except(_inheritanceTooLow).Count(),
                LowInheritance = _inheritanceTooLow.Count,
                HighInheritance = _inheritanceTooHigh.Count
            };

            // Problem rules run after the score is built, so an override can use the basic result
            // but cannot change the counts.
            IsCorrect = EvaluateProblemRules(userClasses, basicMatch);
            Feedback = GenerateFeedback();
            ComputeUserStructurePseudocode(userClasses);
            ComputeExpectedStructureAndPseudocode();
        }

        protected virtual bool EvaluateProblemRules(List<Class> userClasses, bool basicRulesMet)
        {
            return basicRulesMet; // by default, only basic rules exist
        }

        /// <summary>
        /// Attempt to match a user class to a target class
        /// </summary>
        /// <param name="targetClass">Class and its details that we wish to match</param>
        /// <param name="userClasses">Classes extracted from user classes</param>
        public bool CheckClass(TargetClass targetClass, List<Class> userClasses)
        {
            // The inheritance level is checked even when the match fails, so a single best match
            // that carries excess members still records too-low or too-high inheritance.
            if (ClassPossibleAndExactMatch(targetClass, userClasses))
            {
                //Inheritance
                return CheckInheritanceLevel(targetClass);
            }
            else
            {
                CheckInheritanceLevel(targetClass);
                return false;
            }
        }

        private bool ClassPossibleAndExactMatch(TargetClass targetClass, List<Class> userClasses)
        {
            // BestMatches is reset first, so a target that ends up unmatched never keeps matches
            // from an earlier evaluation.
            targetClass.BestMatches = null;
            var requiredMembers = targetClass.ReachableMembers;
            var matchingClasses = new List<Class>();

            //Gets the count of how many members they need
            int requiredCount = requiredMembers.Count;

            // Box this out to help us get the best classes
            int lowestUnmatchedCount = requiredCount;

            // The user classes with the fewest missing required members are kept, and ties are
            // collected. For example, if the target needs {a, b, c}, a class with {a, b} misses 1
            // and replaces any class that misses 2 or 3.
            foreach (var userClass in userClasses)
            {
                var userClassMemberNames = userClass.Model.ReachableMembers;

                //Check which of the children members needed are missing from the parent
                var unmatchedMembers = requiredMembers.Keys.Where(memberName => !userClassMemberNames.ContainsKey(memberName))
                    .ToList();

                //If that's less than the current then override all, if it's the same then it's an equal match
                if (unmatchedMembers.Count < lowestUnmatchedCount)
                {
                    matchingClasses.Clear();
                    matchingClasses.Add(userClass);
                    lowestUnmatchedCount = unmatchedMembers.Count;
                }
                else if (unmatchedMembers.Count == lowestUnmatchedCount)
                {
                    matchingClasses.Add(userClass);
                }
            }

            return ExactMatchExists(targetClass, matchingClasses, lowestUnmatchedCount, requiredCount);
        }

        private bool ExactMatchExists(TargetClass targetClass, List<Class> matchingClasses, int unmatchedMembersCount, int matchesRequired)
        {
            // The search starts at requiredCount, so a class that misses every member still ties
            // and gets collected. Only a count of zero missing members is a real candidate here.
            // When no user classes exist, the list is empty.
            if (unmatchedMembersCount > 0 || matchingClasses.Count == 0)
            {
                // If we don't get any matches then Neither contains the other; no class contains all the details required for this class (unmatched class) (Test Exists)
                _unmatchedClasses.Add(targetClass);
                return false;
            }

            //Now we have matching classes, the best version is an exact match or one with the least missing details (or something goes TERRIBLY wrong)
            //Only get the matching classes that have this number of matches
            List<Class> exactMatches = matchingClasses.Where(c => c.Model.ReachableMembers.Count == matchesRequired)
                .ToList();

            if (exactMatches.Count == 1)
            {
                // If one exact match, result is great (Exact Match)
                targetClass.BestMatches = exactMatches;
                return true;
            }

            // Two or more classes with exactly the required set are reported as duplication. They
            // are still stored as BestMatches so the feedback can list them.
            if (exactMatches.Count > 1)
            {
                // We have ambiguity, tell them there is duplication and that they have an issue (Ambiguity (Duplication))
                _multipleMatches.Add(targetClass);
                targetClass.BestMatches = exactMatches;
                return false;
            }

            // Step two, they have unmatched details, but if they have more details than the check above, then we want
            // to note that there could be a shortcut to write this logic or better inheritance to write this solution (Too little information provided)
            _excessMembers.Add(targetClass);

            //Find the classes that have the smallest number of matches
            int fewestUnusedMembers = matchingClasses[0].Model.ReachableMembers.Count - matchesRequired;
            var fewestUsedMemberClasses = new List<Class>();
            fewestUsedMemberClasses.Add(matchingClasses[0]);
            for (int i = 1; i < matchingClasses.Count; i++)
            {
                Class matchingClass = matchingClasses[i];
                int modelUnusedMembersCount = matchingClass.Model.ReachableMembers.Count - matchesRequired;
                if (modelUnusedMembersCount < fewestUnusedMembers)
                {
                    fewestUsedMemberClasses.Clear();
                    fewestUsedMemberClasses.Add(matchingClass);
                    fewestUnusedMembers = modelUnusedMembersCount;
                }
                else if (modelUnusedMembersCount == fewestUnusedMembers)
                {
                    fewestUsedMemberClasses.Add(matchingClass);
                }
            }

            targetClass.BestMatches = fewestUsedMemberClasses;
            // A tie on the fewest extras is also reported as duplication. The method only returns
            // true for a unique candidate, and that candidate is still in the excess list.
            if (fewestUsedMemberClasses.Count != 1) // If only one match, it's not ambiguous.
            {
                _multipleMatches.Add(targetClass);
            }

            return fewestUsedMemberClasses.Count == 1;
        }

        /// <summary>
        /// Checks if the class is at the right level of inheritance
        /// </summary>
        /// <param name="targetClass">Desired level of inheritance</param>
        /// <returns></returns>
        private bool CheckInheritanceLevel(TargetClass targetClass)
        {
            List<Class> matchingClasses = targetClass.BestMatches;

            // No level error is recorded without a single best match. Missing or duplicate matches
            // are reported by ExactMatchExists instead.
            if (matchingClasses == null || matchingClasses.Count != 1)
            {
                // If ambiguous or empty matches, they inherited too little or too much to create their own match.
                // We can test if it works but they did not accomplish the task in the right structure.
                return false;
            }

            int expectedInheritanceLevel = targetClass.ExpectedLevel;
            int inheritanceLevel = matchingClasses[0].Model.InheritanceLevel;
            // InheritanceLevel of the user class is compared with ExpectedLevel from the model
            // solution. Lower means the user class holds members it should have inherited.
            if (inheritanceLevel < expectedInheritanceLevel)
            {
                // If they have too little inheritance to get an exact match, then notify that they have too little inheritance
                _inheritanceTooLow.Add(targetClass);
                return false;
            }

            if (inheritanceLevel > expectedInheritanceLevel)
            {
                // If they have too much inheritance to get an exact match, then notify that they have too much inheritance
                _inheritanceTooHigh.Add(targetClass);
                return false;
            }

            // Even at the right level, this returns false while any excess-member entry has been
            // recorded so far in this evaluation.
            return _excessMembers.Count == 0;
        }

        private string GenerateFeedback()
        {
            StringBuilder sb = new StringBuilder();
            var positiveCriteria = PositiveFeedback();
            if (positiveCriteria.Length > 0)
            {
                sb.Append("<size=30><b>Positives</b></size>\n");
                sb.Append(positiveCriteria);
            }

            var negativeCriteria = CriticalFeedback();
            if (negativeCriteria.Length > 0)
            {
                sb.Append("<size=30><b>Issues</b></size>\n");
                sb.Append(negativeCriteria);
            }

            return $"{ExtensionMethods.Bolded("Learning Objective")}: {LearningObjective}\n\n" +
                $"{sb}" +
                $"<i>{(IsCorrect ? "Y" : "You can try to fix issues in this problem by pressing retry, or y")}ou can practice with another randomly generated exercise by selecting it from the exercise menu.</i>";
        }

        protected static StringBuilder FormatFeedbackSection(
            StringBuilder sb,
            string criteriaTitle,
            string criteriaDescription,
            IEnumerable<string> feedback)
        {
            if (!string.IsNullOrEmpty(criteriaTitle))
            {
                // A null or empty title or description is skipped, so PositiveFeedback can call
                // this with just the list of items.
                sb.Append("<size=25>").Append(criteriaTitle.Bolded()).Append("</size>\n");
            }
            if (!string.IsNullOrEmpty(criteriaDescription))
            {
                sb.Append(criteriaDescription).Append("\n");
            }

            if (feedback != null)
            {
                foreach (string feedbackItem in feedback)
                {
                    sb.Append(" - ").Append(feedbackItem).Append("\n");
                }
            }
            // A trailing blank line separates consecutive sections.
            return sb.Append("\n");
        }

        protected static string MakeCommaSeparatedClassList(List<Class> classes)
        {
            // Returns an empty string for an empty list, so the feedback shows "{}" rather than
            // failing on classes[0].
            if (classes.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(classes[0].Model.Name.Italicised());
            for (int index = 1; index < classes.Count; index++)
            {
                sb.Append(", ").Append(classes[index].Model.Name.Italicised());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Provides positive feedback to the student for their attempt
        /// </summary>
        protected StringBuilder PositiveFeedback()
        {
            StringBuilder sb = new StringBuilder();
            var positives = new List<string>();
            if (_unmatchedClasses.Count == 0)
            {
                positives.Add("Your class structure can be used to represent the problem description in code!");
                // The inheritance praise is only given for inheritance problems with no errors of
                // any kind, and only once every graded target has been matched.
                if (_multipleMatches.Count == 0 && _excessMembers.Count == 0 && _inheritanceTooLow.Count == 0 &&
                    _inheritanceTooHigh.Count == 0 && TypeOfProblem == ProblemType.Inheritance)
                {
                    positives.Add("You used inheritance well!");
                }
            }
            else if (_unmatchedClasses.Count <
                TargetClasses.Count(t => !t.PseudocodeOnly))
            {
                positives.Add("Your class structure partially represents the problem description");
            }

            positives.AddRange(ProblemSpecificPositiveFeedback());
            if (positives.Count > 0)
            {
                FormatFeedbackSection(sb, null, null, positives);
            }
            return sb;
        }

        /// <summary>
        /// Evaluates the class model for any problem-type specific positive feedback
        /// </summary>
        protected virtual List<string> ProblemSpecificPositiveFeedback()
        {
            return new List<string>(0);
        }

        /// <summary>
        /// Provides specific negative feedback to the student for their attempt
        /// </summary>
        private StringBuilder CriticalFeedback()
        {
            StringBuilder sb = new StringBuilder();

            if (_unmatchedClasses.Count > 0)
            {
                FormatFeedbackSection(sb, "Missing Details",
                    "The classes you made do not match the problem description. Specifically, no class in your solution has " +
                    "the combination of methods and fields required to represent the following classes in the model solution:",
                    _unmatchedClasses.Select(match => match.Name.Italicised()));
            }

            if (_multipleMatches.Count > 0)
            {
                List<string> details = new List<string>();
                foreach (var ambiguousMatch in _multipleMatches)
                {
                    details.Add($"{{{MakeCommaSeparatedClassList(ambiguousMatch.BestMatches)}}} all matched {ambiguousMatch.Name.Italicised()} in the model solution");
                }
                FormatFeedbackSection(sb, "Duplication",
                    "Some classes in your solution fullfil the same requirements as each other, indicating that you have code duplication. "
                    + "Specifically, your classes... ",
                    details);
            }

            // Too-low inheritance and excess members are both shown as "Excess Class Members". The
            // union keeps a target that appears in both lists to a single line.
            var excessClasses = _inheritanceTooLow.Union(_excessMembers).ToList();
            if (excessClasses.Count > 0)
            {
                List<string> details = new List<string>();
                foreach (var esc in excessClasses)
                {
                    details.Add($"{{{MakeCommaSeparatedClassList(esc.BestMatches)}}} could be {esc.Name.Italicised()} in the model solution");
                }
                FormatFeedbackSection(sb, "Excess Class Members",
                    "Some classes in your solution had more methods and fields than they needed. This may mean that inheritance wasn't used as well as it could have been, " +
                    "or that the class has unused methods and fields. Better alternatives for your class(es)...",
                    details);
            }

            if (_inheritanceTooHigh.Count > 0)
            {
                List<string> details = new List<string>();
                foreach (var high in _inheritanceTooHigh)
                {
                    details.Add($"{{{MakeCommaSeparatedClassList(high.BestMatches)}}} could be {high.Name.Italicised()} in the model solution");
                }
                FormatFeedbackSection(sb, "Excessive Inheritance",
                    "Some classes in your solution seem to have used inheritance more than necessary. Better alternatives for your class(es)...",
                    details);
            }
            // Problem-specific issues are appended after the common sections, even when they are
            // empty.
            return sb.Append(ProblemSpecificCriticalFeedback());
        }

        /// <summary>
        /// Evaluates the class model for a problem-type that indicates any issues with the user's solution.
        /// </summary>
        protected virtual StringBuilder ProblemSpecificCriticalFeedback()
        {
            return new StringBuilder(string.Empty);
        }

        /// <summary>
        /// Compute the pseudocode of the user's attempt
        /// </summary>
        private void ComputeUserStructurePseudocode(List<Class> userClasses)
        {
            var matchedClassByName = new Dictionary<string, Class>();
            var queue = new Queue<Class>(userClasses);
            var sb = new StringBuilder();

            // Classes are written parent first. A class whose parent has not been emitted yet goes
            // back to the end of the queue until its parent has been emitted. Two user classes
            // with the same name make Add throw.
            while (queue.Count > 0)
            {
                var userClass = queue.Dequeue();

                if (userClass.Parent == null || matchedClassByName.ContainsKey(userClass.Parent.Model.Name))
                {
                    matchedClassByName.Add(userClass.Model.Name, userClass);
                    PseudocodeFromClass(sb, userClass);
                }
                else
                {
                    queue.Enqueue(userClass);
                }
            }

            UserPseudocode = sb.ToString();
        }

        /// <summary>
        /// Show the expected output by instantiating the classes represented by the expected structure
        /// </summary>
        public void ShowExpectedStructure()
        {
            _structure.HideUserStructure();
            ExpectedStructure.SetActive(true);
            // Layout happens only on the first show after an evaluation, because the list is
            // cleared at the end of this method.
            if (_containersToRelocate == null) return;

            // Containers are placed side by side and centred on x = 0. For example, widths 2 and 4
            // give a total of 6 and a start at -3, so the centres fall at -2 and 1.
            float sumWidth = _containersToRelocate.Sum(classContainer => classContainer.GetComponent<BoxCollider2D>().bounds.size.x);
            float xLeftOfLastItemTotal = -1 * (sumWidth / 2);
            foreach (var container in _containersToRelocate)
            {
                var containerCollider = container.GetComponent<BoxCollider2D>();
                var transform = container.GetComponent<RectTransform>();
                var size = containerCollider.bounds.size;
                // The collider's y offset is negated so that the collider, not the transform, is
                // vertically centred.
                transform.position = new Vector3(xLeftOfLastItemTotal + (size.x / 2), -1.0f * containerCollider.offset.y, transform.position.z);
                xLeftOfLastItemTotal += size.x;
            }

            // The list is cleared so that showing the structure again does not shift containers
            // that are already placed.
            _containersToRelocate = null;
        }

        /// <summary>
        /// Builds the game object representation of the expected solution from the target classes
        /// and extracts the pseudocode definition of the solution
        /// </summary>
        private void ComputeExpectedStructureAndPseudocode()
        {
            // Assigning through the property destroys any previous expected structure before the new
            // one replaces it.
            ExpectedStructure = new GameObject();
            _containersToRelocate = new List<ClassContainer>();
            var structuresByName = new Dictionary<string, Class>();
            var queue = new Queue<TargetClass>(TargetClasses);
            var sb = new StringBuilder();
            while (queue.Count > 0)
            {
                var target = queue.Dequeue();

                // Targets without a parent become new containers, while children are attached
                // under the class already built for their parent. A target whose parent is not
                // built yet is queued again.
                if (target.ParentName == null)
                {
                    Class root = RootFromTargetClass(target);
                    // Both the structure and the pseudocode are built in parent-before-child
                    // order. This order matters because CreateChild needs the parent class to
                    // exist.
                    structuresByName[target.Name] = root;
                    PseudocodeFromClass(sb, root);
                }
                else
                {
                    if (structuresByName.ContainsKey(target.ParentName))
                    {
                        var parent = structuresByName[target.ParentName];
                        var child = ChildFromTargetClass(target, parent);
                        structuresByName[target.Name] = child;
                        PseudocodeFromClass(sb, child);
                    }
                    else
                    {
                        queue.Enqueue(target);
                    }
                }
            }
            ExpectedPseudocode = sb.ToString();
            // The model solution stays hidden until ShowExpectedStructure activates it.
            ExpectedStructure.SetActive(false);
        }

        private Class RootFromTargetClass(TargetClass target)
        {
            var containerObject = UnityEngine.Object.Instantiate(_structure.ClassContainerPrefab, ExpectedStructure.transform);
            var container = containerObject.GetComponent<ClassContainer>();
            container.SetupContainer(_structure, containerObject.transform.position, false);
            _containersToRelocate.Add(container);

            // The root class of each new container is reused for the target rather than creating
            // another class.
            var rootClass = SetupClassFromTargetClass(container.RootClass, target);
            containerObject.SetActive(true);
            return rootClass;
        }

        private Class ChildFromTargetClass(TargetClass target, Class parent)
        {
            var child = parent.CreateChild(false);
            return SetupClassFromTargetClass(child, target);
        }

        /// <summary>
        /// Creates a class model for a target class definition
        /// </summary>
        private Class SetupClassFromTargetClass(Class classToSetup, TargetClass target)
        {
            classToSetup.Model = ClassModelFromTargetClass(target);
            classToSetup.SetNewName(target.Name);
            classToSetup.GetComponent<SpriteRenderer>().color = ColorScheme.Correct;
            return classToSetup;
        }

        /// <summary>
        /// Creates a class model representing target class's definition
        /// </summary>
        private ClassModel ClassModelFromTargetClass(TargetClass target)
        {
            // A fresh model from the structure controller lists every possible member. Only
            // members that this target declares itself (ClassName equals the target name) are
            // selected, so inherited members appear only on the ancestor that declares them.
            var model = _structure.GetClassModel();
            foreach (var member in model.Fields.Union(model.Methods))
            {
                if (target.ReachableMembers.ContainsKey(member.Name)
                    && target.ReachableMembers[member.Name].ClassName == target.Name)
                {
                    member.IsSelected = true;
                    // Visibility comes from the target's definition of the member, not from the
                    // controller's default.
                    member.MemberVisibility = target.ReachableMembers[member.Name].Visibility;
                }
            }
            return model;
        }

        /// <summary>
        /// converts a class model into a human readable definition
        /// </summary>
        public static StringBuilder PseudocodeFromClass(StringBuilder sb, Class theClass)
        {
            ClassModel userClass = theClass.Model;
            var parent = theClass.Parent?.Model;
            // The header names the parent only when the class has one, for example "class B
            // extends A {".
            sb.Append($"class <b>{userClass.Name}</b>{(parent == null ? string.Empty : $" extends <b>{parent.Name}</b>")} {{ \n\n");
            int selectedMembers = 0;
            foreach (ClassMemberModel field in userClass.Fields)
            {
                if (field.IsSelected)
                {
                    sb.AppendLine($"\t {field.MemberVisibility.ToString().ToLower()} field: <b>{field.Name}</b>;");
                    selectedMembers++;
                }
            }

            // A blank line follows the field block only when at least one field was written. The
            // same rule applies to the method block below.
            if (selectedMembers > 0)
            {
                sb.Append("\n");
            }

            selectedMembers = 0;
            foreach (ClassMemberModel method in userClass.Methods)
            {
                if (method.IsSelected)
                {
                    sb.AppendLine($"\t {method.MemberVisibility.ToString().ToLower()}: <b>{method.Name}</b> {{...}}");
                    selectedMembers++;
                }
            }

            if (selectedMembers > 0)
            {
                sb.Append("\n");
            }

            sb.Append("}");
            sb.Append("\n\n");

            return sb;
        }

        /// <summary>
        /// The default lets the game continue. Subclasses may override this to block progress.
        /// </summary>
        public virtual bool Continue() { return true; }
    }
}
