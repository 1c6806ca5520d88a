/*
 * Hands the context's process to the shared pool's Release; DoGetVersion returns 0, so no version
 * query runs.
 */
using VALRELIO.Workflow.ProcessRepositoryEngines.Pool;

namespace VALRELIO.Workflow.ProcessRepositoryEngines.Actions
{
    public class ReleaseProcessAction : ProcessRepositoryAction
    {
        protected override int DoGetVersion()
        {
            return 0;
        }

        protected override string DoGetName()
        {
            return "releaseProcess";
        }

        protected override void DoInternalExecute()
        {
            ProcessPoolManager.Pool.Release(Process);
        }
    }
}
