/*
 * Deploys one process version inside a single transaction. It validates the process held in the
 * context, moves the version row and the process row to Deployed, stores the process's
 * subscribers, and returns a freshly queried subscriber list. When no version is given, the base
 * class first resolves the highest stored version, whatever its status. Any failed step throws, so
 * the base class never reaches its commit.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Workflow.Common;
using VALRELIO.Workflow.Process;
using VALRELIO.Workflow.Process.Validators;
using VALRELIO.Workflow.Process.Parsers;
using VALRELIO.Workflow.Process.Parsers.XML;
using VALRELIO.Runtime.DataService;

using System.Data;

namespace VALRELIO.Workflow.ProcessRepositoryEngines.Actions
{
    public class DeployProcessAction : ProcessRepositoryAction
    {
        public DeployProcessAction()
        {
            // Makes the base DoExecute wrap Check, UpdateState and AddSubscriber in one
            // transaction, so a failure partway leaves the commit unreached.
            _needTrans = true;
        }

        protected override string DoGetName()
        {
            return "deployProcess";
        }

        /// <summary>
        /// Each update matches only rows in Developing, Testing or Disabled. Zero affected rows
        /// throws UPDATE_PROCESS_STATE_FAILED, for example when the version is already Deployed or
        /// does not exist.
        /// </summary>
        private void UpdateState()
        {
            /// To Update the Process State
            string tpl = "UPDATE T_WF_PROCESS_VERSION SET F_STATUS='{0}', F_DEPLOY_TIME=Now() WHERE F_PROCESS_CODE=:F_PROCESS_CODE AND F_PROCESS_VER={1} AND (F_STATUS='{2}' OR F_STATUS='{3}' OR F_STATUS='{4}')";
            string sql = string.Format(tpl, "Deployed", ProcessVersion, "Developing", "Testing", "Disabled");
            int row = DataAccess.ExecuteNonQuery(sql, new DataParameter[] { CreateStringParameter("F_PROCESS_CODE", ProcessCode) });
            if (row == 0)
            {
                throw new VALRELIOProcessRepositoryEngineException(ProcessRepositoryEngineErrorCode.UPDATE_PROCESS_STATE_FAILED, ProcessCode, ProcessVersion);
            }

            // The process row is filtered the same way, so if it is already Deployed this throws
            // even after the version row was updated.
            tpl = "UPDATE T_WF_PROCESS SET F_STATUS='{0}', F_DEPLOY_TIME=Now() WHERE F_PROCESS_CODE=:F_PROCESS_CODE AND (F_STATUS='{1}' OR F_STATUS='{2}' OR F_STATUS='{3}')";
            sql = string.Format(tpl, "Deployed", "Developing", "Testing", "Disabled");
            row = DataAccess.ExecuteNonQuery(sql, new DataParameter[] { CreateStringParameter("F_PROCESS_CODE", ProcessCode) });
            if (row == 0)
            {
                throw new VALRELIOProcessRepositoryEngineException(ProcessRepositoryEngineErrorCode.UPDATE_PROCESS_STATE_FAILED, ProcessCode, ProcessVersion);
            }
        }

        private DataParameter DoCreateParameter(string field, object value)
        {
            DataParameter p = new DataParameter();
            p.ParameterName = ":" + field;
            // Null and empty strings both become DBNull; any other value, string or not, passes
            // through unchanged.
            p.Value = value != null ? (value is string ? (string.IsNullOrEmpty((string)value) ? DBNull.Value : value) : value) : DBNull.Value;
            p.DbType = DbType.AnsiString;
            // The type comes from the column name: F_DEPLOY_TIME contains TIME and gets DateTime,
            // while F_SCRIPT stays AnsiString.
            if (field.IndexOf("TIME") >= 0) p.DbType = DbType.DateTime;

            return p;
        }

        /// <summary>
        /// Builds the SQL lists and the parameter array in one pass, so the nth placeholder always
        /// matches ps[n]. For a new object with changed F_ID and F_SCRIPT it gives INSERT INTO
        /// T_WF_SUBSCRIBER(F_ID, F_SCRIPT) VALUES(:F_ID, :F_SCRIPT). Otherwise it gives an UPDATE
        /// keyed on the object's F_ID.
        /// </summary>
        private void DoSaveAttributeObject(AttributeObject obj, string tableName)
        {
            string f = "";
            string v = "";
            string u = "";
            int n = 0;
            DataParameter[] ps = new DataParameter[obj.ChangedAttributes.Count];
            foreach (var f0 in obj.ChangedAttributes)
            {
                if (obj.IsNew)
                {
                    f = f + (f == "" ? "" : ", ") + f0.Key;
                    v = v + (v == "" ? "" : ", ") + ":" + f0.Key;
                }
                else u = u + (u == "" ? "" : ", ") + string.Format("{0}={1}", f0.Key, ":" + f0.Key);

                object value = obj.GetAttributeObject(f0.Key);
                DataParameter p = DoCreateParameter(f0.Key, value);
                ps[n] = p;
                n++;
            }

            string sql = obj.IsNew ? string.Format("INSERT INTO {0}({1}) VALUES({2})", tableName, f, v) : string.Format("UPDATE {0} SET {1} WHERE F_ID='{2}'", tableName, u, obj.GetStringAttribute("F_ID", null));
            DataAccess.ExecuteNonQuery(sql, ps);
        }

        private void AddSubscriber()
        {
            /// calculate subscribes
            List<WorkflowSubscriber> subscribers = WorkflowSubscriber.GetProcessSubscribers(Process, false);
            for (int i = 0; i < subscribers.Count; i++)
            {
                // The constructor gives each new object an ID drawn from the T_WF_SUBSCRIBER
                // sequence.
                SubscriberAttributeObject subObject = new SubscriberAttributeObject();
                subObject.LoadFromSubscriber(subscribers[i]);

                // Subscribers with a null or empty script are not stored.
                if (string.IsNullOrEmpty(subObject.Script))
                {
                    continue;
                }
                DoSaveAttributeObject(subObject, "T_WF_SUBSCRIBER");
            }
        }

        private void Check()
        {
            /// To validate
            var result = VALRELIO.Workflow.Process.Validators.Utils.Validate(Process);
            // A null or empty result counts as valid; any entry aborts with the process name and a
            // short summary.
            if (result == null || result.Count == 0) return;

            throw new VALRELIOProcessRepositoryEngineException(ProcessRepositoryEngineErrorCode.ERROR_IN_PROCESS, Process.Name, result.ToShortString());
        }

        protected override int DoGetVersion()
        {
            // Version
            string sql = "SELECT MAX(F_PROCESS_VER) FROM T_WF_PROCESS_VERSION WHERE F_PROCESS_CODE = :F_PROCESS_CODE";
            DataSet set = DataAccess.SelectDataSet(sql, new DataParameter[] { CreateStringParameter("F_PROCESS_CODE", ProcessCode) });
            // MAX returns one row even with no match, holding null, which ToString turns into an
            // empty string rejected as VERSION_NULL.
            DataRow row = set.Tables[0].Rows[0];
            DataColumn column = set.Tables[0].Columns[0];
            string ver = row[column.ColumnName].ToString();
            if (string.IsNullOrEmpty(ver)) throw new VALRELIOProcessRepositoryEngineException(ProcessRepositoryEngineErrorCode.VERSION_NULL);

            return int.Parse(ver);
        }

        protected override void DoInternalExecute()
        {
            // Validation runs before any update, so an invalid definition never changes a status.
            Check();
            UpdateState();
            AddSubscriber();

            // The returned list comes from a second query with the flag true, not from the rows
            // just saved.
            var result = WorkflowSubscriber.GetProcessSubscribers(Process, true);
            _return = result;
        }
    }
}
