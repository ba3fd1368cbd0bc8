using Shared.Attributes;
using Shared.Scenes;
using ClassStructureDiagrams.Problems.Levels;

namespace Shared.Activities
{
    /// <summary>
    /// There are multiple "activities" in the app. An activity can be Playing a level (ClassStructureEditor),
    /// taking a quiz, or reading background information.
    /// </summary>
    public enum Activity
    {
        /// <summary>
        /// By default, our activity is set to "NoActivity"
        /// </summary>
        NoActivity,

        #region classes

        /// <summary>
        /// Background on how to create classes
        /// </summary>
        [ActivityData("Background", Scene.LevelBackground, "Topics/Classes/ClassesBackground")]
        ClassesBackground,

        /// <summary>
        /// Basic class diagram problem
        /// </summary>
        [BitValue(0x1)]
        [ActivityData("Single Class", Scene.ClassStructureEditor, "Topics/Classes/ClassStructure/SingleClassProblem", typeof(SingleClassProblem))]
        ClassesSingle,

        /// <summary>
        /// Multi-class problem
        /// </summary>
        [BitValue(0x2)]
        [ActivityData("Multiple Classes", Scene.ClassStructureEditor, "Topics/Classes/ClassStructure/MultiClassProblem", typeof(MultiClassProblem))]
        ClassesMultiple,

        /// <summary>
        /// Multiple-choice quiz
        /// </summary>
        [BitValue(0x4)]
        [ActivityData("Classes Quiz", Scene.Quiz, "Topics/Classes/Quiz")]
        ClassesQuiz,

        #endregion

        #region inheritance

        /// <summary>
        /// Background on inheritance
        /// </summary>
        [ActivityData("Background", Scene.LevelBackground, "Topics/Inheritance/InheritanceBackground")]
        InheritanceBackground,

        /// <summary>
        /// Basic class diagram problem
        /// </summary>
        [BitValue(0x8)]
        [ActivityData("Simple Inheritance", Scene.ClassStructureEditor, "Topics/Inheritance/ClassStructure/SimpleInheritanceProblem", typeof(SimpleInheritanceProblem))]
        InheritanceSimple,

        /// <summary>
        /// Reuse has no summary. It takes bit 0x200, the next free bit after
        /// InformationHidingQuiz's 0x100. Its place in the list does not follow its bit order. The
        /// bit values are set explicitly, so each stays a distinct single bit wherever a member
        /// sits. The implicit integer values are not fixed: they follow declaration order. Adding
        /// Reuse here moved InheritanceAdvanced and every later member up by one. Any stored or
        /// compared integer form of an Activity changes when members are inserted or reordered,
        /// while the BitValue does not. Background and Test activities carry no BitValue, and
        /// NoActivity has neither attribute. Give any new activity that needs a bit a power of two
        /// not yet used. Reusing a bit would make two activities share it.
        /// </summary>
        [BitValue(0x200)]
        [ActivityData("Inheritance for Reuse", Scene.ClassStructureEditor, "Topics/Inheritance/ClassStructure/ReuseProblem", typeof(ReuseProblem))]
        Reuse,

        /// <summary>
        /// Advanced Inheritance Problem
        /// </summary>
        [BitValue(0x10)]
        [ActivityData("Furthering Inheritance", Scene.ClassStructureEditor, "Topics/Inheritance/ClassStructure/LargerInheritanceProblem", typeof(LargerInheritanceProblem))]
        InheritanceAdvanced,

        /// <summary>
        /// Multiple-choice quiz
        /// </summary>
        [BitValue(0x20)]
        [ActivityData("Inheritance Quiz", Scene.Quiz, "Topics/Inheritance/Quiz")]
        InheritanceQuiz,
        #endregion

        #region information hiding

        /// <summary>
        /// Background on information hiding
        /// </summary>
        [ActivityData("Background", Scene.LevelBackground, "Topics/InformationHiding/InfoHidingBackground")]
        InfoHidingBackground,

        /// <summary>
        /// Basic class diagram problem
        /// </summary>
        [BitValue(0x40)]
        [ActivityData("Private", Scene.ClassStructureEditor, "Topics/InformationHiding/ClassStructure/PrivateVisProblem", typeof(PrivateVisProblem))]
        InformationHidingSimple,

        /// <summary>
        /// Advanced Information Hiding Problem
        /// </summary>
        [BitValue(0x80)]
        [ActivityData("Protected and Private", Scene.ClassStructureEditor, "Topics/InformationHiding/ClassStructure/ProtectedVisProblem", typeof(ProtectedVisProblem))]
        InformationHidingAdvanced,

        /// <summary>
        /// Multiple-choice quiz
        /// </summary>
        [BitValue(0x100)]
        [ActivityData("Information Hiding Quiz", Scene.Quiz, "Topics/InformationHiding/Quiz")]
        InformationHidingQuiz,
        #endregion

        #region test

        /// <summary>
        /// Background for the test topic
        /// </summary>
        [ActivityData("Background", Scene.LevelBackground, "Topics/TestTopic/Background")]
        TestBackground,

        /// <summary>
        /// Multiple-choice quiz
        /// </summary>
        [ActivityData("Quiz", Scene.Quiz, "Topics/TestTopic/TestQuiz/TestQuiz")]
        TestQuiz


        #endregion
    }
}
