/*
 * Contract for fetching processes by code and version with optional status filters, releasing
 * them, looking up subscribers by key, deploying and undeploying versions, and clearing the
 * process pool.
 */
using System.Collections.Generic;
using VALRELIO.Workflow.Process;

namespace VALRELIO.Workflow.ProcessRepositoryEngines
{
    public interface IProcessRepositoryEngine
    {
        Process.Process GetProcess(string processID, int processVersion, params string[] status);
        Process.Process GetDeployedProcess(string processID, int processVersion);
        void ReleaseProcess(Process.Process process);
        List<WorkflowSubscriber> GetSubscribers(string key);

        List<WorkflowSubscriber> DeployProcess(string processID, int processVersion);
        void UnDeployProcess(string processID, int processVersion);

        void ClearPool();
    }
}
