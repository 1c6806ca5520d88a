/*
 * Base for repository actions. It keeps its inputs and outputs in the shared Context, so callers
 * and actions exchange code, version, process and engine through named keys. DoExecute opens the
 * database, resolves a missing version, optionally wraps DoInternalExecute in a transaction, and
 * always closes the database.
 */
using System.Data;
using VALRELIO.Runtime.DataService;
using VALRELIO.Workflow.Process;
using VALRELIO.Workflow.Common;
using VALRELIO.Workflow.Common.Actions;

namespace VALRELIO.Workflow.ProcessRepositoryEngines.Actions
{
    public abstract class ProcessRepositoryAction : ActionImpl
    {
        public string ProcessCode
        {
            get
            {
                // An unset code reads as "" and an unset version as 0; DoExecute treats 0 as "ask
                // DoGetVersion".
                return Context.GetString("processCode", "");
            }
            set
            {
                Context.Set("processCode", value);
            }
        }

        public int ProcessVersion
        {
            get
            {
                return Context.GetInt("processVersion", 0);
            }
            set
            {
                Context.Set("processVersion", value);
            }
        }

        public VALRELIO.Workflow.Process.Process Process
        {
            get
            {
                return Context.GetT<VALRELIO.Workflow.Process.Process>("process");
            }
            set
            {
                Context.Set("process", value);
            }
        }

        public ProcessRepositoryEngine ProcessRepositoryEngine
        {
            get
            {
                return Context.GetT<ProcessRepositoryEngine>("processRepositoryEngine");
            }
            set
            {
                Context.Set("processRepositoryEngine", value);
            }
        }

        public string Key
        {
            get
            {
                // Pool key, e.g. code P1 at version 2 gives "P1@2".
                return string.Format("{0}@{1}", ProcessCode, ProcessVersion.ToString());
            }
        }

        protected override void DoExecute()
        {
            DataAccess.OpenDatabase();
            try
            {
                // The version is resolved before the transaction begins, so the lookup query runs
                // outside it.
                if (ProcessVersion == 0) ProcessVersion = DoGetVersion();
                if (_needTrans) DataAccess.BeginTrans();
                DoInternalExecute();
                // An exception from DoInternalExecute skips Commit; finally still closes the
                // database.
                if (_needTrans) DataAccess.Commit();
            }
            finally
            {
                DataAccess.CloseDatabase();
            }
        }

        protected GSqlDataAccess _dataAccess;

        public GSqlDataAccess DataAccess
        {
            get
            {
                if (_dataAccess == null)
                {
                    // Created on first use per action instance, for the valrelio_workflow data
                    // source.
                    _dataAccess = GSqlDataAccessFactory.GetDataAccess("valrelio_workflow");
                }
                return _dataAccess;
            }
        }

        protected DataParameter CreateStringParameter(string name, string value)
        {
            DataParameter p = new DataParameter();
            p.ParameterName = ":" + name;
            // Null becomes "", not DBNull as in DeployProcessAction's helper.
            p.Value = value ?? "";
            p.DbType = DbType.AnsiString;
            return p;
        }

        protected bool _needTrans;	// 是否需要事务的支持

        protected abstract int DoGetVersion();
        protected abstract void DoInternalExecute();
    }
}
