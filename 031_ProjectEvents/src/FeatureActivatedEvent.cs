/*
 * Publishes a FeatureActivatedInfo whose Features string list starts empty rather than null.
 */
using System.Collections.Generic;
using Prism.Events;

namespace Project.Events
{
    public class FeatureActivatedEvent :EventBase<FeatureActivatedInfo>
    {
    }

    public class FeatureActivatedInfo
    {
        public List<string> Features { get; set; } = new List<string>();
    }
}
