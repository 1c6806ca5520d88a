/*
 * Serves the repository operations by building one action object per call and running it through
 * the inherited Execute. Each action is filled with process code, version and status as needed.
 * The result is then read back from the action's Process or Return property. DeployProcess chains
 * two runs: it loads the process first, then deploys it. ClearPool skips the action pipeline and
 * clears the pool held by ProcessPoolManager directly.
 */
using System.Collections.Generic;
using VALRELIO.Workflow.Common.Actions;
using VALRELIO.Workflow.ProcessRepositoryEngines.Actions;
using VALRELIO.Workflow.ProcessRepositoryEngines.Pool;
using VALRELIO.Workflow.Process;

namespace VALRELIO.Workflow.ProcessRepositoryEngines
{
    public class ProcessRepositoryEngine : ActionExecutorImpl, IProcessRepositoryEngine
    {
        #region private method
        /// <summary>
        /// Sets the back-reference to this engine before executing, so every action runs with the
        /// engine that issued it.
        /// </summary>
        private void DoAction(ProcessRepositoryAction action)
        {
            action.ProcessRepositoryEngine = this;
            this.Execute(action);
        }

        /// <summary>
        /// Fills in code and version, then delegates; callers read the outcome from the same action
        /// object after this returns.
        /// </summary>
        private void DoAction(ProcessRepositoryAction action, string processID, int processVersion)
        {
            action.ProcessCode = processID;
            action.ProcessVersion = processVersion;
            this.DoAction(action);
        }
        #endregion
        #region public method
        /// <summary>
        /// Not part of the interface; called with no status arguments, params passes an empty array
        /// rather than null.
        /// </summary>
        public Process.Process LoadProcess(string processID, int processVersion, params string[] status)
        {
            LoadProcessAction action = new LoadProcessAction()  ;
            action.Status = status;
            this.DoAction(action, processID, processVersion);
            return action.Process;
        }

        public Process.Process GetProcess(string processID, int processVersion, params string[] status)
        {
            GetProcessAction action = new GetProcessAction();
            action.Status = status;
            this.DoAction(action, processID, processVersion);
            return action.Process;
        }

        public Process.Process GetDeployedProcess(string processID, int processVersion)
        {
            GetProcessAction action = new GetProcessAction();
            // Same as GetProcess, but the status filter is fixed to the single value "Deployed".
            action.Status = new string[] { "Deployed" };
            this.DoAction(action, processID, processVersion);
            return action.Process;
        }

        public void ReleaseProcess(Process.Process process)
        {
            ReleaseProcessAction action = new ReleaseProcessAction();
            action.Process = process;
            this.DoAction(action);
        }

        public List<WorkflowSubscriber> DeployProcess(string processID, int processVersion)
        {
            DeployProcessAction action = new DeployProcessAction();
            action.ProcessCode = processID;
            action.ProcessVersion = processVersion;
            // Loads with no status filter, so the deploy action receives whatever version
            // LoadProcessAction produced.
            action.Process = this.LoadProcess(processID, processVersion);
            this.DoAction(action);
            // A null Return yields null, and a Return of any other type throws
            // InvalidCastException here.
            return (List<WorkflowSubscriber>)action.Return;
        }

        public void UnDeployProcess(string processID, int processVersion)
        {
            UnDeployProcessAction action = new UnDeployProcessAction();
            action.ProcessCode = processID;
            action.ProcessVersion = processVersion;
            this.DoAction(action);
        }

        /// <summary>
        /// The interface names this parameter key; here it becomes the action's EventName.
        /// </summary>
        public List<WorkflowSubscriber> GetSubscribers(string eventName)
        {
            LoadSubscriberAction action = new LoadSubscriberAction() { EventName = eventName };
            this.DoAction(action);
            return (List<WorkflowSubscriber>)action.Return;
        }

        public void ClearPool()
        {
            ProcessPoolManager.Pool.Clear();
        }
        #endregion
    }
}
