/*
 * Stores processes in a named cache obtained from CacheFactory on every call. Clear switches to a
 * new cache name, so old entries are no longer reached through this pool.
 */
using VALRELIO.Workflow.Process;
using VALRELIO.Runtime.Common.Cache;

namespace VALRELIO.Workflow.ProcessRepositoryEngines.Pool
{
    public class ProcessPool : IProcessPool
    {
        private static string CacheName = "WorkflowCache";
        private string _cacheName = CacheName;

        private ICache GetCache()
        {
            return CacheFactory.GetInstance(_cacheName);
        }

        public void Add(string key, VALRELIO.Workflow.Process.Process process)
        {
            ICache cache = GetCache();
            cache.Set(key, process);
        }

        public void Remove(string key)
        {
            ICache cache = GetCache();
            cache.Remove(key);
        }

        public VALRELIO.Workflow.Process.Process TryGet(string key)
        {
            ICache cache = GetCache();
            // Returns null when the key is absent or its value is not a Process.
            if (cache.Contains(key)) return cache.Get(key) as VALRELIO.Workflow.Process.Process;
            return null;
        }

        public VALRELIO.Workflow.Process.Process Get(string key)
        {
            VALRELIO.Workflow.Process.Process process = TryGet(key);
            if (process == null) throw new System.Exception();
            return process;
        }

        public void Release(VALRELIO.Workflow.Process.Process process)
        {
        }

        public void Clear()
        {
            // Appends the base name, so "WorkflowCache" becomes "WorkflowCacheWorkflowCache" on
            // the first call.
            _cacheName = _cacheName + CacheName;
        }
    }
}
