using System.Collections.Generic;

namespace VALRELIO.Workflow.Process
{
    /// <summary>
    /// A process definition: its units, each with the subscribers it listens with.
    /// </summary>
    public class Process
    {
        private readonly List<Unit> _units = new List<Unit>();

        public string Code { get; set; }
        public int Version { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public string ModuleFCode { get; set; }
        public string ModuleFName { get; set; }

        public List<Unit> Units
        {
            get { return _units; }
        }

        /// <summary>
        /// Runs once the whole definition is mapped: links each subscriber to its unit.
        /// </summary>
        public void Init()
        {
            foreach (Unit unit in _units)
            {
                foreach (WorkflowSubscriber subscriber in unit.Subscribers) subscriber.UnitCode = unit.Code;
            }
        }
    }
}
