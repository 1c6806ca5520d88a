/*
 * Maps a workflow subscriber onto the columns of a subscriber row, so it can be written through
 * the generic attribute SQL or filled from a query. Each property reads or writes one F_ column.
 * Strings default to null, except Org, which defaults to "", and the version defaults to 0. The
 * default constructor draws a new ID from a sequence, for inserts; pass false when the ID will
 * come from a stored row.
 */
using VALRELIO.Workflow.Common;
using VALRELIO.Workflow.Process;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Workflow.ProcessRepositoryEngines.Actions
{
    public class SubscriberAttributeObject : AttributeObject
    {
        private void DoInit()
        {
            // Takes the next value of the named sequence as the F_ID string.
            ID = GSqlDataAccess.GetNextSequence("VALRELIO.Workflow.Processes.T_WF_SUBSCRIBER").ToString();
        }

        public SubscriberAttributeObject(bool init=true)
            : base(true)
        {
            if (init) DoInit();
        }

        public string ID
        {
            get 
            {
                return GetStringAttribute("F_ID", null);
            }
            set
            {
                SetStringAttribute("F_ID", value);
            }
        }

        public string Event
        {
            get
            {
                return GetStringAttribute("F_EVENT_NAME", null);
            }
            set
            {
                SetStringAttribute("F_EVENT_NAME", value);
            }
        }

        public string Condition
        {
            get
            {
                return GetStringAttribute("F_CONDITION", null);
            }
            set
            {
                SetStringAttribute("F_CONDITION", value);
            }
        }

        public string ProcessCode
        {
            get
            {
                return GetStringAttribute("F_PROCESS_CODE", null);
            }
            set
            {
                SetStringAttribute("F_PROCESS_CODE", value);
            }
        }

        public int ProcessVersion
        {
            get
            {
                return GetIntAttribute("F_PROCESS_VERSION", 0);
            }
            set
            {
                SetIntAttribute("F_PROCESS_VERSION", value);
            }
        }

        public string UnitCode
        {
            get
            {
                return GetStringAttribute("F_UNIT_CODE", null);
            }
            set
            {
                SetStringAttribute("F_UNIT_CODE", value);
            }
        }

        public string Script
        {
            get
            {
                return GetStringAttribute("F_SCRIPT", null);
            }
            set
            {
                SetStringAttribute("F_SCRIPT", value);
            }
        }

        public string Trigger
        {
            get
            {
                return GetStringAttribute("F_TRIGGER", null);
            }
            set
            {
                SetStringAttribute("F_TRIGGER", value);
            }
        }

        /// <summary>
        /// F_ORG_FID comes from the organisation join in LoadSubscriberAction; an absent value
        /// reads as "".
        /// </summary>
        public string Org
        {
            get
            {
                return GetStringAttribute("F_ORG_FID", "");
            }
            set
            {
                SetStringAttribute("F_ORG_FID", value);
            }
        }

        /// <summary>
        /// Copies seven fields but not Org, so F_ORG_FID is not set by this method.
        /// </summary>
        public void LoadFromSubscriber(WorkflowSubscriber sub)
        {
            Event = sub.Event;
            Condition = sub.Condition;
            ProcessCode = sub.ProcessCode;
            ProcessVersion = sub.ProcessVersion;
            UnitCode = sub.UnitCode;
            Script = sub.Script;
            Trigger = sub.Trigger;
        }

        /// <summary>
        /// Copies all eight fields including Org, filling a subscriber from a loaded row.
        /// </summary>
        public void SaveToSubscriber(WorkflowSubscriber sub)
        {
            sub.Event = Event;
            sub.Condition = Condition;
            sub.ProcessCode = ProcessCode;
            sub.ProcessVersion = ProcessVersion;
            sub.UnitCode = UnitCode;
            sub.Script = Script;
            sub.Trigger = Trigger;
            sub.Org = Org;
        }
    }
}
