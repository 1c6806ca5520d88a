/*
 * Holds a unit's code and its subscriber list, which is created with the unit and cannot be
 * replaced, so callers add to it in place.
 */
using System.Collections.Generic;

namespace VALRELIO.Workflow.Process
{
    public class Unit
    {
        private readonly List<WorkflowSubscriber> _subscribers = new List<WorkflowSubscriber>();

        public string Code { get; set; }

        public List<WorkflowSubscriber> Subscribers
        {
            get { return _subscribers; }
        }
    }
}
