/*
 * Key-based store of Process objects with add, remove, two lookup forms, releasing a process and
 * clearing everything.
 */
namespace VALRELIO.Workflow.ProcessRepositoryEngines.Pool
{
    public interface IProcessPool
    {
        void Add(string key, Process.Process process);
        void Remove(string key);
        Process.Process TryGet(string key);
        Process.Process Get(string key);
        void Release(Process.Process process);
        void Clear();
    }
}
