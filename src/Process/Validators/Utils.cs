using System.Collections.Generic;

namespace VALRELIO.Workflow.Process.Validators
{
    public static class Utils
    {
        /// <summary>
        /// The process needs a name and at least one unit; every unit a code of its own; every
        /// subscriber an event.
        /// </summary>
        public static ValidationResult Validate(Process process)
        {
            ValidationResult result = new ValidationResult();
            if (string.IsNullOrEmpty(process.Name)) result.Add("The process has no name.");
            if (process.Units.Count == 0) result.Add("The process has no unit.");

            HashSet<string> codes = new HashSet<string>();
            foreach (Unit unit in process.Units)
            {
                if (string.IsNullOrEmpty(unit.Code)) result.Add("A unit has no code.");
                else if (!codes.Add(unit.Code)) result.Add(string.Format("Unit {0} is defined twice.", unit.Code));

                foreach (WorkflowSubscriber subscriber in unit.Subscribers)
                {
                    if (string.IsNullOrEmpty(subscriber.Event)) result.Add(string.Format("A subscriber of unit {0} has no event.", unit.Code));
                }
            }
            return result;
        }
    }
}
