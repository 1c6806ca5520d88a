using System.Collections.Generic;

namespace VALRELIO.Workflow.Process
{
    /// <summary>
    /// A unit's subscription to an event, with the process version it belongs to.
    /// </summary>
    public class WorkflowSubscriber
    {
        public string Event { get; set; }
        public string Condition { get; set; }
        public string ProcessCode { get; set; }
        public int ProcessVersion { get; set; }
        public string UnitCode { get; set; }
        public string Script { get; set; }
        public string Trigger { get; set; }
        public string Org { get; set; }

        /// <summary>
        /// New subscribers for those of the process's units, stamped with the process's code and
        /// version. Unless all are asked for, those without a script are left out.
        /// </summary>
        public static List<WorkflowSubscriber> GetProcessSubscribers(Process process, bool all)
        {
            List<WorkflowSubscriber> result = new List<WorkflowSubscriber>();
            foreach (Unit unit in process.Units)
            {
                foreach (WorkflowSubscriber subscriber in unit.Subscribers)
                {
                    if (!all && string.IsNullOrEmpty(subscriber.Script)) continue;
                    result.Add(new WorkflowSubscriber()
                    {
                        Event = subscriber.Event,
                        Condition = subscriber.Condition,
                        ProcessCode = process.Code,
                        ProcessVersion = process.Version,
                        UnitCode = subscriber.UnitCode,
                        Script = subscriber.Script,
                        Trigger = subscriber.Trigger
                    });
                }
            }
            return result;
        }
    }
}
