/*
 * Builds a process object from the database. It reads the XML definition stored for the code and
 * version, parses it into a new Process and initialises it. It then fills module code, module
 * name, status, code and version from the process row. With a status filter, the highest version
 * carrying Status[0] is chosen, and that same status is written onto the process instead of the
 * stored one.
 */
using System;
using VALRELIO.Workflow.Common;
using VALRELIO.Workflow.Process;
using VALRELIO.Workflow.ProcessRepositoryEngines.Pool;
using VALRELIO.Runtime.DataService;
using System.Data;
using VALRELIO.Workflow.Process.Parsers.XML;
using System.Xml;

namespace VALRELIO.Workflow.ProcessRepositoryEngines.Actions
{
    public class LoadProcessAction : ProcessRepositoryAction
    {
        protected override string DoGetName()
        {
            return "loadProcess";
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

        private string DoLoad()
        {
            // DEFINE
            string sql = string.Format("SELECT F_DEFINE FROM T_WF_PROCESS_VERSION WHERE F_PROCESS_CODE=:F_PROCESS_CODE AND F_PROCESS_VER={0}",
                ProcessVersion);
            DataSet set = DataAccess.SelectDataSet(sql, new DataParameter[] { CreateStringParameter("F_PROCESS_CODE", ProcessCode) });

            // A missing version row throws; otherwise only the first row's F_DEFINE is used, with
            // a null value becoming an empty string.
            if (set.Tables[0].Rows.Count == 0)
            {
                throw new VALRELIOProcessRepositoryEngineException(ProcessRepositoryEngineErrorCode.UPDATE_PROCESS_STATE_FAILED, ProcessCode, ProcessVersion);
            }
            DataRow row = set.Tables[0].Rows[0];
            DataColumn column = set.Tables[0].Columns[0];
            string define = row[column.ColumnName].ToString();

            return define;
        }

        private void DoLoadEx(VALRELIO.Workflow.Process.Process process)
        {
            // The three columns are read by position below: 0 is module code, 1 is module name, 2
            // is status.
            string sql = "SELECT F_MODULE_FCODE, F_MODULE_FNAME, F_STATUS FROM T_WF_PROCESS WHERE F_PROCESS_CODE=:F_PROCESS_CODE";
            DataSet set = DataAccess.SelectDataSet(sql, new DataParameter[] { CreateStringParameter("F_PROCESS_CODE", ProcessCode) });

            if (set.Tables[0].Rows.Count == 0)
            {
                throw new VALRELIOProcessRepositoryEngineException(ProcessRepositoryEngineErrorCode.UPDATE_PROCESS_STATE_FAILED, ProcessCode, ProcessVersion);
            }
            DataRow row = set.Tables[0].Rows[0];
            DataColumn column = set.Tables[0].Columns[0];

            process.ModuleFCode = row[column.ColumnName].ToString();
            column = set.Tables[0].Columns[1];

            process.ModuleFName = row[column.ColumnName].ToString();

            // With a filter, the stored status is ignored and process.Status always equals
            // Status[0].
            if (Status.Length > 0)
            {
                process.Status = Status[0];
            }
            else
            {
                column = set.Tables[0].Columns[2];
                process.Status = row[column.ColumnName].ToString();
            }

            // These run after parsing, so they override any code or version the XML carried.
            process.Code = ProcessCode;
            process.Version = ProcessVersion;
        }

        private VALRELIO.Workflow.Process.Process DoStringToProcess(string str)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the stored XML are not
            // fetched during LoadXml.
            doc.XmlResolver = null;
            doc.LoadXml(str);
            VALRELIO.Workflow.Process.Process process = new VALRELIO.Workflow.Process.Process();
            VALRELIO.Workflow.Process.Parsers.XML.Utils.XMLToProcess(doc, process);
            // Init runs only after XMLToProcess has filled the object.
            process.Init();

            return process;
        }

        protected override int DoGetVersion()
        {
            string tpl = "SELECT MAX(F_PROCESS_VER) FROM T_WF_PROCESS_VERSION WHERE F_PROCESS_CODE=:F_PROCESS_CODE";
            DataParameter codeParameter = CreateStringParameter("F_PROCESS_CODE", ProcessCode);
            DataSet result;
            // Only the first status filters the query. If no version matches, the empty MAX result
            // throws.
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
            // The definition is parsed first, so DoLoadEx writes its database fields over the
            // freshly parsed object.
            string define = DoLoad();

            Process = DoStringToProcess(define);
            DoLoadEx(Process);
        }
    }
}
