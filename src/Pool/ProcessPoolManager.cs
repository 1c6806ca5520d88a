namespace VALRELIO.Workflow.ProcessRepositoryEngines.Pool
{
    /// <summary>
    /// Lazily creates the shared pool on first use. The null check takes no lock.
    /// </summary>
    public static class ProcessPoolManager
    {
        static IProcessPool _pool;
        public static IProcessPool Pool
        {
            get
            {
                if (_pool == null) _pool = new ProcessPool();
                return _pool;
            }
        }
    }
}
