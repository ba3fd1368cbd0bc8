using Shared.Attributes;

namespace Shared.Activities
{
    /// <summary>
    /// A topic consists of multiple activities. For example, the
    /// "Classes" topic contains a background, 2 levels and 1 quiz.
    /// </summary>
    public enum Topic
    {
        /// <summary>
        /// Topic about classes
        /// </summary>
        [TopicData("Classes", "Understand how to design simple classes and why we use them",
            Activity.ClassesBackground,
            Activity.ClassesSingle,
            Activity.ClassesMultiple,
            Activity.ClassesQuiz)]
        Classes,

        /// <summary>
        /// Inheritance lists five activities, one more than the other topics. Reuse sits between
        /// InheritanceSimple and InheritanceAdvanced, as in the Activity enum, even though its bit
        /// is higher.
        /// </summary>
        [TopicData("Inheritance", "Understand how sharing information through inheritance can improve the design of classes",
            Activity.InheritanceBackground,
            Activity.InheritanceSimple,
            Activity.Reuse,
            Activity.InheritanceAdvanced,
            Activity.InheritanceQuiz)]
        Inheritance,

        /// <summary>
        /// Each activity appears in one topic only. TestBackground and TestQuiz belong to no topic
        /// here.
        /// </summary>
        [TopicData("Information Hiding", "Understand how hiding information with visibility modifiers can be used to improve the design of classes",
            Activity.InfoHidingBackground,
            Activity.InformationHidingSimple,
            Activity.InformationHidingAdvanced,
            Activity.InformationHidingQuiz)]
        InformationHiding
    }
}
