/*
 * Creates a new ProcessRepositoryEngine on every call, returned only as the interface.
 */
namespace VALRELIO.Workflow.ProcessRepositoryEngines
{
    public class ProcessRepositoryEngineFactory
    {
        public static IProcessRepositoryEngine CreateInstance()
        {
            return new ProcessRepositoryEngine();
        }
    }
}
