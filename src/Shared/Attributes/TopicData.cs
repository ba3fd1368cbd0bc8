/*
 * Attribute describing a topic by name and description along with its activities, read by
 * EnumUtil.GetTopicData; the params array accepts any number of activities, including none.
 */
using Shared.Activities;
using System;

namespace Shared.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class TopicData : Attribute
    {
        public string Name { get; }
        public string Description { get; }
        public Activity[] Activities { get; }

        public TopicData(string name, string description, params Activity[] activities)
        {
            Name = name;
            Description = description;
            Activities = activities;
        }
    }
}
