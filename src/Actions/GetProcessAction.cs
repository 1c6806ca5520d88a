/*
 * Fetches a process by code and version, preferring the shared pool. On a miss it loads the
 * process through the engine, caches it under Key, and then applies the optional status filter.
 * When no version is set, the version is the highest one, limited to Status[0] if a filter is
 * given.
 */
using VALRELIO.Workflow.Process;
using VALRELIO.Workflow.ProcessRepositoryEngines.Pool;
using System.Linq;
using VALRELIO.Runtime.DataService;
using System.Data;

namespace VALRELIO.Workflow.ProcessRepositoryEngines.Actions
{
    public class GetProcessAction : ProcessRepositoryAction
    {
        protected override string DoGetName()
        {
            return "getProcess";
        }

        private string[] _status = new string[0];
        public string[] Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        protected override int DoGetVersion()
        {
            string tpl = "SELECT MAX(F_PROCESS_VER) FROM T_WF_PROCESS_VERSION WHERE F_PROCESS_CODE=:F_PROCESS_CODE";
            DataParameter codeParameter = CreateStringParameter("F_PROCESS_CODE", ProcessCode);
            DataSet result;
            // Only the first status filters the version query. For example, Status
            // {"Deployed","Testing"} looks up the highest Deployed version only.
            if (_status.Length == 0) result = DataAccess.SelectDataSet(tpl, new DataParameter[] { codeParameter });
            else result = DataAccess.SelectDataSet(tpl + " AND F_STATUS=:F_STATUS", new DataParameter[] { codeParameter, CreateStringParameter("F_STATUS", _status[0]) });

            DataRow row = result.Tables[0].Rows[0];
            DataColumn column = result.Tables[0].Columns[0];
            string ver = row[column.ColumnName].ToString();
            if (string.IsNullOrEmpty(ver))
            {
                throw new VALRELIOProcessRepositoryEngineException(ProcessRepositoryEngineErrorCode.UPDATE_PROCESS_STATE_FAILED, ProcessCode, ProcessVersion);
            }

            return int.Parse(ver);
        }

        protected override void DoInternalExecute()
        {
            // A cache hit is returned without checking Status.
            VALRELIO.Workflow.Process.Process process = ProcessPoolManager.Pool.TryGet(Key);

            if (process == null)
            {
                process = ProcessRepositoryEngine.LoadProcess(ProcessCode, ProcessVersion, Status);
                // The process is cached before the status test, so a later unfiltered call with
                // the same Key finds it.
                ProcessPoolManager.Pool.Add(Key, process);
                if (Status.Length > 0)
                {
                    // Any entry of Status may match here, unlike the version query, which uses
                    // only the first.
                    if (!Status.Contains(process.Status)) process = null;
                }
            }

            if (process == null)
            {
                throw new VALRELIOProcessRepositoryEngineException(ProcessRepositoryEngineErrorCode.UPDATE_PROCESS_STATE_FAILED, ProcessCode, ProcessVersion);
            }

            Process = process;
        }
    }
}
