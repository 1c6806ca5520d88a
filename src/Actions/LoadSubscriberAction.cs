/*
 * Reads every stored subscriber, or those of one event, and turns each row into a
 * WorkflowSubscriber. Each row goes through a SubscriberAttributeObject: non-null columns become
 * attributes, then the object copies them onto a new subscriber. The organisation id comes from a
 * left join, so subscribers without a matching organisation row are still returned.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Workflow.Common;
using VALRELIO.Workflow.Process;
using VALRELIO.Runtime.DataService;
using System.Data;

namespace VALRELIO.Workflow.ProcessRepositoryEngines.Actions
{
    public class LoadSubscriberAction : ProcessRepositoryAction
    {
        private string _eventName;

        protected override string DoGetName()
        {
            return "loadSubscriber";
        }

        public string EventName
        {
            get
            {
                return _eventName;
            }
            set
            {
                _eventName = value;
            }
        }

        protected virtual string DoGetSQL()
        {
            // With an event name, single quotes are doubled before insertion, so O'Neil becomes
            // 'O''Neil' in the WHERE clause.
            if (string.IsNullOrEmpty(EventName)) return "SELECT SUB.*, ORG.F_ORG_FID FROM T_WF_SUBSCRIBER SUB LEFT JOIN T_WF_PROCESS_ORG ORG ON (ORG.F_PROCESS_CODE = SUB.F_PROCESS_CODE AND ORG.F_PROCESS_VERSION = SUB.F_PROCESS_VERSION) ";
            else return string.Format("SELECT SUB.*, ORG.F_ORG_FID FROM T_WF_SUBSCRIBER SUB LEFT JOIN T_WF_PROCESS_ORG ORG ON (ORG.F_PROCESS_CODE = SUB.F_PROCESS_CODE AND ORG.F_PROCESS_VERSION = SUB.F_PROCESS_VERSION) WHERE F_EVENT_NAME='{0}'", EventName.Replace("'", "''"));
        }

        private void DataSetToAttributeObject(AttributeObject obj, DataSet set, DataRow row)
        {
            for (int i = 0; i < set.Tables[0].Columns.Count; i++)
            {
                DataColumn column = set.Tables[0].Columns[i];
                // Null columns are skipped, so an unmatched join leaves F_ORG_FID unset and Org
                // later reads as "".
                if (row.IsNull(column.ColumnName)) continue;
                obj.Attributes.Add(column.ColumnName, row[column.ColumnName]);
            }
        }

        private void DoLoad(List<WorkflowSubscriber> list)
        {
            string sql = DoGetSQL();

            DataSet set = DataAccess.SelectDataSet(sql);
            foreach (DataRow row in set.Tables[0].Rows)
            {
                // false skips drawing a new sequence number, since the ID arrives from the row's
                // F_ID column.
                SubscriberAttributeObject attObject = new SubscriberAttributeObject(false);
                DataSetToAttributeObject(attObject, set, row);
                WorkflowSubscriber subObj = new WorkflowSubscriber();
                attObject.SaveToSubscriber(subObj);
                list.Add(subObj);
            }
        }

        protected override void DoInternalExecute()
        {
            List<WorkflowSubscriber> result = new List<WorkflowSubscriber>();
            DoLoad(result);
            _return = result;
        }

        protected override int DoGetVersion()
        {
            // Returning 0 keeps ProcessVersion at 0 and avoids a version query, because the
            // loading SQL does not use the version.
            return 0;
        }
    }
}
