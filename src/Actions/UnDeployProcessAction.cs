/*
 * Withdraws the deployed version of a process in one transaction. It disables that version, every
 * later version and the process row, deletes that version's subscribers, and evicts the cached
 * process. With no version given, the highest Deployed version is used; if none exists, nothing
 * changes.
 */
using System.Collections.Generic;
using VALRELIO.Workflow.Common;
using VALRELIO.Runtime.DataService;
using VALRELIO.Workflow.ProcessRepositoryEngines.Pool;
using System.Data;

namespace VALRELIO.Workflow.ProcessRepositoryEngines.Actions
{
    public class UnDeployProcessAction : ProcessRepositoryAction
    {
        public UnDeployProcessAction()
        {
            _needTrans = true;
        }

        protected override string DoGetName()
        {
            return "unDeployProcess";
        }

        private void UpdateState()
        {
            /// To Update the Process State
            string tpl = "UPDATE T_WF_PROCESS_VERSION SET F_STATUS='{0}', F_DISABLED_TIME=Now() WHERE F_PROCESS_CODE=:F_PROCESS_CODE AND F_PROCESS_VER={1} AND F_STATUS='{2}'";
            string sql = string.Format(tpl, "Disabled", ProcessVersion, "Deployed");
            // Row counts are ignored here, so a version that is not Deployed passes silently.
            DataAccess.ExecuteNonQuery(sql, new DataParameter[] { CreateStringParameter("F_PROCESS_CODE", ProcessCode) });  /// not care is success or not

            // Disables every later version whatever its status. For example, with version 3
            // deployed and 4 and 5 developing, all three become Disabled and 1 and 2 stay
            // untouched.
            sql = string.Format("UPDATE T_WF_PROCESS_VERSION SET F_STATUS='{0}', F_DISABLED_TIME=Now() WHERE F_PROCESS_CODE=:F_PROCESS_CODE AND F_PROCESS_VER>{1}",
                "Disabled", ProcessVersion);
            DataAccess.ExecuteNonQuery(sql, new DataParameter[] { CreateStringParameter("F_PROCESS_CODE", ProcessCode) });  /// not care is success or not


            sql = string.Format("UPDATE T_WF_PROCESS SET F_STATUS='{0}', F_DISABLED_TIME=Now() WHERE F_PROCESS_CODE=:F_PROCESS_CODE",
                "Disabled");
            DataAccess.ExecuteNonQuery(sql, new DataParameter[] { CreateStringParameter("F_PROCESS_CODE", ProcessCode) });  /// not care is success or not
        }

        private void DeleteSubscriber()
        {
            string sql = string.Format("DELETE FROM T_WF_SUBSCRIBER WHERE F_PROCESS_CODE=:F_PROCESS_CODE AND F_PROCESS_VERSION={0}",
                ProcessVersion);
            DataAccess.ExecuteNonQuery(sql, new DataParameter[] { CreateStringParameter("F_PROCESS_CODE", ProcessCode) });  /// not care is success or not
        }

        protected override void DoInternalExecute()
        {
            // 0 here means DoGetVersion found no Deployed version.
            if (ProcessVersion == 0)
            {
                /// if no any deployed process, version is 0.

                return;
            }

            /// Update
            UpdateState();
            DeleteSubscriber();

            // Key uses the resolved version, so only that version's cache entry is removed.
            VALRELIO.Workflow.Process.Process process = ProcessPoolManager.Pool.TryGet(Key);
            if (process != null)
            {
                ProcessPoolManager.Pool.Remove(Key);
            }
        }

        protected override int DoGetVersion()
        {
            string tpl = "SELECT MAX(F_PROCESS_VER) FROM T_WF_PROCESS_VERSION WHERE F_PROCESS_CODE = :F_PROCESS_CODE AND F_STATUS='{0}'";
            string sql = string.Format(tpl, "Deployed");
            DataSet set = DataAccess.SelectDataSet(sql, new DataParameter[] { CreateStringParameter("F_PROCESS_CODE", ProcessCode) });
            DataRow row = set.Tables[0].Rows[0];
            DataColumn column = set.Tables[0].Columns[0];
            string ver = row[column.ColumnName].ToString();
            // Unlike the other actions, no Deployed version yields 0 instead of an exception.
            if (string.IsNullOrEmpty(ver)) return 0;
            return int.Parse(ver);
        }
    }
}
